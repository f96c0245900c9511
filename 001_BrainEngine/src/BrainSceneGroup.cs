/*
 * Holds one group of scene objects together with its geometry data, materials and bounding box,
 * built either from arrays or by Read from a content stream. Read takes geometry, materials,
 * objects and special placeholders in stream order, then calls OnAfterRead. OnAfterRead hands each
 * model its geometry buffers and named materials, and turns placeholders into models that it
 * appends to the object list. AddSceneObject, RemoveSceneObject, Show and Hide drive each object's
 * scene insert and remove callbacks. Dispose removes every object, disposes non-dynamic objects
 * and all geometry data, and drops the scene reference.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
namespace BrainEngine
{
    public class BrainSceneGroup : IDisposable
    {
        BrainSceneGroupType mType;
        /// <summary>
        /// Set by the array constructor, or by Read only when the stream's flag says a box follows;
        /// otherwise it keeps its default value.
        /// </summary>
        BrainEngine.Physics.AxisAlignedBoundingBox m_AABB;
        BrainGeometryData[] mGeometryData;
        List<BrainSceneObject> m_SceneObjects;
        /// <summary>
        /// Null after the scene constructor, and after Read when the material count is zero, so
        /// OnAfterRead checks for null before matching names.
        /// </summary>
        List<BrainEngine.Graphics.BrainMaterial> m_SceneMaterials;
        /// <summary>
        /// Null for groups built by the array constructor, so AddSceneObject never inserts objects
        /// into the scene for them.
        /// </summary>
        BrainScene mSceneRef;

        public BrainSceneGroupType Type { get { return mType; } set { mType = value; } }
        public BrainEngine.Physics.AxisAlignedBoundingBox AABB { get { return m_AABB; } }
        public BrainGeometryData[] GeometryData { get { return mGeometryData; } set { mGeometryData = value; } }

        public List<BrainSceneObject> GetAllSceneObjects()
        {
            return m_SceneObjects;
        }
        /// <summary>
        /// Placeholders that OnAfterRead turns into models. From the array constructor they also
        /// stay in m_SceneObjects; from Read they are kept only here.
        /// </summary>
        List<BrainSceneObjectSpecial> m_HelperSpecialObjects = new List<BrainSceneObjectSpecial>(100);
        public BrainSceneGroup(BrainScene scene)
        {
            m_SceneObjects = new List<BrainSceneObject>(3000);
            this.mSceneRef = scene;
        }
        public BrainSceneGroup(BrainEngine.Graphics.BrainMaterial[] materials,
                                                BrainSceneObject[] objects,
                                                BrainEngine.Physics.AxisAlignedBoundingBox aabb)
        {
            m_SceneMaterials = new List<BrainEngine.Graphics.BrainMaterial>();
            if (materials != null)
            {
                m_SceneMaterials.AddRange(materials);
            }
            if (objects != null)
            {
                // Leaves room for 1000 objects added later by OnAfterRead or AddSceneObject before
                // the list grows.
                m_SceneObjects = new List<BrainSceneObject>(objects.Length + 1000);
                m_SceneObjects.AddRange(objects);
            }
            else
            {
                m_SceneObjects = new List<BrainSceneObject>(3000);
            }

            // Picks out the special placeholders so OnAfterRead can expand them the same way as
            // ones from Read.
            for (int i = 0; i < m_SceneObjects.Count; i++)
            {
                BrainSceneObjectSpecial special = m_SceneObjects[i] as BrainSceneObjectSpecial;
                if (special != null)
                {
                    m_HelperSpecialObjects.Add(special);
                }
            }



            m_AABB = aabb;
        }
        public void AddSceneObject(BrainSceneObject scene_object)
        {
            // Contains is a linear scan by equality, so adding the same instance twice throws
            // instead of inserting it twice.
            if (m_SceneObjects.Contains(scene_object))
            {
                throw new Exception("cant add again scene object");
            }
            m_SceneObjects.Add(scene_object);
            // Objects added before the scene reaches the renderer, or to a group of no scene, are
            // inserted later by Show instead.
            if (this.mSceneRef != null && this.mSceneRef.SceneAddedToRenderer)
            {
                scene_object.OnInsertToScene();
            }
        }
        public void RemoveSceneObject(BrainSceneObject scene_object)
        {
            m_SceneObjects.Remove(scene_object);
            // Called even when Remove found nothing, so an object outside this group still gets
            // its remove callback.
            scene_object.OnRemoveFromScene();
        }
        public void OnAfterRead()
        {
            if (mGeometryData != null)
            {
                // Runs before the model loop, so every geometry entry has had its post-read step
                // before its buffers are handed out.
                for (int i = 0; i < mGeometryData.Length; i++)
                {
                    mGeometryData[i].OnAfterRead();
                }
            }

            for (int i = 0; i < m_SceneObjects.Count; i++)
            {
                // Only models take buffers. GeometryDataIndex must index into mGeometryData, which
                // must be non-null whenever a model is present.
                BrainSceneObjectModel bsom = m_SceneObjects[i] as BrainSceneObjectModel;
                if (bsom != null)
                {
                    bsom.VertexBuffer = mGeometryData[bsom.GeometryDataIndex].VertexBuffer;
                    bsom.IndexBuffer = this.mGeometryData[bsom.GeometryDataIndex].IndexBuffer;

                    //set material refs on geoms
                    for (int j = 0; j < bsom.Geoms.Length; j++)
                    {
                        // Each geom shares the vertex and index buffers of its parent model's
                        // geometry entry.
                        bsom.Geoms[j].VertexBuffer = mGeometryData[bsom.GeometryDataIndex].VertexBuffer;
                        bsom.Geoms[j].IndexBuffer = mGeometryData[bsom.GeometryDataIndex].IndexBuffer;

                        if (bsom.Geoms[j].MaterialRefName != null)
                        {
                            if (m_SceneMaterials != null)
                            {
                                // Linear search by name where the first match wins; with no match
                                // the geom's BrainMaterial stays as it was.
                                for (int k = 0; k < m_SceneMaterials.Count; k++)
                                {
                                    if (this.m_SceneMaterials[k].Name == bsom.Geoms[j].MaterialRefName)
                                    {
                                        bsom.Geoms[j].BrainMaterial = this.m_SceneMaterials[k];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }


            }


            // Models made here are appended to the end of m_SceneObjects, while the placeholder
            // list itself stays as it is.
            for (int i = 0; i < this.m_HelperSpecialObjects.Count; i++)
            {
                BrainSceneObjectSpecial special = m_HelperSpecialObjects[i];
                switch (special.SpecialType)
                {
                    case BrainSceneObjectSpecialType.SnowTree1:
                        {
                            BrainSceneObjectModel model = BrainGraphics.GraphicDevice.ContentPipeline.Load<BrainSceneObjectModel>(@"content\models\snowtree1");
                            // The transform is set on a new instance built from the loaded asset,
                            // not on the loaded asset itself.
                            model = new BrainSceneObjectModel(model);
                            // Non-dynamic, so Dispose will dispose this model along with the
                            // group.
                            model.DynamicObject = false;
                            model.CloneTransform(special.Matrix);
                            m_SceneObjects.Add(model);
                        }
                        break;
                    case BrainSceneObjectSpecialType.GenericInstance:
                        // Names that start with losblock or collision, in any letter case, make no
                        // model.
                        if (!special.Name.ToLower().StartsWith("losblock") && !special.Name.ToLower().StartsWith("collision"))
                        {
                            int? firstQuote = null;
                            int? secondQuote = null;
                            // Finds the first two single quotes. For the name inst 'rock01' x,
                            // firstQuote is 5 and secondQuote is 12, so the substring below starts
                            // at 6 with length 6, giving rock01.
                            for (int k = 0; k < special.Name.Length; k++)
                            {
                                if (special.Name[k] == '\'')
                                {
                                    if (firstQuote == null) firstQuote = k;
                                    else if (secondQuote == null)
                                    {
                                        secondQuote = k;
                                        break;
                                    }
                                }
                            }
                            if (firstQuote == null || secondQuote == null)
                            {
                                // With fewer than two quotes no model is named, so none is linked.
                                BrainRoot.Breakpoint();
                                // Leaves the switch only, so the loop goes on with the next
                                // placeholder.
                                break;
                            }
                            string name_to_link = special.Name.Substring(firstQuote.Value + 1, secondQuote.Value - firstQuote.Value - 1);
                            // The quoted text picks the asset under content\models\.
                            BrainSceneObjectModel model = BrainGraphics.GraphicDevice.ContentPipeline.Load<BrainSceneObjectModel>("content\\models\\" + name_to_link);
                            model = new BrainSceneObjectModel(model);
                            model.SetCastShadow(special.CastShadow);
                            model.SetReceiveShadow(special.ReceiveShadow);
                            model.CloneTransform(special.Matrix);
                            m_SceneObjects.Add(model);
                        }
                        break;
                }
            }


        
        }
        public void Read(ContentReader reader)
        {
            // Stream layout: a flag, then when it is set six floats, min x y z before max x y z.
            bool hasAABB = reader.ReadBoolean();
            Vector3 min, max;
            if (hasAABB == true)
            {
                min = Vector3.Zero; max = Vector3.Zero;
                min.X = reader.ReadSingle(); min.Y = reader.ReadSingle(); min.Z = reader.ReadSingle();
                max.X = reader.ReadSingle(); max.Y = reader.ReadSingle(); max.Z = reader.ReadSingle();

                // The box constructor is given max first and min second.
                this.m_AABB = new Physics.AxisAlignedBoundingBox(max, min);
            }

            int geomDataCount = reader.ReadInt32();
            this.mGeometryData = new BrainGeometryData[geomDataCount];
            if (this.mGeometryData != null)
            {
                for (int i = 0; i < this.mGeometryData.Length; i++)
                {
                    this.mGeometryData[i] = new BrainGeometryData();
                    this.mGeometryData[i].Read(reader);
                }
            }
            //read materials
            int materialCount = reader.ReadInt32();
            // A count of zero or less leaves m_SceneMaterials as it was.
            if (materialCount > 0)
            {
                m_SceneMaterials = new List<BrainEngine.Graphics.BrainMaterial>(materialCount);
                for (int i = 0; i < materialCount; i++)
                {
                    BrainEngine.Graphics.BrainMaterial bm = new BrainEngine.Graphics.BrainMaterial();
                    bm.Read(reader);
                    m_SceneMaterials.Add(bm);
                }
            }

            //reader objects
            int sceneObjectsCount = reader.ReadInt32();
            // With zero objects, the list made in the constructor is kept.
            if (sceneObjectsCount > 0)
            {
                m_SceneObjects = new List<BrainSceneObject>(materialCount);
                for (int i = 0; i < sceneObjectsCount; i++)
                {
                    // Each object is preceded by a string token. A token that matches none of the
                    // three strings reads nothing more for that entry.
                    string token = reader.ReadString();
                    if (token == "TOKEN_BRAINSCENEOBJECTMODEL_BEGIN")
                    {
                        BrainSceneObjectModel bsom = new BrainSceneObjectModel();
                        bsom.Read(reader);
                        m_SceneObjects.Add(bsom);
                    }
                    if (token == "TOKEN_BRAINSCENEOBJECT_POINTLIGHT_BEGIN")
                    {
                        BrainEngine.BrainSceneObjectPointLight bsopl = new BrainSceneObjectPointLight();
                        bsopl.Read(reader);
                        m_SceneObjects.Add(bsopl);
                    }
                    if (token == "TOKEN_BRAINSCENEOBJECTSPECIAL_BEGIN")
                    {
                        BrainSceneObjectSpecial special = new BrainSceneObjectSpecial();
                        special.Read(reader);
                        // Placeholders go only to the helper list, not to m_SceneObjects;
                        // OnAfterRead then adds models in their place.
                        m_HelperSpecialObjects.Add(special);
                    }

                }
            }
            // Runs only after geometry, materials and objects are all read, because it cross-links
            // them.
            this.OnAfterRead();
        }
        
        public void Dispose()
        {
            // Every object is removed from the scene first. Dynamic objects are not disposed here.
            foreach (BrainSceneObject bso in this.m_SceneObjects)
            {
                bso.OnRemoveFromScene();
                
                if (bso.DynamicObject == false) bso.Dispose();
               
            }
            // Cleared after the loop, since changing a list inside its foreach throws.
            m_SceneObjects.Clear();
            if (this.mGeometryData != null)
            {
                for (int i = 0; i < this.mGeometryData.Length; i++)
                {
                    this.mGeometryData[i].Dispose();
                    this.mGeometryData[i] = null;
                }
            }
            this.mGeometryData = null;
            this.mSceneRef = null;
        }
        public void Hide()
        {
            // Each object leaves the scene before it is hidden; Show does the reverse order,
            // inserting before showing.
            for (int i = 0; i < this.m_SceneObjects.Count; i++)
            {
                m_SceneObjects[i].OnRemoveFromScene();
                m_SceneObjects[i].Hide();
            }
        }
        public void Show()
        {
            for (int i = 0; i < this.m_SceneObjects.Count; i++)
            {
                m_SceneObjects[i].OnInsertToScene();
                m_SceneObjects[i].Show();
            }
        }
    }
}
