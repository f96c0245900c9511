/*
 * Holds the settings of a particle emitter and moves them between two stored forms: a binary
 * content stream read by Read, and an editor XML element written by WriteToXmlEdFile and read back
 * by ReadFromXmlEdFile. The scalar settings live in private fields behind plain get/set
 * properties. Yaw, pitch, roll and emitter strength are curve objects that parse and write their
 * own data. Both readers only overwrite what they find, so anything absent from the input keeps
 * the field defaults or whatever the object held before. The copy constructor duplicates an
 * existing set but shares its curve objects with the source.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml;
using System.Globalization;
using BrainEngine.BrainEngine2;

namespace BrainEngine.BrainParticleSpace
{
    public class BrainEmitterProperties
    {
        public BrainEmitterProperties()
        {
            // All four curves are created here so that Read can call into them directly without
            // null checks.
            m_YawCurve = new AngleOverLifeCurve();
            m_RollCurve = new AngleOverLifeCurve();
            m_PitchCurve = new AngleOverLifeCurve();
            m_EmitterStrengthCurve = new StrengthOverLifeCurve();
        }

        /// <summary>
        /// Copies the settings field by field. The curve fields receive the same references that
        /// the source holds.
        /// </summary>
        public BrainEmitterProperties(BrainEmitterProperties clone)
        {
            m_Delay = clone.m_Delay;
            // Because the curves are shared, a later Read or edit of a curve through either object
            // is seen by both, while Color, Vector2, enum and number fields are copied as values.
            m_YawCurve = clone.m_YawCurve;
            m_RollCurve = clone.m_RollCurve;
            m_PitchCurve = clone.m_PitchCurve;
            m_SpawnRate = clone.m_SpawnRate;
            m_SingleParticle = clone.m_SingleParticle;
            m_SpawnRateMultiplier = clone.m_SpawnRateMultiplier;
            m_EmitterType = clone.m_EmitterType;
            m_SpawnType = clone.m_SpawnType;

            m_InnerLength = clone.m_InnerLength;
            m_OuterLength = clone.m_OuterLength;
            m_InnerWidth = clone.m_InnerWidth;
            m_OuterWidth = clone.m_OuterWidth;
            m_EmitterColor = clone.m_EmitterColor;

            m_AlignMotionToEmitter = clone.m_AlignMotionToEmitter;
            m_ScreenAligned = clone.m_ScreenAligned;
            m_MaxAge = clone.m_MaxAge;
            m_Loop = clone.m_Loop;
            m_Intensity = clone.m_Intensity;
            m_ForceSpeed = clone.m_ForceSpeed;
            m_ForceType = clone.m_ForceType;
            m_EmitterStrengthCurve = clone.m_EmitterStrengthCurve;
            m_HorizontalAngleDirection = clone.m_HorizontalAngleDirection;
            m_VerticalAngleDirection = clone.m_VerticalAngleDirection;
            m_SpecialEffect = clone.m_SpecialEffect;
            m_UVScrollingSpeed = clone.m_UVScrollingSpeed;
        }

        /// <summary>
        /// Reads tagged sections in a loop until the end tag. Each string tag selects a block, and
        /// a tag that matches no branch reads nothing more, so the next value in the stream must
        /// again be a tag string. Sections may come in any order or be missing, which leaves that
        /// part of the object unchanged.
        /// </summary>
        public void Read(ContentReader reader)
        {
            string tag = null;
            do
            {
                tag = reader.ReadString();

                if (tag == "TOKEN_GENERALDATA_BEGIN")
                {
                    // The general block is a fixed-order sequence with no per-field tags, so each
                    // read must match the writer's order and types exactly. One misplaced read
                    // shifts every later value.
                    m_Delay = reader.ReadSingle();
                    m_ForceType = (ParticleForceType)reader.ReadInt32();
                    m_EmitterType = (EmitterType)reader.ReadInt32();

                    m_Delay = reader.ReadSingle();
                    m_ForceSpeed = reader.ReadSingle();
                    m_MaxAge = reader.ReadSingle();
                    m_Loop = reader.ReadBoolean();
                    m_SingleParticle = reader.ReadBoolean();
                    m_SpawnRate = reader.ReadInt32();
                    m_SpawnRateMultiplier = reader.ReadInt32();
                    m_AlignMotionToEmitter = reader.ReadBoolean();
                    m_Delay = reader.ReadSingle();

                    // These enum values are stored as singles and truncated to int before the
                    // cast, so a stored 2.0 becomes enum value 2. The same applies to SpawnType
                    // and SpecialEffect.
                    m_ScreenAligned = (ScreenAlignmentType)(int)reader.ReadSingle();
                    m_SpawnType = (BrainEmitterSpawnType)(int)reader.ReadSingle();
                    m_OuterLength = reader.ReadSingle();
                    m_InnerWidth = reader.ReadSingle();
                    m_OuterWidth = reader.ReadSingle();
                    m_InnerLength = reader.ReadSingle();

                    m_Intensity = reader.ReadSingle();
                    // C# evaluates arguments left to right, so the four bytes map to R, G, B and A
                    // in stream order.
                    m_EmitterColor = new Color(reader.ReadByte(), reader.ReadByte(),
                        reader.ReadByte(), reader.ReadByte());

                    // Min and Max are assigned into the existing range fields rather than building
                    // a new range, unlike the XML reader.
                    m_HorizontalAngleDirection.Min = reader.ReadSingle();
                    m_HorizontalAngleDirection.Max = reader.ReadSingle();
                    m_VerticalAngleDirection.Min = reader.ReadSingle();
                    m_VerticalAngleDirection.Max = reader.ReadSingle();

                    m_SpecialEffect = (EmitterSpecialEffect)(int)reader.ReadSingle();
                    // UV scrolling is stored as two singles, X first and then Y.
                    m_UVScrollingSpeed.X = reader.ReadSingle();
                    m_UVScrollingSpeed.Y = reader.ReadSingle();
                }

                if (tag == "TOKEN_YAWCURVE_BEGIN")
                {
                    // Each curve's Read consumes its own data from the stream after its tag, so
                    // the curve object must already exist.
                    m_YawCurve.Read(reader);
                }

                if (tag == "TOKEN_PITCHCURVE_BEGIN")
                {
                    m_PitchCurve.Read(reader);
                }

                if (tag == "TOKEN_ROLLCURVE_BEGIN")
                {
                    m_RollCurve.Read(reader);
                }

                if (tag == "TOKEN_EMITTERSTRENGTHCURVE_BEGIN")
                {
                    m_EmitterStrengthCurve.Read(reader);
                }
            }
            while (tag != "TOKEN_BrainParticleEmitter_END");
        }

        /// <summary>
        /// Reads the editor form in two passes. First, child elements with known names replace the
        /// matching curve with a freshly parsed one. Then each known attribute overwrites one
        /// setting through its property. Unknown children and attributes are ignored.
        /// </summary>
        public void ReadFromXmlEdFile(BrainXmlReader xmlfile, XmlElement element)
        {
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                // Non-element nodes such as comments or text have names beginning with '#', so
                // they never match, and the XmlElement casts only run on elements.
                if (element.ChildNodes[i].Name == "AngleOverLifeCurve_YAWCURVE")
                {
                    // A new curve instance replaces the old one, so references to the previous
                    // curve held elsewhere keep the old data.
                    m_YawCurve = new AngleOverLifeCurve((XmlElement)element.ChildNodes[i]);
                }
                if (element.ChildNodes[i].Name == "AngleOverLifeCurve_PITCHCURVE")
                {
                    m_PitchCurve = new AngleOverLifeCurve((XmlElement)element.ChildNodes[i]);
                }
                if (element.ChildNodes[i].Name == "AngleOverLifeCurve_ROLLCURVE")
                {
                    m_RollCurve = new AngleOverLifeCurve((XmlElement)element.ChildNodes[i]);
                }
                if (element.ChildNodes[i].Name == "StrengthOverLifeCurve_EMITTERSTRENGTHCURVE")
                {
                    m_EmitterStrengthCurve = new StrengthOverLifeCurve((XmlElement)element.ChildNodes[i]);
                }
            }
            
            for(int i=0; i< element.Attributes.Count; i++)
            {
                if (element.Attributes[i].Name == "Delay")
                {
                    // Floats parse with the invariant culture, so "0.5" reads the same under any
                    // system locale. A malformed value throws FormatException, which stops the
                    // remaining attributes while the curves already replaced stay replaced.
                    Delay = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "ForceType")
                {
                    ForceType = BrainXmlReader.GetParticleForceType(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "EmitterType")
                {
                    EmitterType = BrainXmlReader.GetEmitterType(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "ForceSpeed")
                {
                    ForceSpeed = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "MaxAge")
                {
                    MaxAge = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "Loop")
                {
                    // bool.Parse accepts the "True"/"False" text that bool.ToString writes,
                    // ignoring case.
                    Loop = bool.Parse(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "SingleParticle")
                {
                    SingleParticle = bool.Parse(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "SpawnRate")
                {
                    SpawnRate = int.Parse(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "SpawnRateMultiplier")
                {
                    SpawnRateMultiplier = int.Parse(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "AlignMotionToEmitter")
                {
                    AlignMotionToEmitter = bool.Parse(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "ScreenAligned")
                {
                    ScreenAligned = BrainXmlReader.GetScreenAlignment(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "SpawnType")
                {
                    SpawnType = BrainXmlReader.GetSpawnType(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "OuterLength")
                {
                    OuterLength = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "InnerWidth")
                {
                    InnerWidth = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "OuterWidth")
                {
                    OuterWidth = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "InnerLength")
                {
                    InnerLength = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "Intensity")
                {
                    Intensity = float.Parse(element.Attributes[i].Value, CultureInfo.InvariantCulture);
                }
                if (element.Attributes[i].Name == "EmitterColor")
                {
                    EmitterColor = BrainXmlReader.GetColor(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "HorizontalAngleDirection")
                {
                    // The attribute must yield at least two floats: the first becomes Min and the
                    // second Max, and any further values are ignored.
                    float[] v = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);
                    HorizontalAngleDirection = new MinMaxVar<float>(v[0], v[1]);
                }
                if (element.Attributes[i].Name == "VerticalAngleDirection")
                {
                    float[] v = BrainXmlReader.GetFloatArray(element.Attributes[i].Value);
                    VerticalAngleDirection = new MinMaxVar<float>(v[0], v[1]);
                }
                if (element.Attributes[i].Name == "SpecialEffect")
                {
                    SpecialEffect = BrainXmlReader.GetEmitterSpecialEffect(element.Attributes[i].Value);
                }
                if (element.Attributes[i].Name == "UVScrollingSpeed")
                {
                    UVScrollingSpeed = BrainXmlReader.GetVector2(element.Attributes[i].Value);
                }
            }
        }

        /// <summary>
        /// Writes one Properties node: the settings as attributes first, then the four curves as
        /// children, then the closing of the node. The attribute names are the same strings
        /// ReadFromXmlEdFile matches, so renaming one here needs the same change there.
        /// </summary>
        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("Properties");
            // Floats are written with the invariant culture, which the reader parses them with.
            xmlfile.WriteAttribute("Delay", m_Delay.ToString(CultureInfo.InvariantCulture));
            // Enums are written by name with ToString and read back by name through the
            // BrainXmlReader lookup helpers.
            xmlfile.WriteAttribute("ForceType", m_ForceType.ToString());
            xmlfile.WriteAttribute("EmitterType", m_EmitterType.ToString());
            
            xmlfile.WriteAttribute("ForceSpeed", m_ForceSpeed.ToString(CultureInfo.InvariantCulture));
            xmlfile.WriteAttribute("MaxAge", m_MaxAge.ToString(CultureInfo.InvariantCulture));
            xmlfile.WriteAttribute("Loop", m_Loop.ToString());
            xmlfile.WriteAttribute("SingleParticle", m_SingleParticle.ToString());
            xmlfile.WriteAttribute("SpawnRate", m_SpawnRate.ToString());
            xmlfile.WriteAttribute("SpawnRateMultiplier", m_SpawnRateMultiplier.ToString());
            xmlfile.WriteAttribute("AlignMotionToEmitter", m_AlignMotionToEmitter.ToString());

            xmlfile.WriteAttribute("ScreenAligned", m_ScreenAligned.ToString());
            xmlfile.WriteAttribute("SpawnType", m_SpawnType.ToString());
            xmlfile.WriteAttribute("OuterLength", m_OuterLength.ToString(CultureInfo.InvariantCulture));
            xmlfile.WriteAttribute("InnerWidth", m_InnerWidth.ToString(CultureInfo.InvariantCulture));
            xmlfile.WriteAttribute("OuterWidth", m_OuterWidth.ToString(CultureInfo.InvariantCulture));
            xmlfile.WriteAttribute("InnerLength", m_InnerLength.ToString(CultureInfo.InvariantCulture));

            xmlfile.WriteAttribute("Intensity", m_Intensity.ToString(CultureInfo.InvariantCulture));
            // Color, the two angle ranges and the UV speed go to WriteAttribute overloads that
            // take those types directly. The reader decodes them through GetColor, GetFloatArray
            // and GetVector2.
            xmlfile.WriteAttribute("EmitterColor", m_EmitterColor);

            xmlfile.WriteAttribute("HorizontalAngleDirection", m_HorizontalAngleDirection);
            xmlfile.WriteAttribute("VerticalAngleDirection", m_VerticalAngleDirection);
            
            xmlfile.WriteAttribute("SpecialEffect", m_SpecialEffect.ToString());
            xmlfile.WriteAttribute("UVScrollingSpeed", m_UVScrollingSpeed);

            // These suffixes pair with the child names the reader looks for, such as
            // AngleOverLifeCurve_YAWCURVE, so both sides must stay in step.
            m_YawCurve.WriteToXmlEdFile(xmlfile, "YAWCURVE");
            m_PitchCurve.WriteToXmlEdFile(xmlfile, "PITCHCURVE");
            m_RollCurve.WriteToXmlEdFile(xmlfile, "ROLLCURVE");
            m_EmitterStrengthCurve.WriteToXmlEdFile(xmlfile, "EMITTERSTRENGTHCURVE");

            // The curves were written before this call, so they nest inside the Properties node.
            xmlfile.CloseNode();
        }

        /// <summary>
        /// The defaults on these fields apply to a new object and stay in place for any attribute
        /// the XML reader does not find.
        /// </summary>
        private float m_Delay;

        public float Delay
        {
            get { return m_Delay; }
            set { m_Delay = value; }
        }

        private ParticleForceType m_ForceType;

        public ParticleForceType ForceType
        {
            get { return m_ForceType; }
            set { m_ForceType = value; }
        }

        private EmitterType m_EmitterType;

        public EmitterType EmitterType
        {
            get { return m_EmitterType; }
            set { m_EmitterType = value; }
        }
      
        private float m_ForceSpeed = 1.0f;

        public float ForceSpeed
        {
            get { return m_ForceSpeed; }
            set { m_ForceSpeed = value; }
        }

        private float m_MaxAge = 2f;

        public float MaxAge
        {
            get { return m_MaxAge; }
            set { m_MaxAge = value; }
        }

        private bool m_Loop = true;

        public bool Loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        private bool m_SingleParticle;

        public bool SingleParticle
        {
            get { return m_SingleParticle; }
            set { m_SingleParticle = value; }
        }

        /// <summary>
        /// A new emitter spawns at rate 60 with a multiplier of 0.
        /// </summary>
        private int m_SpawnRate = 60;

        public int SpawnRate
        {
            get { return m_SpawnRate; }
            set { m_SpawnRate = value; }
        }

        private int m_SpawnRateMultiplier;

        public int SpawnRateMultiplier
        {
            get { return m_SpawnRateMultiplier; }
            set { m_SpawnRateMultiplier = value; }
        }

        private bool m_AlignMotionToEmitter;

        public bool AlignMotionToEmitter
        {
            get { return m_AlignMotionToEmitter; }
            set { m_AlignMotionToEmitter = value; }
        }

        private ScreenAlignmentType m_ScreenAligned;

        public ScreenAlignmentType ScreenAligned
        {
            get { return m_ScreenAligned; }
            set { m_ScreenAligned = value; }
        }

        /// <summary>
        /// Circle is the spawn shape when neither reader sets one.
        /// </summary>
        private BrainEmitterSpawnType m_SpawnType = BrainEmitterSpawnType.Circle;

        public BrainEmitterSpawnType SpawnType
        {
            get { return m_SpawnType; }
            set { m_SpawnType = value; }
        }

        /// <summary>
        /// The parameterless constructor fills this field; the copy constructor takes the source's
        /// instance, and ReadFromXmlEdFile may swap in a new one.
        /// </summary>
        private AngleOverLifeCurve m_YawCurve;

        public AngleOverLifeCurve YawCurve
        {
            get { return m_YawCurve; }
            set { m_YawCurve = value; }
        }

        private AngleOverLifeCurve m_PitchCurve;

        public AngleOverLifeCurve PitchCurve
        {
            get { return m_PitchCurve; }
            set { m_PitchCurve = value; }
        }

        private AngleOverLifeCurve m_RollCurve;

        public AngleOverLifeCurve RollCurve
        {
            get { return m_RollCurve; }
            set { m_RollCurve = value; }
        }

        /// <summary>
        /// Outer sizes default to 1 and inner sizes to 0, so a fresh emitter has a unit outer
        /// extent with no inner gap.
        /// </summary>
        private float m_OuterLength = 1;

        public float OuterLength
        {
            get { return m_OuterLength; }
            set { m_OuterLength = value; }
        }

        private float m_OuterWidth = 1;

        public float OuterWidth
        {
            get { return m_OuterWidth; }
            set { m_OuterWidth = value; }
        }

        private float m_InnerWidth;

        public float InnerWidth
        {
            get { return m_InnerWidth; }
            set { m_InnerWidth = value; }
        }

        private float m_InnerLength;

        public float InnerLength
        {
            get { return m_InnerLength; }
            set { m_InnerLength = value; }
        }

        private float m_Intensity = 1.0f;

        public float Intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }

        /// <summary>
        /// A new emitter is red until a reader supplies a color.
        /// </summary>
        private Color m_EmitterColor = Color.Red;

        public Color EmitterColor
        {
            get { return m_EmitterColor; }
            set { m_EmitterColor = value; }
        }

        private StrengthOverLifeCurve m_EmitterStrengthCurve;

        public StrengthOverLifeCurve EmitterStrengthCurve
        {
            get { return m_EmitterStrengthCurve; }
            set { m_EmitterStrengthCurve = value; }
        }

        /// <summary>
        /// Both angle ranges default to the full 0 to 360 span.
        /// </summary>
        private MinMaxVar<float> m_HorizontalAngleDirection = new MinMaxVar<float>(0f, 360f);

        public MinMaxVar<float> HorizontalAngleDirection
        {
            get { return m_HorizontalAngleDirection; }
            set { m_HorizontalAngleDirection = value; }
        }

        private MinMaxVar<float> m_VerticalAngleDirection = new MinMaxVar<float>(0f, 360f);

        public MinMaxVar<float> VerticalAngleDirection
        {
            get { return m_VerticalAngleDirection; }
            set { m_VerticalAngleDirection = value; }
        }


        /// <summary>
        /// SpecialEffect starts at enum value 0 and UVScrollingSpeed at (0,0), and both keep those
        /// values when the XML input leaves them out.
        /// </summary>
        private EmitterSpecialEffect m_SpecialEffect;

        public EmitterSpecialEffect SpecialEffect
        {
            get { return m_SpecialEffect; }
            set { m_SpecialEffect = value; }
        }

        private Vector2 m_UVScrollingSpeed;

        public Vector2 UVScrollingSpeed
        {
            get { return m_UVScrollingSpeed; }
            set { m_UVScrollingSpeed = value; }
        }
    }
}
