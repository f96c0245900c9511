/*
 * Holds the spawn-time settings for an emitter's particles: a start value and a variation for
 * life, weight, width, height, speed, spin and motion randomness, plus one over-life curve object
 * per animated quantity. The constructor gives every curve its own fresh default instance before
 * any load. Read consumes a token-delimited binary stream from a ContentReader, while
 * ReadFromXmlEdFile and WriteToXmlEdFile handle the editor's XML form, where scalars travel as
 * invariant-culture attributes and curves as child elements. Both loaders only overwrite what the
 * input contains, so anything absent keeps the value it had before the call.
 */
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BrainEngine.BrainEngine2;
using BrainEngine.Graphics;
namespace BrainEngine.BrainParticleSpace
{
	/// <summary>
	/// Plain settings holder: the setters do no validation, so negative lives, sizes or variations
	/// are stored and saved exactly as given.
	/// </summary>
	public class BrainEmitterParticleProperties
	{		
		#region Particle FACTORY (property that can vary)
		#region Life
		/// <summary>
		/// Emitter Particle Life - the total life of the emitter's particles'.
		/// </summary>
		public float MaximumLife
		{
			get { return m_MaximumLife; }
			set { m_MaximumLife = value; }
		}
		/// <summary>
		/// Default particle life is 2.0 with a variation of 0.5; these remain in effect when a
		/// loader supplies no values for them.
		/// </summary>
		float m_MaximumLife = 2.0f;
		/// <summary>
		/// Emitter Particle Life Variation - the variation of the maximum life of the emitter's particles'.
		/// </summary>
		public float MaximumLifeVariation
		{
			get { return m_MaximumLifeVariation; }
			set { m_MaximumLifeVariation = value; }
		}
		float m_MaximumLifeVariation = 0.5f;
		#endregion
		#region Weight and Size
		/// <summary>
		/// Emitter Particle Weight when the particles spawn.
		/// </summary>
		public float WeightStart
		{
			get { return m_WeightStart; }
			set { m_WeightStart = value; }
		}
		float m_WeightStart = 0.0f;
		/// <summary>
		/// Emitter Particle Weight Variation.
		/// </summary>
		public float WeightVariation
		{
			get { return m_WeightVariation; }
			set { m_WeightVariation = value; }
		}
		float m_WeightVariation = 0.0f;
		/// <summary>
		/// Emitter Particle Color.
		/// </summary>
		public ColorOverLifeCurve ColorCurve
		{
			get { return m_ColorCurve; }
			set { m_ColorCurve = value; }
		}
		ColorOverLifeCurve m_ColorCurve;
		/// <summary>
		/// Emitter Particle Alpha.
		/// </summary>
		public AlphaOverLifeCurve AlphaCurve
		{
			get { return m_AlphaCurve; }
			set { m_AlphaCurve = value; }
		}
		AlphaOverLifeCurve m_AlphaCurve;
		/// <summary>
		/// Emitter Width.
		/// </summary>
		public float WidthStart
		{
			get { return m_WidthStart; }
			set { m_WidthStart = value; }
		}
		/// <summary>
		/// Width and height start at 1.0, while weight, speed, spin and motion randomness start at
		/// 0; every variation except life's defaults to 0.
		/// </summary>
		float m_WidthStart = 1.0f;
		/// <summary>
		/// Emitter Width Variation.
		/// </summary>
		public float WidthVariation
		{
			get { return m_WidthVariation; }
			set { m_WidthVariation = value; }
		}
		float m_WidthVariation = 0.0f;
		/// <summary>
		/// Emitter Height.
		/// </summary>
		public float HeightStart
		{
			get { return m_HeightStart; }
			set { m_HeightStart = value; }
		}
		float m_HeightStart = 1.0f;
		/// <summary>
		/// Emitter Height Variation.
		/// </summary>
		public float HeightVariation
		{
			get { return m_HeightVariation; }
			set { m_HeightVariation = value; }
		}
		float m_HeightVariation = 0.0f;
		/// <summary>
		/// Emitter Width Over Life Curve
		/// </summary>
		public WidthOrHeightOverLifeCurve WidthCurve
		{
			get { return m_WidthCurve; }
			set { m_WidthCurve = value; }
		}
		WidthOrHeightOverLifeCurve m_WidthCurve;
		/// <summary>
		/// Emitter Height Over Life Curve
		/// </summary>
		public WidthOrHeightOverLifeCurve HeightCurve
		{
			get { return m_HeightCurve; }
			set { m_HeightCurve = value; }
		}
		WidthOrHeightOverLifeCurve m_HeightCurve;
		/// <summary>
		/// Emitter Height As Width
		/// </summary>
		public bool HeightAsWidthCurve
		{
			get { return m_HeightAsWidthCurve; }
			set { m_HeightAsWidthCurve = value; }
		}
		/// <summary>
		/// Defaults to true, and the constructor assigns true again; both loaders can overwrite it.
		/// </summary>
		bool m_HeightAsWidthCurve = true;

		/// <summary>
		/// Emitter Weight Over Life Curve.
		/// </summary>
		public WeightOverLifeCurve WeightCurve
		{
			get { return m_WeightCurve; }
			set { m_WeightCurve = value; }
		}
		WeightOverLifeCurve m_WeightCurve;
		#endregion
		#region Motion
		/// <summary>
		/// Emitter Speed
		/// </summary>
		public float SpeedStart
		{
			get { return m_SpeedStart; }
			set { m_SpeedStart = value; }
		}
		float m_SpeedStart = 0.0f;
		/// <summary>
		/// Emitter Speed Variation
		/// </summary>
		public float SpeedVariation
		{
			get { return m_SpeedVariation; }
			set { m_SpeedVariation = value; }
		}
		float m_SpeedVariation = 0.0f;
		/// <summary>
		/// Emitter Speed Over Life Curve
		/// </summary>
		public SpeedOverLifeCurve SpeedOverLifeCurve
		{
			get { return m_SpeedOverLifeCurve; }
			set { m_SpeedOverLifeCurve = value; }
		}
		SpeedOverLifeCurve m_SpeedOverLifeCurve;
		#endregion
		#region Spin
		/// <summary>
		/// Emitter Rotation On Particle Roll (Z axis/forward direction) - generated sprite/particle images will spin by 
		/// this initial value when they are spawned in the world straight off.
		/// </summary>
		public float SpinStart
		{
			get { return m_SpinStart; }
			set { m_SpinStart = value; }
		}
		float m_SpinStart = 0.0f;
		/// <summary>
		/// Emitter Rotation On Particle Roll Variantion - Variation of the emitter particle
		/// spin amount.
		/// </summary>
		public float SpinVariation
		{
			get { return m_SpinVariation; }
			set { m_SpinVariation = value; }
		}
		float m_SpinVariation = 0.0f;
		/// <summary>
		/// Emitter Rotation On Particle Roll (Z axis/forward direction) Over Life Curve
		/// </summary>
		public SpinOverLifeCurve SpinOverLifeCurve
		{
			get { return m_SpinOverLifeCurve; }
			set { m_SpinOverLifeCurve = value; }
		}
		SpinOverLifeCurve m_SpinOverLifeCurve;
		#endregion
		#region Motion Random
		/// <summary>
		/// Emitter Motion Cone - the emitter defined random directional vector will
		/// have its small/x and y component increased (upwards and or sidewards)
		/// to add randomized particle movement. Good for smoke or fire effects where
		/// the particle is going generally up into space.
		/// </summary>
		public float MotionRandomStart
		{
			get { return m_MotionRandomStart; }
			set { m_MotionRandomStart = value; }
		}
		float m_MotionRandomStart = 0.0f;
		/// <summary>
		/// The variation of the emitter motion cone.
		/// </summary>
		public float MotionRandomVariation
		{
			get { return m_MotionRandomVariation; }
			set { m_MotionRandomVariation = value; }
		}
		float m_MotionRandomVariation = 0.0f;
		/// <summary>
		/// A curve created by the emitter particle direction cone over time.
		/// </summary>
		public AngleOverLifeCurve MotionRandomOverLifeCurve
		{
			get { return m_MotionRandomOverLifeCurve; }
			set { m_MotionRandomOverLifeCurve = value; }
		}
		AngleOverLifeCurve m_MotionRandomOverLifeCurve;
		#endregion
		#region Emitter Color
		/// <summary>
		/// Choose random colors in a gradient for the emitted particle.
		/// </summary>
		public bool RandomColorInGradient
		{
			get { return m_RandomColorInGradient; }
			set { m_RandomColorInGradient = value; }
		}
		bool m_RandomColorInGradient = false;
		#endregion
		#endregion

		/// <summary>
		/// Each curve gets a separate instance, so the width and height curves never share one
		/// object and changes to one do not show in the other. WriteToXmlEdFile calls every curve
		/// without a null check, so these instances are what let a freshly built object be saved.
		/// </summary>
		public BrainEmitterParticleProperties()
		{
			m_ColorCurve = new ColorOverLifeCurve();
			m_AlphaCurve = new AlphaOverLifeCurve();
			m_WidthCurve = new WidthOrHeightOverLifeCurve();
			m_HeightCurve = new WidthOrHeightOverLifeCurve();
			m_HeightAsWidthCurve = true;
			m_WeightCurve = new WeightOverLifeCurve();
			m_SpeedOverLifeCurve = new SpeedOverLifeCurve();
			m_SpinOverLifeCurve = new SpinOverLifeCurve();
			m_MotionRandomOverLifeCurve = new AngleOverLifeCurve();
		}
		#region Load/Save
		/// <summary>
		/// The stream is a run of string tokens, some followed by a payload, ending with
		/// TOKEN_PARTICLESPAWNPROPS_END. The reader must sit just before the first token. A token
		/// that matches no branch consumes nothing further, so the next string read must again be a
		/// token.
		/// </summary>
		public void Read(ContentReader reader)
		{
			// Starting at null means the first pass matches no branch and only reads the first
			// token at the bottom of the loop.
			string token = null;
			do
			{
				// The general block has no length prefix: its 14 floats and 2 booleans are read in
				// exactly this order, which must match the order in which the stream was written,
				// field for field.
				if (token == "TOKEN_GENERALPROPS_BEGIN")
				{
					m_MaximumLife = reader.ReadSingle();
					m_MaximumLifeVariation = reader.ReadSingle();
					m_WeightStart = reader.ReadSingle();
					m_WeightVariation = reader.ReadSingle();
					m_WidthStart = reader.ReadSingle();
					m_WidthVariation = reader.ReadSingle();
					m_HeightStart = reader.ReadSingle();
					m_HeightVariation = reader.ReadSingle();
					m_HeightAsWidthCurve = reader.ReadBoolean();
					m_SpeedStart = reader.ReadSingle();
					m_SpeedVariation = reader.ReadSingle();
					m_SpinStart = reader.ReadSingle();
					m_SpinVariation = reader.ReadSingle();
					m_MotionRandomStart = reader.ReadSingle();
					m_MotionRandomVariation = reader.ReadSingle();
					m_RandomColorInGradient = reader.ReadBoolean();
				}
				if (token == "TOKEN_ColorOverLifeCurve_BEGIN")
				{
					// Each curve block replaces the curve with a new instance before reading, so
					// nothing from the constructor's default or an earlier block for the same
					// curve carries over; after the curve's own Read returns, the loop expects the
					// next string to be a token.
					m_ColorCurve = new ColorOverLifeCurve();
					m_ColorCurve.Read(reader);
				}
				if (token == "TOKEN_AlphaOverLifeCurve_BEGIN")
				{
					m_AlphaCurve = new AlphaOverLifeCurve();
					m_AlphaCurve.Read(reader);
				}
				if (token == "TOKEN_WIDTHCURVE_BEGIN")
				{
					m_WidthCurve = new WidthOrHeightOverLifeCurve();
					m_WidthCurve.Read(reader);
				}
				if (token == "TOKEN_HEIGHTCURVE_BEGIN")
				{
					m_HeightCurve = new WidthOrHeightOverLifeCurve();
					m_HeightCurve.Read(reader);
				}
				if (token == "TOKEN_WeightOverLifeCurve_BEGIN")
				{
					m_WeightCurve = new WeightOverLifeCurve();
					m_WeightCurve.Read(reader);
				}
				if (token == "TOKEN_SpeedOverLifeCurve_BEGIN")
				{
					m_SpeedOverLifeCurve = new SpeedOverLifeCurve();
					m_SpeedOverLifeCurve.Read(reader);
				}
				if (token == "TOKEN_SpinOverLifeCurve_BEGIN")
				{
					m_SpinOverLifeCurve = new SpinOverLifeCurve();
					m_SpinOverLifeCurve.Read(reader);
				}
				if (token == "TOKEN_MOTIONCURVE_BEGIN")
				{
					m_MotionRandomOverLifeCurve = new AngleOverLifeCurve();
					m_MotionRandomOverLifeCurve.Read(reader);
				}
				// Reading at the bottom means the end token is consumed and then ends the loop; if
				// it never appears, the reader reaches the end of the stream and throws.
				token = reader.ReadString();
			} while (token != "TOKEN_PARTICLESPAWNPROPS_END");
		}

		/// <summary>
		/// Child elements are scanned first for curves, then attributes for scalars. Names are
		/// compared exactly and case-sensitively, unknown names are ignored, and when a name
		/// repeats the last occurrence wins. The element passed in is the properties node itself,
		/// such as the ParticleProperties node WriteToXmlEdFile produces.
		/// </summary>
		public void ReadFromXmlEdFile(BrainXmlReader xmlfile, XmlElement element)
		{
			for (int i = 0; i < element.ChildNodes.Count; i++)
			{
				// The cast to XmlElement happens only after a name matches, so comment or text
				// nodes, whose names begin with '#', never reach it.
				if (element.ChildNodes[i].Name == "ColorOverLifeCurve")
				{
					m_ColorCurve = new ColorOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				if (element.ChildNodes[i].Name == "AlphaOverLifeCurve")
				{
					m_AlphaCurve = new AlphaOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				// Width and height share one curve type, so their element names carry WIDTHCURVE
				// and HEIGHTCURVE suffixes, as the motion curve carries MOTIONCURVE; these are the
				// same strings WriteToXmlEdFile hands to those curves' writers.
				if (element.ChildNodes[i].Name == "WidthOrHeightOverLifeCurve_WIDTHCURVE")
				{
					m_WidthCurve = new WidthOrHeightOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				if (element.ChildNodes[i].Name == "WidthOrHeightOverLifeCurve_HEIGHTCURVE")
				{
					m_HeightCurve = new WidthOrHeightOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				if (element.ChildNodes[i].Name == "WeightOverLifeCurve")
				{
					m_WeightCurve = new WeightOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				if (element.ChildNodes[i].Name == "SpeedOverLifeCurve")
				{
					m_SpeedOverLifeCurve = new SpeedOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				if (element.ChildNodes[i].Name == "SpinOverLifeCurve")
				{
					m_SpinOverLifeCurve = new SpinOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
				if (element.ChildNodes[i].Name == "AngleOverLifeCurve_MOTIONCURVE")
				{
					m_MotionRandomOverLifeCurve = new AngleOverLifeCurve((XmlElement)element.ChildNodes[i]);
				}
			}
			// Scalars go through the public setters. Floats are parsed with the invariant culture,
			// so "2.5" reads as 2.5 on any machine locale, matching how WriteToXmlEdFile formats
			// them. A malformed value makes Parse throw, leaving the attributes before it already
			// applied.
			for (int i = 0; i < element.Attributes.Count; i++)
			{
				if (element.Attributes[i].Name == "MaximumLife")
				{
					this.MaximumLife = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "MaximumLifeVariation")
				{
					this.MaximumLifeVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "WeightStart")
				{
					this.WeightStart = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "WeightVariation")
				{
					this.WeightVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "WidthStart")
				{
					this.WidthStart = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "WidthVariation")
				{
					this.WidthVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "HeightStart")
				{
					this.HeightStart = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "HeightVariation")
				{
					this.HeightVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "HeightAsWidthCurve")
				{
					// bool.Parse accepts "True" or "False" in any letter case, which covers what
					// bool.ToString writes; any other text throws a FormatException.
					this.HeightAsWidthCurve = bool.Parse(element.Attributes[i].Value);
				}
				if (element.Attributes[i].Name == "SpeedStart")
				{
					this.SpeedStart = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "SpeedVariation")
				{
					this.SpeedVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "SpinStart")
				{
					this.SpinStart = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "SpinVariation")
				{
					this.SpinVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "MotionRandomStart")
				{
					this.MotionRandomStart = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "MotionRandomVariation")
				{
					this.MotionRandomVariation = float.Parse(element.Attributes[i].Value, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (element.Attributes[i].Name == "RandomColorInGradient")
				{
					this.RandomColorInGradient = bool.Parse(element.Attributes[i].Value);
				}
			}
		}

		/// <summary>
		/// Writes a single ParticleProperties node: all sixteen scalars as attributes first, then
		/// each curve as child content, then closes the node. The attribute names are the ones
		/// ReadFromXmlEdFile matches, so renaming one here needs the same change there.
		/// </summary>
		public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
		{
			xmlfile.StartNode("ParticleProperties");
			xmlfile.WriteAttribute("MaximumLife", m_MaximumLife.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("MaximumLifeVariation", m_MaximumLifeVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("WeightStart", m_WeightStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("WeightVariation", m_WeightVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("WidthStart", m_WidthStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("WidthVariation", m_WidthVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("HeightStart", m_HeightStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("HeightVariation", m_HeightVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// Booleans take no culture argument; ToString always yields "True" or "False".
			xmlfile.WriteAttribute("HeightAsWidthCurve", m_HeightAsWidthCurve.ToString());
			xmlfile.WriteAttribute("SpeedStart", m_SpeedStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("SpeedVariation", m_SpeedVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("SpinStart", m_SpinStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("SpinVariation", m_SpinVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("MotionRandomStart", m_MotionRandomStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("MotionRandomVariation", m_MotionRandomVariation.ToString(System.Globalization.CultureInfo.InvariantCulture));
			xmlfile.WriteAttribute("RandomColorInGradient", m_RandomColorInGradient.ToString());
			// The curves are written without null checks, so a curve set to null through its
			// property makes saving throw.
			m_ColorCurve.WriteToXmlEdFile(xmlfile);
			m_AlphaCurve.WriteToXmlEdFile(xmlfile);
			// Only the width, height and motion curves take a suffix argument, since the other
			// curve types each appear once and their element names are already distinct.
			m_WidthCurve.WriteToXmlEdFile(xmlfile, "WIDTHCURVE");
			m_HeightCurve.WriteToXmlEdFile(xmlfile, "HEIGHTCURVE");
			m_WeightCurve.WriteToXmlEdFile(xmlfile);
			m_SpeedOverLifeCurve.WriteToXmlEdFile(xmlfile);
			m_SpinOverLifeCurve.WriteToXmlEdFile(xmlfile);
			m_MotionRandomOverLifeCurve.WriteToXmlEdFile(xmlfile, "MOTIONCURVE");
			// Closing here ends the node opened at the start; every curve's own output must be
			// complete before this call so it lands inside ParticleProperties.
			xmlfile.CloseNode();
		}
		#endregion
	}
}
