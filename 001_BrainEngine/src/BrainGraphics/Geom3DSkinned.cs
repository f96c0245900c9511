/*
 * A skinned mesh geometry that copies its world matrix, buffers, colors, lighting and bone
 * matrices into a BrainRenderGeometryItem for the renderer. It also binds the world matrix, color
 * and bones straight to effect parameters. Read takes its base data from a stream of string
 * tokens. Bones reach the shader as three Vector4 rows each. The shadow fill passes geometry and
 * bounds but sets the bone count to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using BrainEngine.BrainGraphics.Lighting;

namespace BrainEngine.BrainGraphics
{
    public class Geom3DSkinned : Geom
    {
        public override GeomType GeomType
        {
            get { return GeomType.Skinned; }
        }
        public Geom3DSkinned()
        {
            // Each instance owns its render item. The lighting material is set to single lighting.
            mRenderItem = new BrainRenderGeometryItem(true);
            m_LightingMaterial = new LightingMaterial();
            m_LightingMaterial.UsesSingleLighting = true;
        }

        /// <summary>
        /// Creates a new render item instead of sharing the one from clone, so two geoms never fill
        /// the same item. No LightingMaterial is set here, so whatever base(clone) set is kept.
        /// </summary>
        public Geom3DSkinned(Geom3DSkinned clone)
            : base(clone)
        {
            mRenderItem = new BrainRenderGeometryItem(true);
        }

        public override Geom Clone()
        {
            return new Geom3DSkinned(this);
        }

        /// <summary>
        /// The camera position is the translation of the inverse view matrix. The result is the
        /// straight-line distance from that point to this geom's world translation.
        /// </summary>
        public override float GetDistanceFromCamera()
        {
            Vector3 transl = m_WorldMatrix.Translation;
            Matrix view = GraphicDevice.ViewInverse;
            return Vector3.Distance(transl, view.Translation);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void AssignFrameShader()
        {
            m_FrameShader = GraphicDevice.ShaderManager.GetShader(this);
        }
        public override void Update(BrainTime time)
        {
            base.Update(time);
        }

        /// <summary>
        /// Reads tokens until the end token appears and passes to base.Read only after the begin
        /// token. Any other token is skipped without reading a payload. If the end token never
        /// appears, the loop runs until the reader hits the end of the stream and throws.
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
            } while (token != "TOKEN_GEOM3DSKIN_END");
        }


        internal override void FillRenderBuffer()
        {
            FillRenderBuffer(mRenderItem , 0);
        }

        /// <summary>
        /// Used for the shadow pass. It copies no color extras, no lighting and no bones, and sets
        /// SkinMatricesUsed to 0.
        /// </summary>
        internal override void FillShadowBuffer(BrainRenderGeometryItem brg, int buffer_index)
        {
            brg.WorldMatrix = m_WorldMatrix;
            brg.Color = m_GeomColor;
            brg.DrawCall = m_GeomInfo;
            brg.VertexBuffer = m_VertexBuffer;
            brg.IndexBuffer = m_IndexBuffer;
            brg.ReceiveShadow = m_ReceiveShadow;
            brg.AABB = mAABB;
            brg.SkinMatricesUsed = 0;
        }

        /// <summary>
        /// Copies all per-draw state into brg. LightingMaterial adds its own values when it is not
        /// null. Bones are copied into the item's own array, so later changes to m_SkinMatrices do
        /// not reach an item that was already filled.
        /// </summary>
        internal override void FillRenderBuffer(BrainRenderGeometryItem brg, int buffer_index)
        {
            brg.WorldMatrix = m_WorldMatrix;
            brg.Color = m_GeomColor;
            brg.DrawCall = m_GeomInfo;
            brg.VertexBuffer = m_VertexBuffer;
            brg.IndexBuffer = m_IndexBuffer;
            brg.ReceiveShadow = m_ReceiveShadow;
            brg.HighlightColorAlpha = this.HighlightColorAlpha;
            brg.HueColor = this.HueColor;
            brg.ImprovedAlphaBlending = m_ImprovedAlphaBlending;
            brg.AABB = mAABB; 
            if (LightingMaterial != null)
            {
                LightingMaterial.PopulateRenderlistItem(brg);
            }
            if (m_SkinMatrices != null)
            {
                brg.SkinMatricesUsed = m_SkinMatrices.Length;
                // brg.constSkinMatrices must hold at least m_SkinMatrices.Length entries,
                // otherwise Array.Copy throws.
                Array.Copy(m_SkinMatrices, brg.constSkinMatrices, m_SkinMatrices.Length);

            } else
            {
                brg.SkinMatricesUsed = 0;
            }
          
            // Marks the geom as filled until something sets this flag again.
            mRequiresFilling = false;
        }

        public override void Render()
        {
            m_GeomInfo.Draw();
        }


        public override Matrix GetWorldMatrix()
        {
            return m_WorldMatrix;
        }

        /// <summary>
        /// Returns a new array, so callers cannot change the geom's own bone matrices. Returns null
        /// when there are no bones.
        /// </summary>
        public override Matrix[] GetSkinMatrices()
        {
            if (m_SkinMatrices != null)
            {
                Matrix[] a = new Matrix[m_SkinMatrices.Length];
                Array.Copy(m_SkinMatrices, a, m_SkinMatrices.Length);
                return a;
            }
            return null;
        }

        /// <summary>
        /// Sets only the semantics handled below, then calls the base so it can bind the rest.
        /// </summary>
        public override void BindParameters(BrainEffect effect, BrainEffectSemantic[] shader_semantics)
        {
            for (int i = 0; i < shader_semantics.Length; i++)
            {
                BrainEffectSemanticID semantic = shader_semantics[i].ID;
                switch (semantic)
                {
                    case BrainEffectSemanticID.WorldMatrix:
                        effect.Parameters[shader_semantics[i].Index].SetValue(WorldMatrix);
                        break;
                    case BrainEffectSemanticID.GeomColor:
                        effect.Parameters[shader_semantics[i].Index].SetValue(m_GeomColor);
                        break;


                    case BrainEffectSemanticID.skinnedMatricesVS20:
                        // With no bone matrices this parameter is left unset. With more bones than
                        // EngineSettings.MaxSkinMatrices, the call throws instead of cutting the
                        // list short.
                        if (m_SkinMatrices != null)
                        {
                            if (m_SkinMatrices.Length <= EngineSettings.MaxSkinMatrices)
                            {
                                // Each bone takes three Vector4 slots, and slot k holds column k
                                // of the matrix (M1k, M2k, M3k, M4k), so the fourth column is
                                // dropped. For example, 20 bones fill 60 Vector4s, and bone 5 uses
                                // slots 15-17.
                                var sms = new Vector4[m_SkinMatrices.Length * 3];

                                for (int matrix = 0; matrix < m_SkinMatrices.Length; matrix++)
                                {
                                    sms[matrix * 3] = new Vector4(m_SkinMatrices[matrix].M11, m_SkinMatrices[matrix].M21, m_SkinMatrices[matrix].M31, m_SkinMatrices[matrix].M41);
                                    sms[matrix * 3 + 1] = new Vector4(m_SkinMatrices[matrix].M12, m_SkinMatrices[matrix].M22, m_SkinMatrices[matrix].M32, m_SkinMatrices[matrix].M42);
                                    sms[matrix * 3 + 2] = new Vector4(m_SkinMatrices[matrix].M13, m_SkinMatrices[matrix].M23, m_SkinMatrices[matrix].M33, m_SkinMatrices[matrix].M43);
                                }
                                effect.Parameters[shader_semantics[i].Index].SetValue(sms);
                            } else
                            {
                                throw new Exception("more bones than we can afford!");
                            }
                        }
                        break;
                }
            }
            base.BindParameters(effect, shader_semantics);
        }
    }
}
