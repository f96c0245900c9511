/*
 * Runs one particle emitter inside a particle effect. It takes particles from a pool, ages and
 * animates them each frame, and writes them into a shared vertex array for drawing. Play resets
 * the emitter, and explosion and single-particle types spawn at once. Update then drives a state
 * machine (Playing, WaitingForParticlesToFinish, Stoped, Completed) that spawns by type, moves the
 * emitter transform along its yaw, pitch and roll curves, and calls UpdateParticles. Particles
 * come from the static BrainSingleParticle.ParticlePool, which every emitter shares, so one busy
 * emitter can leave others with nothing to spawn. Settings load from a binary content stream or an
 * editor XML file, and CreateRandom fills them with random values.
 */
#region Using Directives

#region System

using System;
using System.Collections.Generic;
using System.Xml;

#endregion System

#region XNA Framework

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion XNA Framework

#region BrainEngine

using BrainEngine.BrainEngine2;
using BrainEngine.BrainGraphics;
using BrainEngine.Graphics;

#endregion BrainEngine

#endregion Using Directives

namespace BrainEngine.BrainParticleSpace
{
    /// <summary>
    /// Members such as mState, m_Material, Culled, m_Enabled and the geometry buffers are used here
    /// but declared outside this class.
    /// </summary>
    public class BrainParticleEmitter : BrainParticleEmitterBase
    {
        #region Fields

        /// <summary>
        /// Parent effect. Its WorldMatrix is either baked into mWorldMatrix or handed to the
        /// shader, depending on AlignMotionToEmitter.
        /// </summary>
        private BrainSceneObjectParticleEffect mParticleEffectRef;
        /// <summary>
        /// Particles this emitter currently owns. Each one came from the shared pool and goes back
        /// to it on death, Stop or Play. The capacity of 1000 is only an initial size.
        /// </summary>
        private List<BrainSingleParticle> mActiveParticles = new List<BrainSingleParticle>(1000);
        /// <summary>
        /// Emitter time in seconds, counted once the delay has run out. It wraps to 0 when looping
        /// or is clamped to MaxAge, and every emitter curve is sampled at this value.
        /// </summary>
        private float mAge;
        private Vector3 mPosition = Vector3.Zero;

        /// <summary>
        /// Fraction of a Default-type spawn carried from one frame to the next. Only the whole part
        /// is ever spawned.
        /// </summary>
        protected float ParticlesToCreate;

        /// <summary>
        /// Seconds still to wait after Play before the emitter starts ageing. It is loaded from
        /// Properties.Delay.
        /// </summary>
        private float mDelayTimer;
        /// <summary>
        /// Current angles in degrees. UpdateMatrix overwrites them from the curves on every call,
        /// so a value set through the Yaw, Pitch or Roll properties lasts only until the next
        /// update.
        /// </summary>
        private float mYaw;
        private float mPitch;
        private float mRoll;
        /// <summary>
        /// Counts particles taken from the pool since the last Play.
        /// </summary>
        private int mParticlesSpawned;

        private BrainEmitterParticleProperties mParticleProperties;
        private BrainEmitterProperties mProperties;
        private BrainParticleSpawner mSpawner;
        /// <summary>
        /// Emitter transform built by UpdateMatrix. Each particle copies it at spawn.
        /// </summary>
        private Matrix mWorldMatrix;
        /// <summary>
        /// Running UV offset. Each Update adds UVScrollingSpeed times the elapsed seconds, and
        /// nothing here resets it.
        /// </summary>
        private Vector2 mUVScrolling;

        /// <summary>
        /// Quad texture coordinates, stored in the order bottom-left, top-left, top-right,
        /// bottom-right, as SetTextureCoordinates writes them.
        /// </summary>
        protected Vector2[] m_TexCoords = new Vector2[4];

        #endregion Fields

        #region Properties

        public BrainSceneObjectParticleEffect ParticleEffectRef { get { return mParticleEffectRef; } }

        public float Age { get { return mAge; } set { mAge = value; } }

        /// <summary>
        /// Reports whether the emitter still owns particles. WaitingForParticlesToFinish ends in
        /// the first update where this turns false.
        /// </summary>
        public override bool HasAliveParticles
        {
            get
            {
                if (mActiveParticles.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }

        public float DelayTimer { get { return mDelayTimer; } }

        public float Yaw { get { return mYaw; } set { mYaw = value; } }

        public float Pitch { get { return mPitch; } set { mPitch = value; } }

        public float Roll { get { return mRoll; } set { mRoll = value; } }

        public Vector3 Position { get { return mPosition; } set { mPosition = value; } }

        public float X { get { return mPosition.X; } set { mPosition.X = value; } }

        public float Y { get { return mPosition.Y; } set { mPosition.Y = value; } }

        public float Z { get { return mPosition.Z; } set { mPosition.Z = value; } }

        public BrainEmitterParticleProperties ParticleProperties { get { return mParticleProperties; } set { mParticleProperties = value; } }

        public BrainEmitterProperties Properties { get { return mProperties; } set { mProperties = value; } }

        public BrainParticleSpawner Spawner { get { return mSpawner; } }

        /// <summary>
        /// The setter replaces the array reference itself; it does not copy the values into the
        /// existing array.
        /// </summary>
        public Vector2[] TexCoords { get { return m_TexCoords; } set { m_TexCoords = value; } }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Builds an emitter with default properties and a spawner bound to this instance. Its
        /// material samples the point texture with source-alpha over inverse-source-alpha blending.
        /// </summary>
        public BrainParticleEmitter(BrainSceneObjectParticleEffect father)
        {
            mParticleEffectRef = father;

            // The default UVs map the whole texture: (0,1) bottom-left, (0,0) top-left, (1,0)
            // top-right, (1,1) bottom-right.
            m_TexCoords[0] = new Vector2(0f, 1f);
            m_TexCoords[1] = new Vector2(0f, 0f);
            m_TexCoords[2] = new Vector2(1f, 0f);
            m_TexCoords[3] = new Vector2(1f, 1f);

            mProperties = new BrainEmitterProperties();
            mParticleProperties = new BrainEmitterParticleProperties();
            // Each emitter gets its own spawner bound to itself. The copy constructor and
            // OnDeserialize also build a new one instead of reusing an existing one.
            mSpawner = new BrainParticleSpawner(this);

            m_Material = new BrainMaterial();
            m_Material.EnableDiffuseTexture(@"Content\Textures\effects\point.png");
            m_Material.EnableAlphaBlending(Blend.SourceAlpha, Blend.InverseSourceAlpha);
        }

        /// <summary>
        /// Copies an emitter under a new parent. Emitter properties go through their copy
        /// constructor. The copy starts with an empty particle list, zero age and no delay. The
        /// texture coordinate array is the same array instance as the source's, so
        /// SetTextureCoordinates on either emitter changes both.
        /// </summary>
        public BrainParticleEmitter(BrainParticleEmitter copy, BrainSceneObjectParticleEffect father)
            : base(copy)
        {
            mParticleEffectRef = father;
            m_TexCoords = copy.m_TexCoords;
            mPosition = copy.mPosition;
            mYaw = copy.mYaw;
            mPitch = copy.mPitch;
            mRoll = copy.mRoll;
            mProperties = new BrainEmitterProperties(copy.Properties);
            mParticleProperties = copy.ParticleProperties;
            mSpawner = new BrainParticleSpawner(this);
        }

        #endregion Constructors

        #region Methods

        #region PUBLIC

        public override Geom Clone()
        {
            throw new Exception("");
        }

        /// <summary>
        /// Measures from the emitter's world translation to the camera position, which is taken as
        /// the translation of the inverse view matrix.
        /// </summary>
        public override float GetDistanceFromCamera()
        {
            return Vector3.Distance(mWorldMatrix.Translation, GraphicDevice.ViewInverse.Translation);
        }

        /// <summary>
        /// Re-links a deserialized emitter to its parent and gives it a fresh spawner. It then
        /// resets GeomColor to opaque white and runs the base hook, then the material hook, in that
        /// order.
        /// </summary>
        public void OnDeserialize(BrainSceneObjectParticleEffect father)
        {
            mParticleEffectRef = father;
            mSpawner = new BrainParticleSpawner(this);
            GeomColor = new Vector4(1f, 1f, 1f, 1f);
            base.OnDeserialize();
            m_Material.OnDeserialize();
        }

        public override void OnDeserialize()
        {
            throw new Exception("dont use that");
        }

        /// <summary>
        /// Reads marker strings and hands each known section to its reader until the emitter end
        /// marker arrives. Strings that match no marker are skipped, so the sections can appear in
        /// any order.
        /// </summary>
        public override void Read(ContentReader reader)
        {
            string token = null;

            do
            {
                token = reader.ReadString();

                if (token == "TOKEN_GEOM_BEGIN")
                {
                    base.Read(reader);
                }

                if (token == "TOKEN_EMITTERPROPS_BEGIN")
                {
                    mProperties.Read(reader);
                }

                if (token == "TOKEN_PARTICLESPAWNPROPS_BEGIN")
                {
                    mParticleProperties.Read(reader);
                }

                if (token == "TOKEN_BRAINMATERIAL_BEGIN")
                {
                    // A new material replaces the default one from the constructor, and its
                    // deserialize hook runs right after reading, before any further sections.
                    m_Material = new BrainMaterial();
                    m_Material.Read(reader);
                    m_Material.OnDeserialize();
                }
            } while (token != "TOKEN_BrainParticleEmitter_END");

            base.Read(reader);
        }

        /// <summary>
        /// ReadFromXmlEdFile looks for children named Properties, ParticleProperties and Material.
        /// The three section writers called here and those names have to stay in step.
        /// </summary>
        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.WriteAttribute("Name", Name);

            mProperties.WriteToXmlEdFile(xmlfile);
            mParticleProperties.WriteToXmlEdFile(xmlfile);
            m_Material.WriteToXmlEdFile(xmlfile);
        }

        /// <summary>
        /// Reads only the Name attribute and the three known child elements; anything else is
        /// ignored. A missing child leaves that section at its current values.
        /// </summary>
        public void ReadFromXmlEdFile(BrainXmlReader xmlfile, XmlElement element)
        {
            for (int i = 0; i < element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name == "Name")
                {
                    this.Name = element.Attributes[i].Value;
                }
            }

            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].Name == "Properties")
                {
                    mProperties.ReadFromXmlEdFile(xmlfile, (XmlElement)element.ChildNodes[i]);
                }

                if (element.ChildNodes[i].Name == "ParticleProperties")
                {
                    mParticleProperties.ReadFromXmlEdFile(xmlfile, (XmlElement)element.ChildNodes[i]);
                }

                if (element.ChildNodes[i].Name == "Material")
                {
                    m_Material.ReadFromXmlEdFile(xmlfile, (XmlElement)element.ChildNodes[i]);
                }
            }
        }

        /// <summary>
        /// Asks the shader manager for the shader matching this emitter and keeps it as the frame
        /// shader.
        /// </summary>
        public override void AssignFrameShader()
        {
            m_FrameShader = GraphicDevice.ShaderManager.GetShader(this);
        }

        /// <summary>
        /// Stops spawning but lets live particles run out. Update moves the emitter to Completed
        /// once the list is empty.
        /// </summary>
        public void StopNaturally()
        {
            mState = BrainEmitterState.WaitingForParticlesToFinish;
        }

        /// <summary>
        /// Ends at once: every active particle goes back to the shared pool, so nothing more is
        /// drawn. Update does no spawning or ageing in this state until Play is called again.
        /// </summary>
        public void Stop()
        {
            mState = BrainEmitterState.Stoped;
            for (int i = 0; i < mActiveParticles.Count; i++)
            {
                BrainSingleParticle.ParticlePool.Add(mActiveParticles[i]);
            }

            mActiveParticles.Clear();
        }

        /// <summary>
        /// Marks the emitter done. From here on, Update neither spawns nor ages particles.
        /// </summary>
        public void Finish()
        {
            mState = BrainEmitterState.Completed;
        }

        #endregion PUBLIC

        #region PRIVATE

        /// <summary>
        /// Spawns one particle. A non-looping emitter then moves straight to waiting, which stops
        /// any further spawning.
        /// </summary>
        private void SpawnSingleParticle()
        {
            GrabFreeParticle(1);
            if (false == mProperties.Loop)
            {
                mState = BrainEmitterState.WaitingForParticlesToFinish;
            }
        }

        /// <summary>
        /// Spawns a whole burst at once. The count is SpawnRate × (SpawnRateMultiplier + 1): for
        /// example, SpawnRate 20 with multiplier 2 gives 60 particles, capped by how many the pool
        /// holds.
        /// </summary>
        private void SpawnExplosionParticles()
        {
            int burstcount = mProperties.SpawnRate * mProperties.SpawnRateMultiplier + mProperties.SpawnRate;

            // A zero or negative count spawns nothing, but a non-looping emitter still moves on to
            // waiting below.
            if (burstcount > 0)
            {
                GrabFreeParticle(burstcount);
            }

            if (false == mProperties.Loop)
            {
                mState = BrainEmitterState.WaitingForParticlesToFinish;
            }
        }

        /// <summary>
        /// Turns the per-second rate into whole particles per frame, carrying the remainder
        /// forward. With SpawnRate 10 and multiplier 2 the rate is 30 per second. At 1/60 s per
        /// frame that adds 0.5 each frame, so frames alternate between spawning 0 and 1 particle.
        /// </summary>
        public void SpawnDefaultParticles(BrainTime time)
        {
            ParticlesToCreate += (mProperties.SpawnRate * mProperties.SpawnRateMultiplier + mProperties.SpawnRate) * (float)time.ElapsedGameTime.TotalSeconds;

            // The cast truncates, so only the whole part spawns; the fraction stays in
            // ParticlesToCreate for the next frame.
            int part = (int)ParticlesToCreate;
            ParticlesToCreate -= part;

            if (part > 0)
            {
                GrabFreeParticle(part);
            }
        }

        /// <summary>
        /// Restarts the emitter from scratch: age, spawn count and delay are reset, and old
        /// particles return to the pool. Default emitters spawn only later, from Update.
        /// </summary>
        public void Play()
        {
            mAge = 0f;
            mParticlesSpawned = 0;
            mDelayTimer = mProperties.Delay;

            mState = BrainEmitterState.Playing;
            if (mActiveParticles.Count > 0)
            {
                for (int i = 0; i < mActiveParticles.Count; i++)
                {
                    BrainSingleParticle.ParticlePool.Add(mActiveParticles[i]);
                }

                mActiveParticles.Clear();
            }

            // The transform must be current before spawning, because GrabFreeParticle copies
            // mWorldMatrix into each new particle. UpdateMatrix reads only mAge, which was just
            // reset, so the curves are sampled at their start.
            UpdateMatrix(BrainRoot.ZeroGameTime);
            // Explosion and single-particle spawns happen here, before the delay starts counting
            // down; the delay only holds back Update.
            switch (mProperties.EmitterType)
            {
                case EmitterType.Explosion:
                    {
                        SpawnExplosionParticles();
                    }
                    break;

                case EmitterType.SingleParticle:
                    {
                        SpawnSingleParticle();
                    }
                    break;

                case EmitterType.Default:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Parameters are stored in the order the quad builder reads them: index 0 bottom-left
        /// through index 3 bottom-right.
        /// </summary>
        public void SetTextureCoordinates(Vector2 bottomleft, Vector2 topleft, Vector2 topright, Vector2 bottomright)
        {
            m_TexCoords[0] = bottomleft;
            m_TexCoords[1] = topleft;
            m_TexCoords[2] = topright;
            m_TexCoords[3] = bottomright;
        }

        /// <summary>
        /// Samples the yaw, pitch and roll curves at the current emitter age, builds a rotation
        /// from them and places it at mPosition. The time argument is not used.
        /// </summary>
        private void UpdateMatrix(BrainTime time)
        {
            mYaw = mProperties.YawCurve.GetValueAt(mAge, mProperties.MaxAge);
            mPitch = mProperties.PitchCurve.GetValueAt(mAge, mProperties.MaxAge);
            mRoll = mProperties.RollCurve.GetValueAt(mAge, mProperties.MaxAge);

            //----

            Quaternion rot0 = Quaternion.CreateFromAxisAngle(new Vector3(1f, 0f, 0f), MathHelper.ToRadians(mRoll));
            // Together with rot0 above: roll turns about X, yaw (rot2) about Y and pitch (rot1)
            // about Z. The curve values are in degrees.
            Quaternion rot2 = Quaternion.CreateFromAxisAngle(new Vector3(0f, 1f, 0f), MathHelper.ToRadians(mYaw));
            Quaternion rot1 = Quaternion.CreateFromAxisAngle(new Vector3(0f, 0f, 1f), MathHelper.ToRadians(mPitch));

            // Rotation comes first, then the translation to the emitter position.
            mWorldMatrix = Matrix.CreateFromQuaternion(rot0 * rot2 * rot1) * Matrix.CreateTranslation(mPosition);

            // When motion is not aligned to the emitter, the effect's world matrix is baked in
            // here. Particles then spawn in world space and the shader gets an identity world
            // matrix. When aligned, the effect matrix is left out here, and BindParameters
            // supplies it to the shader instead.
            if (false == mProperties.AlignMotionToEmitter)
            {
                mWorldMatrix *= mParticleEffectRef.WorldMatrix;
            }
        }

        /// <summary>
        /// Moves up to spawncount particles from the end of the shared pool into this emitter.
        /// Taking from the end lets a single RemoveRange drop them all without shifting the list.
        /// With a pool of 100 and a request of 5, indices 99 down to 95 are used and
        /// RemoveRange(95, 5) removes them. With an empty pool nothing spawns and no error is
        /// raised.
        /// </summary>
        private void GrabFreeParticle(int spawncount)
        {
            int ppc = BrainSingleParticle.ParticlePool.Count;
            int cc = Math.Min(spawncount, ppc);

            BrainSingleParticle sp = null;
            if (cc > 0)
            {
                for (int i = 0; i < cc; i++)
                {
                    sp = BrainSingleParticle.ParticlePool[ppc - 1 - i];
                    // The spawner sets the particle's start values before it joins the active
                    // list.
                    mSpawner.SetParticleSpawnParameters(sp);
                    mActiveParticles.Add(sp);

                    // Matrix is a struct, so each particle keeps its own copy of the spawn-time
                    // transform. Later emitter motion does not drag the particle along.
                    sp.Matrix = this.mWorldMatrix;

                    mParticlesSpawned++;
                }
                BrainSingleParticle.ParticlePool.RemoveRange(ppc - cc, cc);
            }
        }

        /// <summary>
        /// Ages every active particle, returns dead ones to the pool, and recomputes the look and
        /// motion of the rest from their curves. The curve objects and their used flags are read
        /// once, before the loop.
        /// </summary>
        public void UpdateParticles(BrainTime time)
        {
            // The removal list is static and shared by all emitters. It is cleared first, so
            // during this call it holds only this call's dead particles.
            mHelperDeadParticleRemoval.Clear();

            float elapsedtime = (float)time.ElapsedGameTime.TotalSeconds;

            ColorOverLifeCurve colcurve = mParticleProperties.ColorCurve;
            AlphaOverLifeCurve acurve = mParticleProperties.AlphaCurve;
            WidthOrHeightOverLifeCurve wcurve = mParticleProperties.WidthCurve;
            WidthOrHeightOverLifeCurve hcurve = mParticleProperties.HeightCurve;

            WeightOverLifeCurve wecurve = mParticleProperties.WeightCurve;
            AngleOverLifeCurve motionrandomcurve = mParticleProperties.MotionRandomOverLifeCurve;
            SpeedOverLifeCurve speedcurve = mParticleProperties.SpeedOverLifeCurve;
            SpinOverLifeCurve spincurve = mParticleProperties.SpinOverLifeCurve;

            bool wucurve_used = mParticleProperties.WeightCurve.IsUsed;
            bool speedcurve_used = mParticleProperties.SpeedOverLifeCurve.IsUsed;
            bool spincurve_used = mParticleProperties.SpinOverLifeCurve.IsUsed;
            bool motionrandomcurve_used = mParticleProperties.MotionRandomOverLifeCurve.IsUsed;

            int count = mActiveParticles.Count;
            BrainSingleParticle p = null;

            float age = 0;
            float maxage = 0;
            for (int i = 0, li = count; i < li; i++)
            {
                p = mActiveParticles[i];

                // Age advances even when the emitter is culled or disabled, so hidden particles
                // keep ageing.
                p.Age += elapsedtime;

                // A dead particle returns to the pool right away but stays in mActiveParticles
                // until the loop ends. Removing it during the indexed loop would skip the next
                // entry.
                if (true == p.Dead)
                {
                    BrainSingleParticle.ParticlePool.Add(p);
                    mHelperDeadParticleRemoval.Add(p);
                }
                else
                {
                    // Culled or disabled emitters skip all per-particle curve work. helperPosition
                    // does not advance, so motion pauses while the emitter is hidden.
                    if ((false == this.Culled) && true == this.m_Enabled)
                    {
                        age = p.Age;
                        maxage = p.MaxAge;

                        // Alpha is sampled first. A particle with alpha 0 or less skips every
                        // other update this frame.
                        p.Alpha = acurve.GetValueAt(age, maxage);

                        if (p.Alpha > 0f)
                        {
                            // When RandomColorInGradient is set, color is not taken from the
                            // curve, so the particle keeps whatever color it already holds.
                            if (false == mParticleProperties.RandomColorInGradient)
                            {
                                p.Color = colcurve.GetValueAt(age, maxage);
                            }

                            float wcurvevalue = wcurve.GetValueAt(age, maxage);

                            p.Width = p.StartWidth * wcurvevalue;
                            // HeightAsWidthCurve reuses the width curve value for height, keeping
                            // the start aspect ratio: a 2×1 start with curve value 0.5 becomes
                            // 1×0.5.
                            if (true == mParticleProperties.HeightAsWidthCurve)
                            {
                                p.Height = p.StartHeight * wcurvevalue;
                            }
                            else
                            {
                                p.Height = p.StartHeight * hcurve.GetValueAt(age, maxage);
                            }

                            //-----
                            if (p.SpawnWeight != 0f)
                            {
                                // For weight, motion randomness, speed and spin alike, a zero
                                // start value leaves the current value alone. Otherwise the start
                                // value is used as is when the curve is unused, or scaled by the
                                // curve value when it is used.
                                if (wucurve_used)
                                {
                                    p.Weight = p.SpawnWeight * wecurve.GetValueAt(age, maxage);
                                }
                                else
                                {
                                    p.Weight = p.SpawnWeight;
                                }
                            }
                            //--------MOTION RANDOM
                            if (p.StartMotionRandomAngle != 0f)
                            {
                                if (motionrandomcurve_used)
                                {
                                    p.MotionRandomAngle = p.StartMotionRandomAngle * motionrandomcurve.GetValueAt(age, maxage);
                                }
                                else
                                {
                                    p.MotionRandomAngle = p.StartMotionRandomAngle;
                                }
                            }

                            //----------Speed

                            if (p.StartSpeed != 0f)
                            {
                                if (speedcurve_used)
                                {
                                    p.Speed = p.StartSpeed * speedcurve.GetValueAt(age, maxage);
                                }
                                else
                                {
                                    p.Speed = p.StartSpeed;
                                }
                            }

                            //----- Spin

                            if (p.StartSpinInDegrees != 0f)
                            {
                                if (spincurve_used)
                                {
                                    // Spin stays in degrees on the particle; the render pass
                                    // converts it to radians.
                                    p.SpinInDegrees = p.StartSpinInDegrees * spincurve.GetValueAt(age, maxage);
                                }
                                else
                                {
                                    p.SpinInDegrees = p.StartSpinInDegrees;
                                }
                            }

                            // While MotionRandomAngle is non-zero, the particle picks a new
                            // direction each time its timer runs out. One random offset in
                            // [-angle/2, angle/2) is added to both its start yaw and its start
                            // pitch. For an angle of 40, the offset lies between -20 and 20
                            // degrees.
                            if (p.MotionRandomAngle != 0f)
                            {
                                p.m_MotionRandomTimer -= elapsedtime;

                                if (p.m_MotionRandomTimer <= 0f)
                                {
                                    float offs = (float)BrainRoot.Randomizer.NextDouble() * p.MotionRandomAngle;
                                    offs -= p.MotionRandomAngle / 2f;

                                    float anx = p.StartYawAngle + offs;
                                    float any = p.StartPitchAngle + offs;

                                    // Roll is zero. The new direction is the Forward vector of
                                    // this rotation matrix, so it has unit length.
                                    Quaternion quat = Quaternion.CreateFromYawPitchRoll(MathHelper.ToRadians(anx), MathHelper.ToRadians(any), 0f);

                                    Matrix mat = Matrix.CreateFromQuaternion(quat);

                                    p.Direction = mat.Forward;

                                    // The timer resets to 0.3 s only after a new direction is
                                    // drawn, and it does not run while MotionRandomAngle is 0.
                                    p.m_MotionRandomTimer = 0.3f;
                                }
                            }

                            if (p.Speed != 0f)
                            {
                                // helperPosition is the distance travelled so far. Each frame adds
                                // speed × elapsed seconds along Direction, so a speed change
                                // affects only later motion.
                                p.helperPosition += p.Direction * (p.Speed * elapsedtime);
                            }

                            // Position is rebuilt from the start point every frame rather than
                            // accumulated, so the weight drop below is not compounded.
                            p.Position = p.StartPosition + p.helperPosition;

                            if (p.Weight != 0f)
                            {
                                // Weight lowers Y in proportion to age, not age squared. Weight 2
                                // at age 1.5 puts the particle 3 units below its travelled
                                // position; a negative weight lifts it.
                                p.Position.Y -= p.Weight * p.Age;
                            }
                        }
                    }
                }
            }

            // Each Remove searches the list by reference, so the cost grows with both the number
            // of dead particles and the list size.
            for (int i = 0; i < mHelperDeadParticleRemoval.Count; i++)
            {
                mActiveParticles.Remove(mHelperDeadParticleRemoval[i]);
            }
        }

        /// <summary>
        /// Shared scratch list for dead particles. Its contents only mean something during one
        /// UpdateParticles call.
        /// </summary>
        private static List<BrainSingleParticle> mHelperDeadParticleRemoval = new List<BrainSingleParticle>(4000);

        /// <summary>
        /// Drives the state machine once per frame. In Playing, the delay counts down first. After
        /// that the emitter ages, wraps or clamps at MaxAge, rebuilds its transform, spawns by type
        /// and updates particles. WaitingForParticlesToFinish only moves existing particles and
        /// completes when none are left.
        /// </summary>
        public override void Update(BrainTime time)
        {
            switch (mState)
            {
                case BrainEmitterState.Playing:
                    {
                        // While the delay runs, the method returns early, so UV scrolling and the
                        // base update are held back too.
                        if (DelayTimer > 0f)
                        {
                            mDelayTimer -= (float)time.ElapsedGameTime.TotalSeconds;
                            return;
                        }
                        else
                        {
                            Age += (float)time.ElapsedGameTime.TotalSeconds;

                            bool do_spawn_particles = false;
                            // When looping, age wraps to 0 once it passes MaxAge, and
                            // do_spawn_particles marks the new cycle. When not looping, age is
                            // clamped to MaxAge, which the type checks below treat as the end.
                            if (mProperties.Loop)
                            {
                                if (mAge > mProperties.MaxAge)
                                {
                                    do_spawn_particles = true;
                                    mAge = 0f;
                                }
                            }
                            else
                            {
                                if (mAge > mProperties.MaxAge)
                                {
                                    mAge = mProperties.MaxAge;
                                }
                            }

                            UpdateMatrix(time);
                            switch (mProperties.EmitterType)
                            {
                                case EmitterType.Default:
                                    {
                                        // A non-looping default emitter stops spawning in the same
                                        // frame it reaches MaxAge, because the state check below
                                        // already sees the new state.
                                        if (mAge >= mProperties.MaxAge)
                                        {
                                            if (false == mProperties.Loop)
                                            {
                                                mState = BrainEmitterState.WaitingForParticlesToFinish;
                                            }
                                        }

                                        // Culled or disabled default emitters do not spawn, and
                                        // ParticlesToCreate does not build up while they are
                                        // hidden.
                                        if (BrainEmitterState.Playing == this.State && false == this.Culled && true == this.m_Enabled)
                                        {
                                            SpawnDefaultParticles(time);
                                        }
                                    }
                                    break;

                                case EmitterType.Explosion:
                                    {
                                        // Explosion and single-particle emitters spawn again only
                                        // on a loop wrap; their first spawn came from Play. A
                                        // non-looping one is already waiting after Play, so this
                                        // branch in practice runs for looping emitters.
                                        if (mAge >= mProperties.MaxAge)
                                        {
                                            mState = BrainEmitterState.WaitingForParticlesToFinish;
                                        }
                                        else
                                        {
                                            if (do_spawn_particles && BrainEmitterState.Playing == this.State && false == this.Culled && true == this.m_Enabled)
                                            {
                                                SpawnExplosionParticles();
                                            }
                                        }
                                    }
                                    break;

                                case EmitterType.SingleParticle:
                                    {
                                        if (mAge >= mProperties.MaxAge)
                                        {
                                            mState = BrainEmitterState.WaitingForParticlesToFinish;
                                        }
                                        else
                                        {
                                            if (do_spawn_particles && BrainEmitterState.Playing == this.State && false == this.Culled && true == this.m_Enabled)
                                            {
                                                SpawnSingleParticle();
                                            }
                                        }
                                    }
                                    break;
                            }

                            // Particles update after spawning, so new particles take their first
                            // age step in the frame they appear.
                            UpdateParticles(time);
                        }
                    }
                    break;

                case BrainEmitterState.WaitingForParticlesToFinish:
                    {
                        // The transform still follows the curves here, so distance to the camera
                        // and the geometry path keep tracking the emitter even though nothing new
                        // spawns.
                        UpdateMatrix(time);
                        UpdateParticles(time);

                        if (this.mActiveParticles.Count == 0)
                        {
                            // Finish moves the emitter to Completed. The early return skips UV
                            // scrolling and the base update for this last frame.
                            this.Finish();
                            return;
                        }
                    }
                    break;

                case BrainEmitterState.Stoped:
                case BrainEmitterState.Completed:
                default:
                    {
                    }
                    break;
            }

            // Stopped and completed emitters reach this too. Only the delay and the finishing
            // frame return before it.
            this.mUVScrolling += mProperties.UVScrollingSpeed * (float)time.ElapsedGameTime.TotalSeconds;
            base.Update(time);
        }

        /// <summary>
        /// Sets each shader parameter the semantic list asks for, using the given values. GeomColor
        /// and any semantic not named in the switch are left untouched. The alignment type picks
        /// the billboard axes. View uses the camera's up and right vectors. XPlane spans Y and Z,
        /// YPlane spans X and -Z, ZPlane spans Y and X, and XZPlane keeps world up with the camera
        /// right vector.
        /// </summary>
        public static void BindParameters(BrainEffect shader, BrainEffectSemantic[] shader_semantics, Vector3 cam_upvector, Vector3 cam_rightvector, Matrix world_matrix, float intensity, Vector2 uvscroll, bool emitter_aligned, ScreenAlignmentType aligntype)
        {
            for (int i = 0; i < shader_semantics.Length; i++)
            {
                switch (shader_semantics[i].ID)
                {
                    case BrainEffectSemanticID.GeomColor:
                        {
                        }
                        break;

                    case BrainEffectSemanticID.ViewVectorUp:
                        {
                            switch (aligntype)
                            {
                                case ScreenAlignmentType.View:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(cam_upvector);
                                    }
                                    break;

                                case ScreenAlignmentType.XPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(0f, 1f, 0f));
                                    }
                                    break;

                                case ScreenAlignmentType.YPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(0f, 0f, -1f));
                                    }
                                    break;

                                case ScreenAlignmentType.ZPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(1f, 0f, 0f));
                                    }
                                    break;

                                case ScreenAlignmentType.XZPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(0f, 1f, 0f));
                                    }
                                    break;
                            }
                        }
                        break;

                    case BrainEffectSemanticID.ViewVectorRight:
                        {
                            switch (aligntype)
                            {
                                case ScreenAlignmentType.View:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(cam_rightvector);
                                    }
                                    break;

                                case ScreenAlignmentType.XPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(0f, 0f, 1f));
                                    }
                                    break;

                                case ScreenAlignmentType.YPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(1f, 0f, 0f));
                                    }
                                    break;

                                case ScreenAlignmentType.ZPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(new Vector3(0f, 1f, 0f));
                                    }
                                    break;

                                case ScreenAlignmentType.XZPlane:
                                    {
                                        shader.Parameters[shader_semantics[i].Index].SetValue(cam_rightvector);
                                    }
                                    break;
                            }
                        }
                        break;

                    // Only View alignment turns the screen-aligned flag on; every plane mode sends
                    // false.
                    case BrainEffectSemanticID.ScreenAlignedParticles:
                        {
                            if (aligntype == ScreenAlignmentType.View)
                            {
                                shader.Parameters[shader_semantics[i].Index].SetValue(true);
                            }
                            else
                            {
                                shader.Parameters[shader_semantics[i].Index].SetValue(false);
                            }
                        }
                        break;

                    // This pairs with UpdateMatrix. When aligned, the effect matrix is applied in
                    // the shader. Otherwise it was already baked into each particle's spawn
                    // matrix, so identity is sent.
                    case BrainEffectSemanticID.WorldMatrix:
                        {
                            if (emitter_aligned)
                            {
                                shader.Parameters[shader_semantics[i].Index].SetValue(world_matrix);
                            }
                            else
                            {
                                shader.Parameters[shader_semantics[i].Index].SetValue(Matrix.Identity);
                            }
                        }
                        break;

                    case BrainEffectSemanticID.Intensity:
                        {
                            shader.Parameters[shader_semantics[i].Index].SetValue(intensity);
                        }
                        break;

                    case BrainEffectSemanticID.UVScrolling:
                        {
                            shader.Parameters[shader_semantics[i].Index].SetValue(uvscroll);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The base binding runs first, then the emitter's own values. Any GeomColor value set by
        /// the base call is not overwritten, because the static overload skips it.
        /// </summary>
        public override void BindParameters(BrainEffect shader, BrainEffectSemantic[] shader_semantics)
        {
            base.BindParameters(shader, shader_semantics);

            BindParameters(shader, shader_semantics, Helper.GetUpVector(GraphicDevice.View), Helper.GetRightVector(GraphicDevice.View),
                            mParticleEffectRef.WorldMatrix, mProperties.Intensity, mUVScrolling, mProperties.AlignMotionToEmitter, mProperties.ScreenAligned);
        }

        #endregion PRIVATE

        #region Rendering

        internal override void FillRenderBuffer()
        {
            throw new Exception("Not Implemented");
        }

        /// <summary>
        /// Shadows use the same geometry path as the normal render.
        /// </summary>
        internal override void FillShadowBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            FillRenderBuffer(c, buffer_index);
        }

        /// <summary>
        /// The geometry path; emitters are drawn through the particle lists instead.
        /// </summary>
        internal override void FillRenderBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            c.WorldMatrix = mWorldMatrix;
            c.Color = m_GeomColor;
            c.DrawCall = m_GeomInfo;
            c.VertexBuffer = m_VertexBuffer;
            c.IndexBuffer = m_IndexBuffer;
            c.ReceiveShadow = m_ReceiveShadow;
            c.AABB = mAABB;
            c.SkinMatricesUsed = 0;
            // Clears the flag that requests this fill.
            mRequiresFilling = false;
        }

        public override void Render()
        {
            m_GeomInfo.Draw();
        }

        /// <summary>
        /// Appends this emitter's visible particles to the shared temporary vertex array, starting
        /// at slot particle_counter. Each particle becomes six vertices forming two triangles.
        /// particle_counter is advanced by the number of quads written, so the next emitter
        /// continues after this one.
        /// </summary>
        internal override void FillRenderBuffer(BrainParticleRawRenderData c, int buffer_index, ref int particle_counter)
        {
            c.WorldMatrix = this.mWorldMatrix;
            c.VertexBufferIndex = particle_counter * 6;
            c.IndexBufferIndex = particle_counter * 6;

            // The vertex array is static and shared. Offsets come only from particle_counter, so
            // emitters have to be filled one after another.
            BrainGraphics.VertexFormat.BrainParticleVertex[] vertexbuffer = BrainGraphics.BrainParticleDataTree.TemporaryParticleVertexBuffer0;

            int vertexcount = 0;
            int idx = 0;
            BrainSingleParticle helperParticle = null;
            for (int i = 0, li = mActiveParticles.Count; i < li; i++)
            {
                // Vertex offset for the next quad: quads written by earlier emitters plus quads
                // written here, times six. Skipped particles use no slot.
                idx = particle_counter * 6 + vertexcount * 6;

                // The loop stops once another quad would reach the array end, and the remaining
                // particles are not drawn this frame. With length 600 and 98 earlier quads, the
                // first quad goes at 588; the next would start at 594, so the loop stops there.
                if (idx + 6 >= vertexbuffer.Length)
                {
                    break;
                }

                helperParticle = mActiveParticles[i];

                {
                    // Particles with alpha exactly 0 are skipped.
                    if (helperParticle.Alpha != 0f)
                    {
                        Microsoft.Xna.Framework.Graphics.Color color;

                        // When the emitter strength curve is above 0 at the current emitter age,
                        // each RGB channel goes through Helper.Lerp with the particle channel, the
                        // EmitterColor channel and that strength. Alpha always comes from the
                        // particle and is cast to a byte.
                        if (mProperties.EmitterStrengthCurve.GetValueAt(mAge, mProperties.MaxAge) > 0)
                        {
                            color = new Microsoft.Xna.Framework.Graphics.Color(
                                Helper.Lerp(helperParticle.Color.R, mProperties.EmitterColor.R, mProperties.EmitterStrengthCurve.GetValueAt(mAge, mProperties.MaxAge)),
                                Helper.Lerp(helperParticle.Color.G, mProperties.EmitterColor.G, mProperties.EmitterStrengthCurve.GetValueAt(mAge, mProperties.MaxAge)),
                                Helper.Lerp(helperParticle.Color.B, mProperties.EmitterColor.B, mProperties.EmitterStrengthCurve.GetValueAt(mAge, mProperties.MaxAge)),
                                (byte)helperParticle.Alpha);
                        }
                        else
                        {
                            color = new Microsoft.Xna.Framework.Graphics.Color(helperParticle.Color.R, helperParticle.Color.G, helperParticle.Color.B, (byte)helperParticle.Alpha);
                        }

                        // The particle's local position is moved by the matrix it copied at spawn,
                        // so it stays where it was emitted even if the emitter moves later.
                        Vector3 position = Vector3.Transform(helperParticle.Position, helperParticle.Matrix);

                        // Spin is sent in radians in ParticleSize.Z.
                        float spin = MathHelper.ToRadians(helperParticle.SpinInDegrees);

                        Vector2 off = helperParticle.FramebufferOffset;

                        float pwidth = helperParticle.Width;
                        float pheight = helperParticle.Height;
                        float pnwidth = -helperParticle.Width;
                        float pnheight = -helperParticle.Height;

                        // All six vertices carry the same centre, color, spin and atlas offset;
                        // only the signs in ParticleSize.XY and TexCoord1 tell the corners apart.
                        // In buffer order, the first triangle is (-w,-h), (+w,+h), (-w,+h) and the
                        // second is (+w,+h), (-w,-h), (+w,-h). Corners (-w,-h), (-w,+h), (+w,+h)
                        // and (+w,-h) get TexCoords 0, 1, 2 and 3.
                        int idx_lt = idx;
                        int idx_lb = idx + 1;
                        int idx_rb = idx + 2;

                        int idx_rb2 = idx + 3;
                        int idx_rt = idx + 4;
                        int idx_lt2 = idx + 5;

                        vertexbuffer[idx_lt].Position = position;
                        vertexbuffer[idx_lb].Position = position;
                        vertexbuffer[idx_rb].Position = position;
                        vertexbuffer[idx_rb2].Position = position;
                        vertexbuffer[idx_rt].Position = position;
                        vertexbuffer[idx_lt2].Position = position;

                        vertexbuffer[idx_lt].Color = color;
                        vertexbuffer[idx_lb].Color = color;
                        vertexbuffer[idx_rb].Color = color;
                        vertexbuffer[idx_rb2].Color = color;
                        vertexbuffer[idx_rt].Color = color;
                        vertexbuffer[idx_lt2].Color = color;

                        vertexbuffer[idx_lt].ParticleSize.Z = spin;
                        vertexbuffer[idx_lb].ParticleSize.Z = spin;
                        vertexbuffer[idx_rb].ParticleSize.Z = spin;
                        vertexbuffer[idx_rb2].ParticleSize.Z = spin;
                        vertexbuffer[idx_rt].ParticleSize.Z = spin;
                        vertexbuffer[idx_lt2].ParticleSize.Z = spin;

                        vertexbuffer[idx_lt].FrameBufferTexCoord = off;
                        vertexbuffer[idx_lb].FrameBufferTexCoord = off;
                        vertexbuffer[idx_rb].FrameBufferTexCoord = off;
                        vertexbuffer[idx_rb2].FrameBufferTexCoord = off;
                        vertexbuffer[idx_rt].FrameBufferTexCoord = off;
                        vertexbuffer[idx_lt2].FrameBufferTexCoord = off;

                        //-------
                        vertexbuffer[idx_lt].ParticleSize.X = pnwidth;
                        vertexbuffer[idx_lt].ParticleSize.Y = pnheight;
                        vertexbuffer[idx_lt].TexCoord1 = TexCoords[0];

                        vertexbuffer[idx_rb].ParticleSize.X = pnwidth;
                        vertexbuffer[idx_rb].ParticleSize.Y = pheight;
                        vertexbuffer[idx_rb].TexCoord1 = TexCoords[1];

                        vertexbuffer[idx_lb].ParticleSize.X = pwidth;
                        vertexbuffer[idx_lb].ParticleSize.Y = pheight;
                        vertexbuffer[idx_lb].TexCoord1 = TexCoords[2];

                        vertexbuffer[idx_rb2].ParticleSize.X = pwidth;
                        vertexbuffer[idx_rb2].ParticleSize.Y = pheight;
                        vertexbuffer[idx_rb2].TexCoord1 = TexCoords[2];

                        vertexbuffer[idx_lt2].ParticleSize.X = pwidth;
                        vertexbuffer[idx_lt2].ParticleSize.Y = pnheight;
                        vertexbuffer[idx_lt2].TexCoord1 = TexCoords[3];

                        vertexbuffer[idx_rt].ParticleSize.X = pnwidth;
                        vertexbuffer[idx_rt].ParticleSize.Y = pnheight;
                        vertexbuffer[idx_rt].TexCoord1 = TexCoords[0];

                        // vertexcount counts quads, not vertices.
                        vertexcount++;
                    }
                }
            }

            // Two triangles and six vertices per quad written.
            particle_counter = particle_counter + vertexcount;
            c.TriangleCount = vertexcount * 2;
            c.VertexCount = vertexcount * 6;
            c.CameraRightVector = Helper.GetRightVector(GraphicDevice.View);
            c.CameraUpVector = Helper.GetUpVector(GraphicDevice.View);
            c.Intensity = mProperties.Intensity;
            // This replaces the mWorldMatrix written at the top, so the render item carries the
            // effect's world matrix together with the EmitterAligned flag.
            c.WorldMatrix = this.mParticleEffectRef.WorldMatrix;
            c.UVscroll = this.mUVScrolling;
            c.ScreenAlignmentType = mProperties.ScreenAligned;
            c.EmitterAligned = mProperties.AlignMotionToEmitter;

            c.MaterialData.FillFromMaterial(m_Material);
        }

        #endregion Rendering

        /// <summary>
        /// Fills most emitter and particle settings with random values from the shared randomizer.
        /// SpawnType is one of values 0 to 2, SpawnRate is 5 to 99, and MaxAge falls in [1,3).
        /// Outer length and width are at least their inner values, and particle life falls in
        /// [1,4). RandomDirection is not called, so the angle ranges keep their current values.
        /// </summary>
        public void CreateRandom()
        {
            Random rand = BrainRoot.Randomizer;

            mProperties.SpawnType = (BrainEmitterSpawnType)rand.Next(0, 3);

            mProperties.SpawnRate = rand.Next(5, 100);

            mProperties.MaxAge = 1f + (float)rand.NextDouble() * 2f;

            mProperties.InnerLength = (float)rand.NextDouble() * 2;
            mProperties.OuterLength = ((float)rand.NextDouble()) * 2f + mProperties.InnerLength;

            mProperties.InnerWidth = (float)rand.NextDouble() * 3;
            mProperties.OuterWidth = ((float)rand.NextDouble()) * 3f + mProperties.InnerWidth;

            // One chance in three of reusing the width curve for height.
            int checkforcewidth = rand.Next(0, 3);
            if (checkforcewidth == 0)
            {
                mParticleProperties.HeightAsWidthCurve = true;
            }
            else
            {
                mParticleProperties.HeightAsWidthCurve = false;
            }

            mParticleProperties.MaximumLife = 1f + ((float)rand.NextDouble() * 3f);

            mParticleProperties.MaximumLifeVariation = (float)rand.NextDouble() * 2f;

            // One chance in four of setting a force, with ForceSpeed in [0,4). Otherwise ForceType
            // and ForceSpeed keep their current values.
            int checkforce = rand.Next(0, 4);
            if (checkforce == 0)
            {
                int force_type = rand.Next(0, 2);

                if (force_type == 0)
                {
                    mProperties.ForceType = ParticleForceType.Inward;
                }
                else
                {
                    mProperties.ForceType = ParticleForceType.Outward;
                }

                mProperties.ForceSpeed = (float)rand.NextDouble() * 4f;
            }

            RandomColor(rand);
            RandomHeight(rand);
            RandomMotionRandmness(rand);
            RandomSpeed(rand);
            RandomSpin(rand);
            RandomWeight(rand);
            RandomWidth(rand);
        }

        /// <summary>
        /// Rebuilds the color curve with 2 to 4 random keys: the first at time 0, the last at 1,
        /// and any in between at random times. The middle keys are not sorted here.
        /// </summary>
        public void RandomColor(Random random)
        {
            int cc = 2 + random.Next(0, 3);

            mParticleProperties.ColorCurve.Clear();
            for (int i = 0; i < cc; i++)
            {
                if (i == 0)
                {
                    float relative_time = 0f;

                    Microsoft.Xna.Framework.Graphics.Color randomcolor = new Microsoft.Xna.Framework.Graphics.Color(
                        (byte)(random.NextDouble() * 255),
                        (byte)(random.NextDouble() * 255),
                        (byte)(random.NextDouble() * 255));

                    mParticleProperties.ColorCurve.Add(relative_time, randomcolor);
                }
                else if (i == (cc - 1))
                {
                    float relative_time = 1f;

                    Microsoft.Xna.Framework.Graphics.Color randomcolor = new Microsoft.Xna.Framework.Graphics.Color(
                        (byte)(random.NextDouble() * 255),
                        (byte)(random.NextDouble() * 255),
                        (byte)(random.NextDouble() * 255));

                    mParticleProperties.ColorCurve.Add(relative_time, randomcolor);
                }
                else
                {
                    float relative_time = (float)random.NextDouble();

                    Microsoft.Xna.Framework.Graphics.Color randomcolor = new Microsoft.Xna.Framework.Graphics.Color(
                        (byte)(random.NextDouble() * 255),
                        (byte)(random.NextDouble() * 255),
                        (byte)(random.NextDouble() * 255));

                    mParticleProperties.ColorCurve.Add(relative_time, randomcolor);
                }
            }

            // Even chance of RandomColorInGradient, which stops UpdateParticles from overwriting
            // color from the curve.
            int isgradient = random.Next(0, 2);
            if (isgradient == 0)
            {
                mParticleProperties.RandomColorInGradient = true;
            }
            else
            {
                mParticleProperties.RandomColorInGradient = false;
            }
        }

        /// <summary>
        /// Start speed and variation each land in [-2.5, 2.5), so either can be negative.
        /// </summary>
        public void RandomSpeed(Random random)
        {
            mParticleProperties.SpeedStart = (float)random.NextDouble() * 5f;
            mParticleProperties.SpeedStart -= 2.5f;
            mParticleProperties.SpeedVariation = (float)random.NextDouble() * 5f;
            mParticleProperties.SpeedVariation -= 2.5f;
        }

        /// <summary>
        /// Each angle range gets Min in [0,360) and Max between Min and 360.
        /// </summary>
        public void RandomDirection(Random random)
        {
            MinMaxVar<float> mmv = new MinMaxVar<float>();

            mmv.Min = (float)random.NextDouble() * 360f;
            mmv.Max = (mmv.Min + ((float)random.NextDouble() * (360f - mmv.Min)));

            mProperties.HorizontalAngleDirection = mmv;

            mmv.Min = (float)random.NextDouble() * 360f;
            mmv.Max = (mmv.Min + ((float)random.NextDouble() * (360f - mmv.Min)));

            mProperties.VerticalAngleDirection = mmv;
        }

        /// <summary>
        /// Same [-2.5, 2.5) range as speed; a negative weight makes UpdateParticles lift particles
        /// instead of dropping them.
        /// </summary>
        public void RandomWeight(Random random)
        {
            mParticleProperties.WeightStart = (float)random.NextDouble() * 5f;
            mParticleProperties.WeightStart -= 2.5f;
            mParticleProperties.WeightVariation = (float)random.NextDouble() * 5f;
            mParticleProperties.WeightVariation -= 2.5f;
        }

        /// <summary>
        /// Start and variation each land in [-180, 180) degrees.
        /// </summary>
        public void RandomMotionRandmness(Random random)
        {
            mParticleProperties.MotionRandomStart = (float)random.NextDouble() * 360f;
            mParticleProperties.MotionRandomStart -= 180f;
            mParticleProperties.MotionRandomVariation = (float)random.NextDouble() * 360f;
            mParticleProperties.MotionRandomVariation -= 180;
        }

        /// <summary>
        /// Start and variation each land in [-180, 180) degrees of spin.
        /// </summary>
        public void RandomSpin(Random random)
        {
            mParticleProperties.SpinStart = (float)random.NextDouble() * 360f;
            mParticleProperties.SpinStart -= 180f;
            mParticleProperties.SpinVariation = (float)random.NextDouble() * 360f;
            mParticleProperties.SpinVariation -= 180f;
        }

        /// <summary>
        /// Both values are floored at 0.1, so the start width lies in [0.1, 5) and the variation in
        /// [0.1, 2).
        /// </summary>
        public void RandomWidth(Random random)
        {
            mParticleProperties.WidthStart = (float)random.NextDouble() * 5f;
            mParticleProperties.WidthStart = Math.Max(0.1f, mParticleProperties.WidthStart);

            mParticleProperties.WidthVariation = (float)random.NextDouble() * 2f;
            mParticleProperties.WidthVariation = Math.Max(0.1f, mParticleProperties.WidthVariation);
        }

        /// <summary>
        /// Same floors as width: start height in [0.1, 5), variation in [0.1, 2).
        /// </summary>
        public void RandomHeight(Random random)
        {
            mParticleProperties.HeightStart = (float)random.NextDouble() * 5f;
            mParticleProperties.HeightStart = Math.Max(0.1f, mParticleProperties.HeightStart);

            mParticleProperties.HeightVariation = (float)random.NextDouble() * 2f;
            mParticleProperties.HeightVariation = Math.Max(0.1f, mParticleProperties.HeightVariation);
        }

        #endregion Methods
    }
}
