/*
 * Represents terrain geometry that loads its data from a content stream and passes its draw data
 * to render items and shader parameters. Read hands the shared geometry block to the base class
 * and stops at the terrain end token. FillRenderBuffer copies the world matrix, colour, buffers,
 * bounds and lighting-material values into a render item. FillShadowBuffer copies a smaller set of
 * these for shadow passes. BindParameters sets the world matrix and colour on an effect before the
 * base class binds the rest.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BrainEngine.BrainGraphics
{
    public class GeomTerrain : BrainEngine.BrainGraphics.Geom
    {
        /// <summary>
        /// A new terrain gets its own render item and a fresh lighting material, so
        /// FillRenderBuffer has material values to copy from the start.
        /// </summary>
        public GeomTerrain()
        {
            // the render item holds this geom's data when it is sent to the render manager.
            mRenderItem = new BrainRenderGeometryItem(false);
            this.m_LightingMaterial = new BrainEngine.BrainGraphics.Lighting.LightingMaterial();
        }

        /// <summary>
        /// The base constructor copies the shared geometry state, and this constructor then gives
        /// the copy its own render item.
        /// </summary>
        public GeomTerrain(GeomTerrain clone)
            : base(clone)
        {
            mRenderItem = new BrainRenderGeometryItem(false);
        }
        public override Geom Clone()
        {
            return new GeomTerrain (this);
        }

        /// <summary>
        /// Measures from the world matrix translation to the camera position, which is the
        /// translation of the inverse view matrix; a terrain at (0,0,0) seen from (3,4,0) gives 5.
        /// </summary>
        public override float GetDistanceFromCamera()
        {
            return Vector3.Distance(this.m_WorldMatrix.Translation, GraphicDevice.ViewInverse.Translation);
        }

        public override GeomType GeomType
        {
            get { return GeomType.Terrain; }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void AssignFrameShader()
        {
            this.m_FrameShader = GraphicDevice.ShaderManager.GetShader(this);

        }

        public override void Update(BrainTime time)
        {
            base.Update(time);
        }

        /// <summary>
        /// Reads string tokens until the terrain end token; only the geometry-begin token is acted
        /// on, so base.Read must consume its whole block or the next ReadString lands mid-data.
        /// </summary>
        public override void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            string token = null;

            do
            {
                token = reader.ReadString();

                if (token == "TOKEN_GEOM_BEGIN")
                {
                    base.Read(reader);
                }

            } while (token != "TOKEN_GEOMTERRAIN_END");
        }

        /// <summary>
        /// Copies only what a shadow pass uses; highlight, hue, blending and lighting-material
        /// values are left out.
        /// </summary>
        internal override void FillShadowBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            c.WorldMatrix = this.m_WorldMatrix;
            c.Color = this.m_GeomColor;
            c.DrawCall = this.m_GeomInfo;
            c.VertexBuffer = this.m_VertexBuffer;
            c.IndexBuffer = this.m_IndexBuffer;
            c.ReceiveShadow = this.m_ReceiveShadow;
            c.AABB = this.mAABB;
            c.SkinMatricesUsed = 0;
        }

        internal override void FillRenderBuffer()
        {
            // Fills the geom's own render item at index 0 before the flag is cleared.
            this.FillRenderBuffer(mRenderItem, 0);
            // Terrain does not change, so the item stays filled until something sets the flag.
            this.mRequiresFilling = false;
        }

        /// <summary>
        /// Plain fields are copied first; the lighting material then adds its own values to the
        /// same item.
        /// </summary>
        internal override void FillRenderBuffer(BrainRenderGeometryItem c, int buffer_index)
        {
            c.WorldMatrix = this.m_WorldMatrix;
            c.Color = this.m_GeomColor;
            c.DrawCall = this.m_GeomInfo;
            c.VertexBuffer = this.m_VertexBuffer;
            c.IndexBuffer = this.m_IndexBuffer;
            c.ReceiveShadow = this.m_ReceiveShadow;
            c.HighlightColorAlpha = this.HighlightColorAlpha;
            c.HueColor = this.HueColor;
            c.ImprovedAlphaBlending = this.m_ImprovedAlphaBlending;
            c.AABB = this.mAABB;


            // A geom built by the copy constructor may have no lighting material set, and then
            // this step is skipped.
            if (this.LightingMaterial != null)
            {
                this.LightingMaterial.PopulateRenderlistItem(c);
            }

            // Zero skin matrices marks the item as static, with no skinning data to upload.
            c.SkinMatricesUsed = 0;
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
        /// For each semantic the effect declares, its ID picks the value and its Index picks the
        /// effect parameter; IDs not listed here are left for base.BindParameters, which runs after
        /// the loop.
        /// </summary>
        public override void BindParameters(BrainEffect effect, BrainEffectSemantic[] shader_semantics)
        {

            for (int i = 0; i < shader_semantics.Length; i++)
            {
                switch (shader_semantics[i].ID)
                {
                    case BrainEffectSemanticID.WorldMatrix:
                        effect.Parameters[shader_semantics[i].Index].SetValue(this.WorldMatrix);
                        break;

                    case BrainEffectSemanticID.GeomColor:
                        effect.Parameters[shader_semantics[i].Index].SetValue(this.m_GeomColor);
                        break;


                }
            }

            base.BindParameters(effect, shader_semantics);
        }
    }
}
