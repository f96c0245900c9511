/*
 * Keeps emitters sorted by shader and turns them into per-frame draw lists. The constructor makes
 * one group per shader, in the array's order. Add files each emitter into the group whose shader
 * equals its FrameShader. FillRenderList then pairs group j with slot j of a render tree. For each
 * emitter that can draw, it takes a pooled data item and lets the emitter write into it. A
 * per-buffer particle count is shared across all emitters. UpdateGeomShader moves an emitter after
 * its shader changes by removing it and adding it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using static BrainEngine.BrainGraphics.VertexFormat;

namespace BrainEngine.BrainGraphics
{
    class BrainParticleDataTree
    {
        /// <summary>
        /// Static, so every tree shares these scratch arrays.
        /// </summary>
        internal static BrainParticleVertex[] TemporaryParticleVertexBuffer0 = new BrainParticleVertex[28000];

        /// <summary>
        /// Running particle count per buffer ID, restarted by FillRenderList; with one slot, only
        /// buffer ID 0 fits.
        /// </summary>
        internal static int[] ParticleCountUsed = new int[1];

        internal static ushort[] TemporaryIndexBuffer0 = new ushort[42000];


        class ShaderGroup
        {
            internal BrainEffect Shader;

            internal List<BrainParticleEmitterBase> Emitters;


            internal ShaderGroup(BrainEffect shader)
            {
                this.Shader = shader;
                // Starts with room for 200 emitters; the list grows past that when needed.
                this.Emitters = new List<BrainParticleEmitterBase>(200);
            }
        }

        /// <summary>
        /// One group per shader, in the constructor's array order; FillRenderList relies on this
        /// index matching the render tree's shader slots.
        /// </summary>
        private ShaderGroup[] m_ShaderList;


        internal BrainParticleDataTree(BrainEffect[] shader_array)
        {
            this.m_ShaderList = new ShaderGroup[shader_array.Length];

            for (int i = 0; i < shader_array.Length; i++)
                this.m_ShaderList[i] = new ShaderGroup(shader_array[i]);
        }


        internal void FillRenderList(BrainParticleRenderTree c)
        {
            // The count restarts at zero on each fill and is passed by reference, so each
            // FillRenderBuffer call sees the total left by the emitters before it.
            BrainParticleDataTree.ParticleCountUsed[c.BufferID] = 0;
            c.HasDrawable = false;

            BrainParticleEmitterBase emitter = null;

            // Slot j of the render tree is paired with group j here, so c.Shaders must not be
            // longer than the shader list.
            for (int j = 0; j < c.Shaders.Length; j++)
            {
                c.Shaders[j].HasDrawable = false;
                c.Shaders[j].DrawItemCount = 0;

                for (int e = 0; e < this.m_ShaderList[j].Emitters.Count; e++)
                {
                    emitter = this.m_ShaderList[j].Emitters[e];

                    // Only emitters that are not culled, not disabled, have live particles and are
                    // not Completed get a draw item; the rest leave the buffer and counts
                    // untouched.
                    if (!emitter.Culled && !emitter.Disabled && emitter.HasAliveParticles && emitter.State != BrainEmitterState.Completed)
                    {
                        // Each drawn emitter takes one item from GetPoolItem for this buffer, and
                        // that item is appended to the slot's Items.
                        BrainParticleRawRenderData data = BrainParticleRawRenderData.GetPoolItem(c.BufferID);

                        emitter.FillRenderBuffer(data, c.BufferID, ref BrainParticleDataTree.ParticleCountUsed[c.BufferID]);

                        c.Shaders[j].DrawItemCount++;
                        c.Shaders[j].Items.Add(data);
                        c.Shaders[j].HasDrawable = true;
                        c.HasDrawable = true;
                    }
                }
            }
        }



        internal void UpdateGeomShader(BrainParticleEmitterBase emitter)
        {
            // Removing first keeps Add's duplicate check from throwing and takes the emitter out
            // of its old shader group.
            this.Remove(emitter);
            this.Add(emitter);
        }

        internal void Add(BrainParticleEmitterBase emitter)
        {
            for (int i = 0; i < this.m_ShaderList.Length; i++)
            {
                // The first group whose shader is == to the emitter's FrameShader receives it.
                if (emitter.FrameShader == this.m_ShaderList[i].Shader)
                {
                    if (this.m_ShaderList[i].Emitters.Contains(emitter))
                        throw new Exception("trying to add emitter to renderer 2 times");

                    this.m_ShaderList[i].Emitters.Add(emitter);
                    return;
                }
            }
            // With no matching group the emitter is not stored; a message is written and no
            // exception is thrown.
            Console.Write("Failed to add geom to tree, either shader list does not process this shader or material has not been included in this shader");
        }

        internal void Add(BrainParticleEmitterBase[] emitter_array)
        {
            for (int i = 0; i < emitter_array.Length; i++)
            {
                this.Add(emitter_array[i]);
            }
        }

        internal int Remove(BrainParticleEmitterBase emitter)
        {
            int num = 0;

            for (int i = 0; i < this.m_ShaderList.Length; i++)
            {
                // Every group is checked, and List.Remove drops one occurrence per group; with
                // Add's duplicate check the result is normally 0 or 1.
                if (this.m_ShaderList[i].Emitters.Remove(emitter))
                    num++;
            }

            return num;
        }

    }
}
