/*
 * Groups a list of particle emitters and an optional point light into one scene object placed by a
 * world matrix. Emitters come from an XML file or from a token stream in a content reader, and
 * WriteToXmlEdFile saves them back to XML. Play, Stop, culling, visibility and renderer
 * registration are passed on to every emitter. Update ticks every emitter and the light, and it
 * sets CanBeDisposed once all emitters report Completed; Recycle clears the flag. Culling tests a
 * fixed 4-unit cube centred on the world matrix's translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.BrainParticleSpace;
using BrainEngine.BrainEngine2;
using BrainEngine.BrainGraphics;
using BrainEngine.Graphics;

namespace BrainEngine
{
    public class BrainSceneObjectParticleEffect : BrainSceneObject
    {
        /// <summary>
        /// Set by Update once every emitter has completed, and cleared by Recycle.
        /// </summary>
        bool m_CanBeDisposed = false;

        List<BrainParticleEmitter> m_Emitters;
        /// <summary>
        /// A light effect of the particle system
        /// </summary>
        BrainSceneObjectPointLight m_Light;

        Matrix m_WorldMatrix = Matrix.Identity;

        public bool CanBeDisposed { get { return m_CanBeDisposed; } }
        public Matrix WorldMatrix { get { return m_WorldMatrix; } set { m_WorldMatrix = value; } }
        public List<BrainParticleEmitter> Emitters { get { return m_Emitters; } }
        public BrainSceneObjectPointLight Light { get { return m_Light; } set { m_Light = value; } }

        #region Constructors
        public BrainSceneObjectParticleEffect()
            : base(BrainSceneObjectType.ParticleEffect)
        {
            m_Emitters = new List<BrainParticleEmitter>();
            m_DynamicObject = true;
        }

        public BrainSceneObjectParticleEffect(BrainSceneObjectParticleEffect clone)
            : base(clone)
        {
            m_Emitters = new List<BrainParticleEmitter>();

            for (int index = 0; index < clone.Emitters.Count; index++)
            {
                // Each copied emitter is built from the source's emitter with this effect as its
                // owner.
                m_Emitters.Add(new BrainParticleEmitter(clone.m_Emitters[index], this));
            }

            // The light is copied only if the source has one.
            if (clone.Light != null)
            {
                m_Light = new BrainSceneObjectPointLight(clone.m_Light);
            }

            m_DynamicObject = true;
        }
        #endregion

        #region Methods
        public override void Recycle()
        {
            base.Recycle();

            m_CanBeDisposed = false;
        }

        public void ReadFromXmlEdFile(string path)
        {
            BrainXmlReader reader = null;
            // When the content pipeline holds effect content, the XML comes from its GetData;
            // otherwise the reader receives the path itself.
            if (GraphicDevice.ContentPipeline != null && GraphicDevice.ContentPipeline.Effects != null)
            {
                reader = new BrainXmlReader(GraphicDevice.ContentPipeline.Effects.Content.GetData(path));
            }
            else
            {
                reader = new BrainXmlReader(path);
            }

            // Only the Name attribute is used; the Emitters count that WriteToXmlEdFile stores is
            // ignored, because every child node becomes an emitter.
            for (int index = 0; index < reader.RootElement.Attributes.Count; index++)
            {
                if (reader.RootElement.Attributes[index].Name == "Name")
                {
                    Name = reader.RootElement.Attributes[index].Value;
                }
            }

            for (int index = 0; index < reader.RootElement.ChildNodes.Count; index++)
            {
                BrainParticleEmitter emitter = new BrainParticleEmitter(this);
                // Every child of the root must be an element, or the cast throws
                // InvalidCastException. New emitters are appended, so reading a second file adds
                // to the ones already loaded.
                emitter.ReadFromXmlEdFile(reader, (System.Xml.XmlElement)reader.RootElement.ChildNodes[index]);
                m_Emitters.Add(emitter);
            }
        }

        public void WriteToXmlEdFile(string path)
        {
            BrainXmlWriter writer = new BrainXmlWriter();
            writer.StartNode("ParticleEffect");

            writer.WriteAttribute("Name", Name);
            writer.WriteAttribute("Emitters", m_Emitters.Count.ToString());

            for (int index = 0; index < m_Emitters.Count; index++)
            {
                writer.StartNode("Emitter");
                m_Emitters[index].WriteToXmlEdFile(writer);
                writer.CloseNode();
            }

            writer.CloseNode();
            writer.CloseFile(path);
        }

        public override void Read(Microsoft.Xna.Framework.Content.ContentReader reader)
        {
            string token = null;

            // Tokens are read until the end token. Unrecognised tokens are passed over, and a
            // stream without the end token runs into the end of the reader, which throws.
            do
            {
                token = reader.ReadString();

                if (token == "TOKEN_BRAINSCENEOBJECT_BEGIN")
                {
                    base.Read(reader);
                    continue;
                }

                if (token == "TOKEN_EMITTER_LIST_BEGIN")
                {
                    int count = reader.ReadInt32();
                    // The emitter list is replaced, not appended to. An entry whose token is not
                    // the emitter token has nothing read for it, yet it still uses up one of the
                    // count slots.
                    m_Emitters = new List<BrainParticleEmitter>(count);

                    for (int index = 0; index < count; index++)
                    {
                        token = reader.ReadString();

                        if (token == "TOKEN_BrainParticleEmitter_BEGIN")
                        {
                            BrainParticleEmitter emitter = new BrainParticleEmitter(this);
                            emitter.Read(reader);
                            m_Emitters.Add(emitter);
                            continue;
                        }
                    }
                    continue;
                }

                if (token == "TOKEN_LIGHT_BEGIN")
                {
                    m_Light = new BrainSceneObjectPointLight();
                    m_Light.Read(reader);
                    continue;
                }

            } while (token != "TOKEN_BrainSceneObjectParticleEffect_END");

            // Loaded effects are marked dynamic, as constructed ones are.
            m_DynamicObject = true;
        }

        public static BrainSceneObjectParticleEffect CreateSimple()
        {
            BrainSceneObjectParticleEffect effect = new BrainSceneObjectParticleEffect();

            effect.AddSimpleEmitter("an Emitter");

            effect.Name = "an Effect";

            return effect;
        }

        public static BrainSceneObjectParticleEffect CreateSimple2()
        {
            BrainSceneObjectParticleEffect effect = new BrainSceneObjectParticleEffect();

            BrainParticleEmitter emitter = effect.AddSimpleEmitter("Emitter2");
            // The first emitter blends additively, with full weight variation and no start speed;
            // the second keeps AddSimpleEmitter's defaults.
            emitter.BrainMaterial.EnableAlphaBlending(Blend.One, Blend.One);
            emitter.ParticleProperties.WeightVariation = 1.0f;
            emitter.ParticleProperties.SpeedStart = 0.0f;
            emitter.ParticleProperties.SpeedVariation = 0.0f;

            effect.AddSimpleEmitter("Emitter1");

            effect.Name = "an Effect";

            return effect;
        }

        public BrainParticleEmitter AddSimpleEmitter(string name)
        {
            BrainParticleEmitter emitter = new BrainParticleEmitter(this);

            // Each emitter gets its own material: a point texture, source-alpha blending and no
            // depth writes.
            BrainMaterial material = new BrainMaterial();
            material.EnableDiffuseTexture("Content\\Textures\\effects\\point.png");
            material.EnableAlphaBlending(Blend.SourceAlpha, Blend.InverseSourceAlpha);
            material.NoZWrite = true;

            emitter.BrainMaterial = material;

            m_Emitters.Add(emitter);
            emitter.Name = name;

            return emitter;
        }

        public void RemoveEmitter(BrainParticleEmitter emitter)
        {
            for (int index = 0; index < m_Emitters.Count; index++)
            {
                if (m_Emitters[index] == emitter)
                {
                    // The emitter is taken out of the renderer's data buffers only if it is there,
                    // then removed from the list.
                    if (GraphicDevice.Renderer.DataBuffers.Exists(m_Emitters[index]))
                    {
                        GraphicDevice.Renderer.DataBuffers.Remove(m_Emitters[index]);
                    }
                    m_Emitters.Remove(m_Emitters[index]);
                }
            }
        }

        public void Play()
        {
            for (int index = 0; index < m_Emitters.Count; index++)
            {
                m_Emitters[index].Play();
            }
        }

        public void Stop()
        {
            for (int index = 0; index < m_Emitters.Count; index++)
            {
                m_Emitters[index].Stop();
            }
        }

        public void StopNaturally()
        {
            for (int index = 0; index < m_Emitters.Count; index++)
            {
                m_Emitters[index].StopNaturally();
            }
        }
        #endregion

        public override void Dispose()
        {
            // Leaving the scene first takes the emitters out of the renderer before the base
            // disposal runs.
            OnRemoveFromScene();
            base.Dispose();
        }

        public override void OnDeserialized()
        {
            for (int index = 0; index < m_Emitters.Count; index++)
            {
                // Each emitter is re-linked to this effect after deserialization, before the base
                // handler runs.
                m_Emitters[index].OnDeserialize(this);
            }

            base.OnDeserialized();
        }

        public override void Cull(ref BrainFrustum frustum, CullPass pass)
        {
            // A single test serves both passes, and every emitter takes the effect's result for
            // that pass.
            bool cull_state = CullTest(ref frustum);
            switch (pass)
            {
                case CullPass.Scene:
                    Culled = cull_state;

                    if (m_Emitters != null)
                    {
                        foreach (BrainParticleEmitter emitter in m_Emitters)
                        {
                            emitter.Culled = Culled;
                        }
                    }

                    break;
                case CullPass.Shadow:
                    ShadowCameraCulled = cull_state;

                    if (m_Emitters != null)
                    {
                        foreach (BrainParticleEmitter emitter in m_Emitters)
                        {
                            emitter.ShadowCameraCulled = ShadowCameraCulled;
                        }
                    }

                    break;
            }
        }

        public override bool CullTest(ref BrainFrustum frustum)
        {
            // The cube is a fixed 4 units wide and follows only the translation, so rotation and
            // scale have no effect. At translation (10,0,5) it spans (8,-2,3) to (12,2,7).
            BoundingBox aabb = new BoundingBox(new Vector3(-2, -2, -2), new Vector3(2, 2, 2));

            aabb.Min = aabb.Min + WorldMatrix.Translation;
            aabb.Max = aabb.Max + WorldMatrix.Translation;

            ContainmentType res = frustum.Contains(aabb);
            // Only Disjoint culls; a cube inside or crossing the frustum stays visible.
            switch (res)
            {
                case ContainmentType.Contains:
                    break;

                case ContainmentType.Disjoint:
                    return true;

                case ContainmentType.Intersects:
                    break;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// The same cube grown by the bias on every side.
        /// </summary>
        public override bool CullTest(ref BrainFrustum frustum, float bias)
        {
            // A bias of 1 widens the cube to run from -3 to 3 around the translation.
            BoundingBox aabb = new BoundingBox(new Vector3(-2 - bias), new Vector3(2 + bias));
            aabb.Min = aabb.Min + WorldMatrix.Translation;
            aabb.Max = aabb.Max + WorldMatrix.Translation;
            return frustum.Contains(aabb) == ContainmentType.Disjoint;
        }

        public override void Update(BrainTime time)
        {
            int arrived = 0;
            for (int count = 0; count < m_Emitters.Count; count++)
            {
                // Emitters take the effect's cull state before they update.
                m_Emitters[count].Culled = Culled;
                m_Emitters[count].Update(time);

                if (m_Emitters[count].State == BrainEmitterState.Completed)
                    arrived++;
            }

            if (m_Light != null)
            {
                // The light follows the effect, one unit above its origin.
                m_Light.Position = m_WorldMatrix.Translation + new Vector3(0, 1, 0);
                m_Light.Update(time);
            }

            // With no emitters, both counts are 0, so an empty effect becomes disposable on its
            // first update.
            if (arrived == m_Emitters.Count)
                m_CanBeDisposed = true;
        }

        public override void SetWorldMatrix(Matrix matrix)
        {
            m_WorldMatrix = matrix;

            if (m_Light != null)
            {
                // The light moves at once, not only at the next Update.
                m_Light.Position = m_WorldMatrix.Translation + new Vector3(0, 1, 0);
            }

            base.SetWorldMatrix(matrix);
        }

        public override void OnInsertToScene()
        {
            base.OnInsertToScene();

            if (!m_IsOnRenderer)
            {
                foreach (BrainParticleEmitter emitter in m_Emitters)
                {
                    // Each emitter gets its frame shader before it joins the renderer's buffers.
                    emitter.AssignFrameShader();
                    GraphicDevice.Renderer.DataBuffers.Add(emitter);
                }
            }

            m_IsOnRenderer = true;
        }

        public override void OnRemoveFromScene()
        {
            base.OnRemoveFromScene();

            if (m_IsOnRenderer)
            {
                foreach (BrainParticleEmitter emitter in m_Emitters)
                {
                    GraphicDevice.Renderer.DataBuffers.Remove(emitter);
                }
            }

            m_IsOnRenderer = false;
        }

        public override void Show()
        {
            base.Show();

            // Showing and hiding also switch every emitter's Enabled flag, so the emitters follow
            // the effect.
            foreach (BrainParticleEmitter emitter in m_Emitters)
            {
                emitter.Enabled = true;
            }
        }

        public override void Hide()
        {
            base.Hide();

            foreach (BrainParticleEmitter emitter in m_Emitters)
            {
                emitter.Enabled = false;
            }
        }
    }
}
