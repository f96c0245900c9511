/*
 * Queues 2D draws for a frame and renders them through one SpriteBatch. Draw records come from a
 * static pool: GetNewPoolItem hands out the next pooled record and grows the pool when it runs
 * out, and EmptyPools rewinds the pool index and clears Items so the same records are reused next
 * frame. Render draws Items in list order in deferred batches, giving each grayscale quad its own
 * immediate batch under the Pixel2DFX shader.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.Interface;

namespace BrainEngine.BrainGraphics
{
    internal class Brain2DRenderTree
    {
        /// <summary>
        /// Static, so shared by every tree; both arrays have one slot, so bufferid must be 0. A
        /// record stays owned by the pool and is handed out again, with its old field values, after
        /// EmptyPools.
        /// </summary>
        internal static List<Brain2DRawRenderData>[] Pool = { new List<Brain2DRawRenderData>(300) };
        internal static int[] PoolIndexer = new int[1];

        public SpriteBatch SpriteBatch;

        internal bool HasDrawable = false;
        internal int BufferID;
        public List<Brain2DRawRenderData> Items = new List<Brain2DRawRenderData>(1000);

        internal Brain2DRenderTree(int bufferid)
        {
            BufferID = bufferid;
            SpriteBatch = new SpriteBatch(GraphicDevice.Direct3DDevice);
        }

        public static Brain2DRawRenderData GetNewPoolItem(int bufferid)
        {
            // With 300 pooled records and index 300, a new record is added (count 301) and
            // returned, leaving the index at 301.
            if (PoolIndexer[bufferid] < Pool[bufferid].Count)
            {
                return Pool[bufferid][PoolIndexer[bufferid]++];
            }
            else
            {
                Pool[bufferid].Add(new Brain2DRawRenderData());
                return Pool[bufferid][PoolIndexer[bufferid]++];
            }
        }

        /// <summary>
        /// The pool never shrinks.
        /// </summary>
        public void EmptyPools()
        {
            PoolIndexer[BufferID] = 0;
            Items.Clear();
        }

        internal void Render()
        {
            Effect fx = GraphicDevice.ShaderManager.GetShader(ShaderList.Pixel2DFX).D3DEffect;

            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, InterfaceDevice.ScaleMatrix);
           
            for (int i = 0; i < Items.Count; i++)
            {
                bool ApplyEffect = false;
                switch (Items[i].Type)
                {
                    case Brain2DType.Quad:
                        // A grayscale quad needs its own batch: the open batch is flushed first,
                        // so earlier items are not drawn with the effect, and the quad's batch is
                        // immediate, so the quad is drawn at once inside the effect pass; after it
                        // a new batch is opened.
                        if (Items[i].FX == Interface.Controls.ControlEffectID.Grayscale)
                        {
                            SpriteBatch.End();
                            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, InterfaceDevice.ScaleMatrix);
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                            ApplyEffect = true;
                        }
                        break;

                }
                Items[i].Render(SpriteBatch);
                if (ApplyEffect)
                {
                    fx.CurrentTechnique.Passes[0].End();
                    fx.End();
                    SpriteBatch.End();
                    SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, InterfaceDevice.ScaleMatrix);
                }
            }
            // Flushes the last open batch; with no items the batch still begins and ends once.
            SpriteBatch.End();
        }
    }
}
