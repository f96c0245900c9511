/*
 * Initialises a particle when it is spawned from an emitter, reading the emitter's spawn and
 * particle properties. The start position is chosen by the emitter's spawn type: a ring on the XZ
 * plane, a box, a random point of the SkeletonBody array, or a floor sample from the static
 * DelegateGetFloorPosition. The particle's age, life, spin, size, speed and direction, weight,
 * random motion, colour and framebuffer offset are then each drawn from a start value plus a
 * random variation using the shared BrainRoot.Randomizer. Some variations are symmetric around the
 * start and others only add to it; a SingleParticle emitter replaces the random life with its own
 * MaxAge at the end.
 */
using System;
using Microsoft.Xna.Framework;

namespace BrainEngine.BrainParticleSpace
{
    public class BrainParticleSpawner
    {
        private BrainParticleEmitter m_EmitterRef;

        /// <summary>
        /// Shared by all spawners; when null, Floor spawning leaves the start position at zero.
        /// </summary>
        public static GetFloorPosition DelegateGetFloorPosition;

        protected Vector3[] m_SkeletonBody;

        public Vector3[] SkeletonBody
        {
            get { return m_SkeletonBody; }
            set { m_SkeletonBody = value; }
        }

        private int m_RandomPositionIndexer;

        public BrainParticleSpawner(BrainParticleEmitter emitter_ref)
        {
            m_EmitterRef = emitter_ref;
        }

        public void Reset()
        {
            m_RandomPositionIndexer = 0;
            m_SkeletonBody = null;
        }
        
        /// <summary>
        /// Applies a particule start position
        /// </summary>        
        /// <param name="particle"></param>
        public void SetParticleSpawnParameters(BrainSingleParticle particle)
        {
            BrainEmitterParticleProperties par = m_EmitterRef.ParticleProperties;
            BrainEmitterProperties eprop = m_EmitterRef.Properties;

            Random random_number = BrainRoot.Randomizer;
            particle.StartPosition = Vector3.Zero;
            switch (eprop.SpawnType)
            {
                case BrainEmitterSpawnType.Circle:
                    {
                        // Radius is drawn below OuterLength and raised to InnerLength when
                        // smaller: with inner 4 and outer 10, a draw of 2.5 becomes 4, so short
                        // draws collect on the inner ring.
                        float random = (float)random_number.NextDouble() * eprop.OuterLength;
                        random = Math.Max(eprop.InnerLength, random);
                        float angle = MathHelper.ToRadians((float)random_number.NextDouble() * 360);
                        // Sin gives X and cos gives Z, so an angle of 0 places the particle on +Z
                        // at the drawn radius, with Y at 0.
                        particle.StartPosition = new Vector3((float)(random * Math.Sin(angle)), 0, (float)(random * Math.Cos(angle)));
                    }
                    break;
                case BrainEmitterSpawnType.Box:
                    {
                        float ran_x = (float)random_number.NextDouble() * eprop.OuterWidth;
                        float ran_z = (float)random_number.NextDouble() * eprop.OuterLength;
                        ran_x = Math.Max(eprop.InnerWidth, ran_x);
                        ran_z = Math.Max(eprop.InnerLength, ran_z);
                        // Each axis is raised to its inner size and then shifted by half the outer
                        // size: outer width 10 and inner width 2 put X between -3 and 5.
                        particle.StartPosition = new Vector3(ran_x - eprop.OuterWidth / 2, 0, ran_z - eprop.OuterLength / 2);
                    }
                    break;
                case BrainEmitterSpawnType.Body:
                    {
                        // With no body set the particle stays at the origin; Next has an exclusive
                        // upper bound, so any vertex index is valid.
                        if (m_SkeletonBody != null)
                        {
                            int random_vertex_index = random_number.Next(0, m_SkeletonBody.Length);
                            particle.StartPosition = m_SkeletonBody[random_vertex_index];
                        }
                    }
                    break;
                case BrainEmitterSpawnType.Floor:
                    {
                        if (DelegateGetFloorPosition != null)
                        {
                            Vector3 sample_position = Vector3.Zero;
                            Vector3 sample_normal = Vector3.Zero;
                            // Samples around the emitter position within OuterLength; the returned
                            // normal is not used.
                            DelegateGetFloorPosition(ref sample_position, ref sample_normal, m_EmitterRef.Position, eprop.OuterLength);
                            particle.StartPosition = sample_position;
                        }
                    }
                    break;
            }
            particle.helperPosition = Vector3.Zero;
            particle.Matrix = Matrix.Identity;
            particle.Age = 0;
            particle.Alpha = 0.0f;

            float lifevar = (float)random_number.NextDouble() * par.MaximumLifeVariation;
            // Life is MaximumLife plus a value from 0 up to MaximumLifeVariation, so the variation
            // only lengthens life.
            particle.MaxAge = par.MaximumLife + lifevar;

            // Either value non-zero gives spin; otherwise spin is zero. For example, start 90 and
            // variation 30 give 60 to 120 degrees.
            if ((par.SpinStart != 0) || (par.SpinVariation != 0)) 
            {
                float ranW = (float)random_number.NextDouble() * 2 - 1;
                particle.StartSpinInDegrees = par.SpinStart + ranW * par.SpinVariation;
                particle.SpinInDegrees = particle.StartSpinInDegrees;
            }
            else
            {
                particle.StartSpinInDegrees = 0;
                particle.SpinInDegrees = 0;
            }
            float ranWi = (float)random_number.NextDouble();
            // Width and height variations only add: start 2 with variation 1 gives 2 to 3.
            particle.StartWidth = par.WidthStart + ranWi * par.WidthVariation;
            particle.Width = particle.StartWidth;

            float ranHei = (float)random_number.NextDouble();
            particle.StartHeight = par.HeightStart + ranHei * par.HeightVariation;
            particle.Height = particle.StartHeight;

            if ((par.SpeedStart != 0) || (par.SpeedVariation != 0)) 
            {
                float ranSS = (float)random_number.NextDouble() * 2 - 1;
                // Speed variation is symmetric: start 5 with variation 2 gives 3 to 7.
                particle.StartSpeed = par.SpeedStart + ranSS * par.SpeedVariation;
                particle.Speed = particle.StartSpeed;

                //Direction
                float horizontal_angle = (float)(random_number.NextDouble() * (eprop.HorizontalAngleDirection.Max - eprop.HorizontalAngleDirection.Min));
                horizontal_angle += eprop.HorizontalAngleDirection.Min;
                float vertical_angle = (float)(random_number.NextDouble() * (eprop.VerticalAngleDirection.Max - eprop.VerticalAngleDirection.Min));
                vertical_angle += eprop.VerticalAngleDirection.Min;
                Quaternion direction_angle = Quaternion.CreateFromYawPitchRoll(MathHelper.ToRadians(horizontal_angle), MathHelper.ToRadians(vertical_angle), 0.0f);
                // Yaw comes from the horizontal range and pitch from the vertical range, both in
                // degrees; the Forward vector of the rotation becomes the direction.
                particle.Direction = Matrix.CreateFromQuaternion(direction_angle).Forward;

                particle.StartYawAngle = horizontal_angle;
                particle.StartPitchAngle = vertical_angle;
            }
            else
            {
                particle.StartSpeed = 0;
                particle.Speed = 0;
            }

            if ((par.WeightStart != 0) || (par.WeightVariation != 0)) 
            {
                float ranWe = (float)random_number.NextDouble() * 2 - 1;
                // Weight variation is symmetric around its start, like speed.
                particle.SpawnWeight = par.WeightStart + ranWe * par.WeightVariation;
                particle.Weight = particle.SpawnWeight;
            }
            else
            {
                particle.SpawnWeight = 0;
                particle.Weight = 0;
            }

            if ((par.MotionRandomStart != 0) || (par.MotionRandomVariation != 0)) 
            {
                float ran = (float)random_number.NextDouble();
                // Random motion angle variation only adds to its start, like width.
                particle.StartMotionRandomAngle = par.MotionRandomStart + ran * par.MotionRandomVariation;
                particle.MotionRandomAngle = particle.StartMotionRandomAngle;
            }
            else
            {
                particle.StartMotionRandomAngle = 0;
                particle.MotionRandomAngle = 0;
            }
            particle.Color = Microsoft.Xna.Framework.Graphics.Color.White;
            if (par.RandomColorInGradient)
            {
                // Colour is read from the gradient at a random time within this particle's life,
                // before any SingleParticle override of MaxAge.
                particle.Color = par.ColorCurve.GetValueAt((float)random_number.NextDouble() * particle.MaxAge, particle.MaxAge);
            }
            
            // Each offset lies between -0.02 and 0.02; V is negated when stored.
            float ranTU = ((float)random_number.NextDouble() * 2 - 1) * 0.02f;
            float ranTV = ((float)random_number.NextDouble() * 2 - 1) * 0.02f;
            particle.FramebufferOffset = new Vector2(ranTU, -ranTV);

            switch (eprop.EmitterType)
            {
                case EmitterType.SingleParticle:
                    {
                        // SingleParticle emitters use the emitter's MaxAge; life variation and
                        // colour sampling above still ran with the random life.
                        particle.MaxAge = eprop.MaxAge;                        
                    }
                    break;
            }

            
        }

    }

}
