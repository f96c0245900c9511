using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using static BrainEngine.BrainGraphics.VertexFormat;
using BrainEngine.Graphics;
using BrainEngine.Physics;

namespace BrainEngine.BrainEffects
{
	/// <summary>
	/// Container class that allows batch-drawing of decals (simple, axis-aligned
	/// billboards with a small bullet hole sprite texture aka GPU-less textured
	/// axis aligned planes to which we apply fill etc over the world)
	/// Currently comparable to the discreet Decal class except this is batched rendering. 
	/// 
	/// This used to simulated bullet holes, but now
	/// it can be used for any textured plane (visual patches).
	/// </summary>
	public class DecalBatch
	{
		List<Decal> m_Decals;
		/// <summary>
		/// List of all the textured plane decals that will be drawn by the render engine.
		/// </summary>
		public List<Decal> Decals
		{
			get { return m_Decals; }
		}

		List<Geometry3D> m_DecalVertices;

		BrainMaterial m_Material;
		/// <summary>
		/// The BrainMaterial that contains the full batch of texture/normals/light color maps
		/// for the entire decal from which the sprite decals will stamped. This will be our
		/// animate hole-appears stamping of the wall we shot, ex: bullets will appear to stamp a hole
		/// on the thing that we shot. 
		/// </summary>
		public BrainMaterial BrainMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		int m_VertexBufferIndex;
		internal int VertexBufferIndex
		{
			get { return m_VertexBufferIndex; }
			set { m_VertexBufferIndex = value; }
		}
		int m_IndexBufferIndex;
		internal int IndexBufferIndex
		{
			get { return m_IndexBufferIndex; }
			set { m_IndexBufferIndex = value; }
		}

		public DecalBatch()
		{
			m_Decals = new List<Decal>();
			// The capacity is reserved up front so the vertex list does not regrow while decals
			// are added.
			m_DecalVertices = new List<Geometry3D>(10000);
		}

		/// <summary>
		/// Update method. Ages the decals contained in m_Decals list and removes
		/// those older than their maximum age.
		/// </summary>
		public void Update(BrainTime time)
		{
			// Decals are structs: they age in a copy of the list, and the list is refilled with
			// those that live on.
			Decal[] decals = m_Decals.ToArray();
			m_Decals.Clear();
			for (int i = 0; i < decals.Length; i++)
			{
				decals[i].Age += (float)time.ElapsedGameTime.TotalSeconds;
				// The comparison is strict: a decal whose Age equals MaxAge stays for one more
				// update.
				if (decals[i].Age <= decals[i].MaxAge)
					m_Decals.Add(decals[i]);
			}
		}

	}
}
