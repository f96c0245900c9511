using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics
{
	/// <summary>
	/// Volumetric/Exponential fog that emulates a soft haze
	/// over the entire viewport from a specific distance away.
	/// Acts as a depth indicator.
	/// </summary>
	public class Fog
	{
		/// <summary>
		/// A plain settings holder. Nothing here checks that MinDistance and MaxDistance are
		/// ordered or that Algorithm fits them; that is left to whoever applies the fog.
		/// </summary>
		private FogAlgorithm m_Algorithm = FogAlgorithm.Linear;
		/// <summary>
		/// Which fog mathematical algorithm to assume for fog display.
		/// </summary>
		public FogAlgorithm Algorithm
		{
			get { return m_Algorithm; }
			set { m_Algorithm = value; }
		}

		private Color m_Color = Color.White;
		/// <summary>
		/// Fog color, including alpha.
		/// </summary>
		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		private float m_MinDistance;
		/// <summary>
		/// The start point of fog from the origin. Objects closer than the fog MinDistance
		/// get no fog.
		/// </summary>
		public float MinDistance
		{
			get { return m_MinDistance; }
			set { m_MinDistance = value; }
		}

		/// <summary>
		/// MinDistance defaults to 0 and MaxDistance to -230. Values are stored exactly as set,
		/// sign included.
		/// </summary>
		private float m_MaxDistance = -230f;
		/// <summary>
		/// The distance from the origin where fog color reaches 100% opacity and hides any objects farther away.
		/// </summary>
		public float MaxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = value; }
		}
	}
}
