/*
 * Models a point light as a scene object holding a base position, colour, intensity, an
 * attenuation range, and a bounding sphere whose radius is the attenuation end. Update advances a
 * sine animator at AnimationSpeed and then rebuilds the sphere. When the preset is
 * OscillateUpDown, the Position getter adds the animator's value to Y, so the rebuilt sphere
 * follows the moving light. Read loads the light from content data and builds the sphere from the
 * stored base position. The culling overrides do nothing and report false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine
{
    /// <summary>
    /// Struct, für die Attenuation
    /// </summary>
    public struct Attenunation
    {
        /// <summary>
        /// Start and End of the falloff range; End is used as the bounding sphere radius throughout
        /// this class.
        /// </summary>
        public float Start;
        public float End;
        public Attenunation(float start, float end) { Start = start; End = end; }
    }
    /// <summary>
    /// PointLight, use to lit you scene
    /// </summary>
    public class BrainSceneObjectPointLight : BrainSceneObject
    {
        /// <summary>
        /// Only OscillateUpDown changes behaviour in this class, through the Position getter.
        /// </summary>
        private PointLightAnimationPreset mAnimationPreset;
        /// <summary>
        /// Speichert den Lightindex
        /// </summary>
        private int m_SceneLightIndex = 0;
        /// <summary>
        /// Centered on the light with radius Attenuation.End; rebuilt by the copy constructor,
        /// CreateBoundingSphere, CloneTransform and Read.
        /// </summary>
        private BoundingSphere m_BoundingSphere;
        private float m_Intensity = 1.0f;
        private Vector3 m_Position;
        private Attenunation m_Attenuation;
        /// <summary>
        /// Copied into the animator's Speed on each Update, so a change takes effect on the next
        /// frame.
        /// </summary>
        private float mAnimationSpeed=60;
        private Color m_Color = Color.White;

        //animation factors
        private SinusAnimator mOscillationAnimator = new SinusAnimator(1, true);

        /// <summary>
        /// Lichtstaerke
        /// 0-1 = Daempfend
        /// > 1 = Verstaerkend
        /// 0 = Schwarz
        /// </summary>
        public float Intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public PointLightAnimationPreset AnimationPreset { get { return mAnimationPreset; } set { mAnimationPreset = value; } }
        public float AnimationSpeed { get { return mAnimationSpeed; } set { mAnimationSpeed = value; } }
        public int SceneLightIndex { get { return m_SceneLightIndex; } set { m_SceneLightIndex = value; } }
        public BoundingSphere BoundingSphere { get { return m_BoundingSphere; } set { m_BoundingSphere = value; } }
        public Color Color { get { return m_Color; } set { m_Color = value; } }
 
       public Vector3 Position 
        { 
            get
            {
                // The field and setter hold the unanimated base position; only this getter adds
                // the oscillation offset.
                if (mAnimationPreset == PointLightAnimationPreset.OscillateUpDown)
                {                    
                    return m_Position + new Vector3(0, mOscillationAnimator.AnimatedValue, 0);
                }
                else
                {
                    return m_Position;
                }
            }
            set
            {
                m_Position = value;
            }
        }
        public Attenunation Attenuation { get { return m_Attenuation; } set { m_Attenuation = value; } }
        #region "Constructors"
        public BrainSceneObjectPointLight()
            : base(BrainSceneObjectType.PointLight)
        {
        }
        public BrainSceneObjectPointLight(Color color)
            : base(BrainSceneObjectType.PointLight)
        {

            m_Color = color;
        }
        public BrainSceneObjectPointLight(BrainSceneObjectPointLight clone)
            : base(clone)
        {
            // Reads the Position property, so under OscillateUpDown the copy's base position
            // includes the source's current offset.
            m_Position = clone.Position;
            m_Attenuation = clone.m_Attenuation;
            Color = clone.Color;
            m_Intensity = clone.m_Intensity;
            m_BoundingSphere = new BoundingSphere(Position, m_Attenuation.End);
        }
        public void CreateBoundingSphere()
        {
            // Uses the Position property, so the sphere includes the oscillation offset when that
            // preset is active.
            m_BoundingSphere = new BoundingSphere(Position, m_Attenuation.End);
        }
        #endregion
        public override BrainSceneObject Clone()
        {
            return new BrainSceneObjectPointLight(this);
        }
        /// <summary>
        /// Point lights take no part in frustum culling: Cull returns at once and both CullTest
        /// overloads report false.
        /// </summary>
        public override void Cull(ref BrainFrustum frustum, CullPass pass)
        {
            return;
        }
        public override bool CullTest(ref BrainFrustum frustum)
        {
            return false;
        }
        public override bool CullTest(ref BrainFrustum frustum, float bias)
        {
            return false;
        }
        public override void CloneTransform(Matrix matrix)
        {
            // The whole matrix is applied to the base position, then the sphere is rebuilt there
            // without the oscillation offset.
            m_Position = Vector3.Transform(m_Position, matrix);
            m_BoundingSphere = new BoundingSphere(m_Position, m_Attenuation.End);
        }
        public override void SetWorldMatrix(Matrix matrix)
        {
            // Takes only the matrix translation; rotation and scale are ignored, and the sphere is
            // rebuilt at the next Update.
            m_Position = matrix.Translation;
        }
        public override void Read(ContentReader reader)
        {            
            // Content is read in this order: position X, Y, Z, attenuation start and end, and
            // intensity as singles; then red, green and blue as bytes; then the base object's
            // data; then one string.
            m_Position.X = reader.ReadSingle();
            m_Position.Y = reader.ReadSingle();
            m_Position.Z = reader.ReadSingle();
            m_Attenuation.Start = reader.ReadSingle();
            m_Attenuation.End = reader.ReadSingle();
            Intensity = reader.ReadSingle();
            // The three-byte Color constructor gives full alpha.
            Color = new Color(reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            base.Read(reader);
            // The string is read only to move the reader past it; its value is not used.
            reader.ReadString();
            m_BoundingSphere = new BoundingSphere(m_Position, m_Attenuation.End);
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        public override void OnDeserialized()
        {
            base.OnDeserialized();
        }

        public override void Update(BrainTime time)
        {
            // Speed is set every frame so AnimationSpeed changes apply at once. The animator
            // updates before the sphere is rebuilt so the sphere uses this frame's offset.
            mOscillationAnimator.Speed = mAnimationSpeed;
            mOscillationAnimator.Multiplier = 1;

            mOscillationAnimator.Update(time);

            CreateBoundingSphere();
        }
    }
}
