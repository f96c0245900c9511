/*
 * Holds a scene's groups of objects, computes its world bounds and a quad tree for culling, and
 * each frame pushes its settings to the renderer, culls objects and assigns point lights to model
 * geometry. The constructor puts the dynamic objects group at index 0 of m_Groups, and Read
 * appends loaded groups after it. CalculateSceneParams must then run to build the bounding box and
 * quad tree; until it does, Update tests every object one by one. Show gathers all lights into
 * mLights before it computes lighting for each model. Update reuses that list every frame, but
 * only for visible models that survived culling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BrainEngine.BrainGeometry;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainGraphics.Lighting;
using BrainEngine.Physics;

namespace BrainEngine
{
    /// <summary>
    /// Represents a complete game scene containing massive
    /// models and geometries.
    /// </summary>
    public class BrainScene : IDisposable
    {
        #region Private Headers
        bool m_SceneAddedToRenderer; // Are the objects added to scene graph renderer?
        BrainSceneSettings m_Settings; // Scene's settings, which control some render properties.
        /// <summary>
        /// World-space scene bounds set by CalculateBoundingBox. They keep their default value
        /// until that method runs, and Update passes them to the renderer and to the shadow light
        /// frustum.
        /// </summary>
        AxisAlignedBoundingBox m_AABB;
        List<BrainSceneGroup> m_Groups; // Groups
        BrainSceneObjectPointLight m_HeroLight; // The light near the player's hero
        List<BrainSceneObjectPointLight> mLights = new List<BrainSceneObjectPointLight>(40); // All lights
        bool m_Visible = true; // Is the scene visible?
        /// <summary>
        /// Placeholder light that GetAllSceneLights keeps at index 0 of mLights.
        /// UpdateModelLighting starts its search at index 1, so a model is never given this light.
        /// </summary>
        BrainSceneObjectPointLight mDeadLight = new BrainSceneObjectPointLight(new Color(0, 0, 0, 0));
        QuadTree m_QuadTree; // The scene object culling process uses mainly quad trees. This is the quad tree!
        /// <summary>
        /// Bounds handed to the renderer as WorldMin and WorldMax. They come from the first terrain
        /// group's box if there is one, otherwise from the scene box.
        /// </summary>
        Vector3 mTerrainMin;
        Vector3 mTerrainMax;
        /// <summary>
        /// Pairs a candidate light with its attenuation end distance, which is the key
        /// UpdateModelLighting sorts by.
        /// </summary>
        struct LightPairSort
        {
            public BrainSceneObjectPointLight Light;
            public float Range;

            public LightPairSort(BrainSceneObjectPointLight light, float d)
            {
                this.Light = light;
                this.Range = d;
            }
        }
        /// <summary>
        /// Scratch arrays reused for each geom in UpdateModelLighting. Their length of 16 caps how
        /// many overlapping lights are considered per geom.
        /// </summary>
        LightPairSort[] m_SortedLightsHelper = new LightPairSort[16];
        bool[] m_SortedLightsHelperEnabled = new bool[16];
		/// <summary>
		/// The constructor adds this group to m_Groups first, so CullScene reaches it as
		/// m_Groups[0].
		/// </summary>
		private BrainSceneGroup mDynamicObjectsGroup;
        #endregion

        #region Instance Uniform
        public BrainScene()
		{
            m_Settings = new BrainSceneSettings();
            m_Groups = new List<BrainSceneGroup>();
			
			//Initizliae the dynamic objects group
            this.mDynamicObjectsGroup = new BrainSceneGroup(this);
            this.m_Groups.Add(this.mDynamicObjectsGroup);
		}
        #endregion

        #region Brain Instance Functions
        /// <summary>
        /// Builds the scene box from each model's local box, shifted by its world translation only,
        /// so rotation and scale in the world matrix are ignored; other object types do not count.
        /// The result is padded by one unit on each side. Example: a model with local max (2,3,4)
        /// at translation (10,0,0) gives max (12,3,4), and (13,4,5) after padding. With no models,
        /// max stays at float.MinValue and min at float.MaxValue, which leaves an inverted box.
        /// </summary>
        public void CalculateBoundingBox()
        {
            // Calculate AABB...
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            for (int k = 0; k < m_Groups.Count; k++)
            {
                if (m_Groups[k] != null)
                {
                    List<BrainSceneObject> list = m_Groups[k].GetAllSceneObjects();
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].ObjectType == BrainSceneObjectType.Model)
                        {
                            BrainSceneObjectModel model = (BrainSceneObjectModel)list[i];
                            max.X = Math.Max(model.GeometryBody.AABB.Maximum.X + model.WorldMatrix.Translation.X, max.X);
                            max.Y = Math.Max(model.GeometryBody.AABB.Maximum.Y + model.WorldMatrix.Translation.Y, max.Y);
                            max.Z = Math.Max(model.GeometryBody.AABB.Maximum.Z + model.WorldMatrix.Translation.Z, max.Z);
                            min.X = Math.Min(model.GeometryBody.AABB.Minimum.X + model.WorldMatrix.Translation.X, min.X);
                            min.Y = Math.Min(model.GeometryBody.AABB.Minimum.Y + model.WorldMatrix.Translation.Y, min.Y);
                            min.Z = Math.Min(model.GeometryBody.AABB.Minimum.Z + model.WorldMatrix.Translation.Z, min.Z);
                        }
                    }
                }
            }
            m_AABB = new AxisAlignedBoundingBox(max + new Vector3(1f, 1f, 1f), min + new Vector3(-1f, -1f, -1f));
            mTerrainMax = m_AABB.Maximum;
            mTerrainMin = m_AABB.Minimum;
            // The first terrain group, if any, replaces the terrain bounds with its own box; any
            // later terrain groups are ignored.
            for (int i = 0; i < m_Groups.Count; i++)
            {
                if (m_Groups[i] != null && m_Groups[i].Type == BrainSceneGroupType.Terrain)
                {
                    mTerrainMax = m_Groups[i].AABB.Maximum;
                    mTerrainMin = m_Groups[i].AABB.Minimum;
                    break;
                }
            }
        }

        /// <summary>
        /// Gathers the objects of all non-null groups, recomputes the bounds and builds the quad
        /// tree over that box. With no objects, m_QuadTree keeps its previous value, which is null
        /// on a fresh scene, so Update then culls objects individually.
        /// </summary>
        public void CalculateSceneParams()
        {
            List<BrainSceneObject> entities = new List<BrainSceneObject>(600);
            for (int i = 0; i < m_Groups.Count; i++)
            {
                if (m_Groups[i] != null)
                {
                    List<BrainSceneObject> list = m_Groups[i].GetAllSceneObjects();
                    if (list != null && list.Count > 0) entities.AddRange(list.ToArray());
                }
            }

            CalculateBoundingBox();

            // Construct quad tree
            if (entities.Count > 0)
            {
                this.m_QuadTree = new QuadTree(null, entities.ToArray(), m_AABB);
            }
        }
        #endregion

        #region Reading
        /// <summary>
        /// Reads a group count, then that many groups, each appended after the existing ones so the
        /// dynamic objects group stays at index 0. Bounds and the quad tree are not built here;
        /// CalculateSceneParams does that.
        /// </summary>
        public void Read(ContentReader reader)
        {
            // Read number of groups
            int group_count = reader.ReadInt32();

            // Read all groups
            List<BrainSceneObject> entities = new List<BrainSceneObject>(600);
            for (int i = 0; i < group_count; i++)
            {
                BrainSceneGroup group = new BrainSceneGroup(this);
                group.Read(reader);
                entities.AddRange(group.GetAllSceneObjects().ToArray());
                this.m_Groups.Add(group);
            }
        }
        #endregion

        #region Culling
        /// <summary>
        /// Used when no quad tree exists: each object of each non-null group tests itself against
        /// the frustum for the given pass.
        /// </summary>
        private void CullAllOjbectsOnebyOne(BrainFrustum frustum, CullPass cullpass)
        {
            for (int i = 0; i < this.m_Groups.Count; i++)
            {
                if (m_Groups[i] != null)
                {
                    List<BrainSceneObject> objects = this.m_Groups[i].GetAllSceneObjects();
                    for (int s = 0; s < objects.Count; s++)
                    {
                        objects[s].Cull(ref frustum, cullpass);
                    }
                }
            }
        }

        /// <summary>
        /// Runs both quad tree passes for the requested pass, and does nothing when no quad tree
        /// has been built.
        /// </summary>
        private void CullScene(BrainFrustum frustum, CullPass cullpass)
        {
            if (m_QuadTree != null)
            {
                if (cullpass == CullPass.Scene)
                {
                    m_QuadTree.CullPass1(ref frustum, CullPass.Scene);
                    m_QuadTree.CullPass2(ref frustum, CullPass.Scene);

                    // Objects added after CalculateSceneParams are not in the quad tree: each is culled on its own.
                    List<BrainSceneObject> dynamic = this.m_Groups[0].GetAllSceneObjects();
                    for (int i = 0; i < dynamic.Count; i++) if (!dynamic[i].HelperCullTested) dynamic[i].Cull(ref frustum, CullPass.Scene);
                }
                else
                {
                    // Dynamic group objects are not tested against the light frustum. Their
                    // shadow-cull flag copies the result of the camera pass, so the scene pass
                    // must run first, as Update does.
                    m_QuadTree.CullPass1(ref frustum, CullPass.Shadow);
                    m_QuadTree.CullPass2(ref frustum, CullPass.Shadow);

                    List<BrainSceneObject> list = this.m_Groups[0].GetAllSceneObjects();
                    for (int i = 0; i < list.Count; i++) list[i].ShadowCameraCulled = list[i].Culled;
                }
            }
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Disposes each group from index 1 upward, then empties m_Groups.
        /// </summary>
        public void Dispose()
        {
            //Before removing any group, unload them all
            for (int i= 1; i < this.m_Groups.Count; i++)
            {
				this.m_Groups[i].Dispose();
            }

			//Once all groups have been unloaded, remove all the scene groups.
            this.m_Groups.Clear();
        }
        #endregion

        #region Hide / Show
        /// <summary>
        /// Hides every group and clears the added flag, so the next Show runs its full setup again.
        /// While hidden, Update returns at once.
        /// </summary>
        public void Hide()
        {
            foreach (BrainSceneGroup group in this.m_Groups)
            {
                group.Hide();
            }
            this.m_SceneAddedToRenderer = false;
            this.m_Visible = false;
        }

        /// <summary>
        /// Returns at once if the scene is already added, so repeated calls do not rebuild
        /// lighting. Otherwise it shows each group, rebuilds mLights, assigns lights to every model
        /// regardless of culling and marks all model geoms for refilling. GetAllSceneLights must
        /// come before UpdateLighting, because UpdateModelLighting reads mLights.
        /// </summary>
        public void Show()
        {

            if (this.m_SceneAddedToRenderer) return;
            foreach (BrainSceneGroup group in this.m_Groups)
            {
                group.Show();
            }
            this.m_SceneAddedToRenderer = true;
            this.m_Visible = true;
            GetAllSceneLights();
            UpdateLighting(BrainHelper.ZeroGameTime);
            ResetRenderBuffers();
        }

        #endregion

        #region Public Variables
        public bool SceneAddedToRenderer
        {
            get
            {
                return m_SceneAddedToRenderer;
            }
        }

        public BrainSceneSettings Settings
        {
            get
            {
                return m_Settings;
            }
            set
            {
                m_Settings = value;
            }
        }
        public AxisAlignedBoundingBox AABB
        {
            get
            {
                return m_AABB;
            }
        }
        /// <summary>
        /// Exposes the live list, so changes made through it affect culling, lighting and the
        /// m_Groups[0] lookup in CullScene.
        /// </summary>
        public List<BrainSceneGroup> Groups
        {
            get
            {
                return m_Groups;
            }
        }
        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        public BrainSceneObjectPointLight HeroLight
        {
            get
            {
                return m_HeroLight;
            }
            set
            {
                m_HeroLight = value;
            }
        }

        public BrainSceneGroup DynamicObjectsGroup
        {
            get
            {
                return this.mDynamicObjectsGroup;
            }
        }
        #endregion

        #region Updating
        /// <summary>
        /// Does nothing while hidden. Otherwise it pushes the scene settings and bounds to the
        /// renderer and culls against the camera frustum. When a shadow map engine exists and
        /// shadows are on, it also culls against a light frustum built from the camera and the
        /// scene box. It then refreshes lighting for visible, unculled models and updates every
        /// object, including hidden or culled ones.
        /// </summary>
        public void Update(BrainTime time)
        {
            if (!m_Visible) return;

            if (m_Settings != null)
            {
                if (BrainGraphics.GraphicDevice.Renderer.LDRLighting != null)
                    BrainGraphics.GraphicDevice.Renderer.LDRLighting.BloomSettings = this.Settings.BloomSettings;

                //Set the scene variables. Whether dynamic or static objects need to know this.
                BrainGraphics.GraphicDevice.Renderer.WorldMin = mTerrainMin;
                BrainGraphics.GraphicDevice.Renderer.WorldMax = mTerrainMax;
                BrainGraphics.GraphicDevice.Renderer.SceneLights = this.mLights;
                BrainGraphics.GraphicDevice.BackBufferColor = Settings.BackBufferColor;

                //Sets the scene's information regarding height fog
                BrainGraphics.GraphicDevice.Renderer.HeightFog = m_Settings.HeightFog;
                BrainGraphics.GraphicDevice.Renderer.HeightFogColor = m_Settings.HeightFogColor;
                BrainGraphics.GraphicDevice.Renderer.AmbientLighting = m_Settings.AmbientLighting;
                BrainGraphics.GraphicDevice.Renderer.AmbientTexture = m_Settings.AmbientTexture;
                BrainGraphics.GraphicDevice.Renderer.ShadowIntensity = m_Settings.ShadowIntensity;
                BrainGraphics.GraphicDevice.Renderer.ShadowLightPosition = m_Settings.ShadowLightPosition;
                BrainGraphics.GraphicDevice.Renderer.RenderedSceneBoundingBox = new BoundingBox(this.m_AABB.Minimum, this.m_AABB.Maximum);

                // The scene box has eight corners; they are copied into the renderer's array,
                // which GetLightFrustum below reads.
                for (int i = 0; i < 8; i++)
                {
                    BrainGraphics.GraphicDevice.Renderer.SceneAABBCorners[i] = m_AABB.Corners[i];
                }
            }

            // Without a quad tree, for example before CalculateSceneParams runs or on an empty
            // scene, every object is tested on its own.
            if (m_QuadTree != null)
            {
                CullScene(BrainGraphics.GraphicDevice.Renderer.CameraFrustum, CullPass.Scene);

                if (BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine != null && BrainRoot.EngineSettings.Shadows != ShadowQuality.None)
                {
                    CullScene(BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine.GetLightFrustum(
                                            BrainGraphics.GraphicDevice.Renderer.CameraPosition,
                                            BrainGraphics.GraphicDevice.Renderer.CameraTarget,
                                            BrainGraphics.GraphicDevice.Renderer.CameraNearClip,
                                            BrainGraphics.GraphicDevice.Renderer.CameraFarClip,
                                            BrainGraphics.GraphicDevice.Renderer.CameraFov,
                                            BrainGraphics.GraphicDevice.Renderer.ShadowLightPosition,
                                            this.m_AABB.Maximum,
                                            this.m_AABB.Minimum,
                                            BrainGraphics.GraphicDevice.Renderer.SceneAABBCorners),
                                            CullPass.Shadow);
                }
            }
            else
            {
                CullAllOjbectsOnebyOne(BrainGraphics.GraphicDevice.Renderer.CameraFrustum, CullPass.Scene);

                if (BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine != null && BrainRoot.EngineSettings.Shadows != ShadowQuality.None)
                {
                    CullAllOjbectsOnebyOne(BrainGraphics.GraphicDevice.Renderer.ShadowMapEngine.GetLightFrustum(
                                            BrainGraphics.GraphicDevice.Renderer.CameraPosition,
                                            BrainGraphics.GraphicDevice.Renderer.CameraTarget,
                                            BrainGraphics.GraphicDevice.Renderer.CameraNearClip,
                                            BrainGraphics.GraphicDevice.Renderer.CameraFarClip,
                                            BrainGraphics.GraphicDevice.Renderer.CameraFov,
                                            BrainGraphics.GraphicDevice.Renderer.ShadowLightPosition,
                                            this.m_AABB.Maximum,
                                            this.m_AABB.Minimum,
                                            BrainGraphics.GraphicDevice.Renderer.SceneAABBCorners),
                                            CullPass.Shadow);
                }
            }

            bool update_lighting = true;
			
			//If shader quality is set to low, then lighting is disabled.
            if (BrainRoot.EngineSettings.ShaderQuality == ShaderQuality.Low) update_lighting = false;

            // Update lighting and objects...
            int groupCount = m_Groups.Count;
            int d;
            BrainSceneObject o;
            int updated = 0;
            List<BrainSceneObject> content = null;
            for (int i = 0; i < groupCount; i++)
            {
                content = m_Groups[i].GetAllSceneObjects();
                int objectCount = content.Count;

                for (d = 0; d < objectCount; d++)
                {
                    o = content[d];
                    // Lighting is refreshed only for models that are visible and passed the camera
                    // cull, and each model's flag is cleared after its refresh.
                    if (update_lighting && o.Visible && !o.Culled && o.ObjectType == BrainSceneObjectType.Model)
                    {
                        UpdateModelLighting((BrainSceneObjectModel)o);
                        o.RequiresLightingUpdate = false;
                        updated++;
                    }
                    o.Update(time);
                }
            }
        }
        #endregion

        #region Lighting
        /// <summary>
        /// Rebuilds mLights from scratch, putting the zero-intensity black placeholder first. After
        /// it come every point light and every particle effect's attached light across all groups,
        /// in group order. Each light's SceneLightIndex is set to its list position, so real lights
        /// start at 1. The list changes only here, so lights added later are missing until this
        /// runs again.
        /// </summary>
        public void GetAllSceneLights()
        {
            mLights.Clear();
            mDeadLight.Intensity = 0f;
            mDeadLight.Attenuation = new Attenunation(1f, 100f);
            mDeadLight.Color = new Color(0, 0, 0, 0);
            mDeadLight.Position = new Vector3(1f, 23.3f, 123.11f);
            this.mLights.Add(mDeadLight);

            for (int k = 0; k < m_Groups.Count; k++)
            {
                List<BrainSceneObject> list = m_Groups[k].GetAllSceneObjects();
                for (int i = 0, c = list.Count; i < c; i++)
                {
                    if (list[i].ObjectType == BrainSceneObjectType.PointLight) mLights.Add((BrainSceneObjectPointLight)list[i]);
                    if (list[i].ObjectType == BrainSceneObjectType.ParticleEffect && ((BrainSceneObjectParticleEffect)list[i]).Light != null) mLights.Add(((BrainSceneObjectParticleEffect)list[i]).Light);
                }
            }
            for (int i = 0; i < mLights.Count; i++)
            {
                mLights[i].SceneLightIndex = i;
            }
        }

        /// <summary>
        /// For each geom with a lighting material, it clears the light slots and refills them with
        /// lights whose bounding spheres touch the model's world box, largest attenuation end
        /// first. It fills at most as many lights as the material has slots, from at most 16
        /// candidates. The light nearest the box centre is then swapped into slot 0. The material's
        /// lighting cache is rebuilt even when no light was found.
        /// </summary>
        private void UpdateModelLighting(BrainSceneObjectModel model)
        {
            int candidateCount = 0;
            int d = 0;
            Geom[] list = model.Geoms;
            LightingMaterial material;

            for (int h = 0; h < list.Length; h++)
            {
                // The helper array is cleared for each geom, and the enabled flags are set only
                // for the candidates found this time.
                Array.Clear(m_SortedLightsHelper, 0, m_SortedLightsHelper.Length);
                candidateCount = 0;
                if (list[h].LightingMaterial != null)
                {
                    material = list[h].LightingMaterial;
                    BrainSceneObjectPointLight[] gl = material.Lights;
                    // Empty slots stay null, and the nearest-light search below skips them.
                    Array.Clear(gl, 0, gl.Length);
                    
                    d = 0;
                    
                    // Light object based for insideness check
                    BoundingBox bb;
                    
                    // Same translation-only shift as in CalculateBoundingBox.
                    bb = model.GeometryBody.AABB.XNABB;                    
                    bb.Max += model.WorldMatrix.Translation;
                    bb.Min += model.WorldMatrix.Translation;

                    // Add all colliding lights into array.
                    for (int i = 1, c = mLights.Count; i < c; i++)
                    {
                        ContainmentType ct;
                        ct = bb.Contains(mLights[i].BoundingSphere);
                        if (ct != ContainmentType.Disjoint)
                        {
                            m_SortedLightsHelper[candidateCount].Light = mLights[i];
                            m_SortedLightsHelper[candidateCount].Range = mLights[i].Attenuation.End;
                            m_SortedLightsHelperEnabled[candidateCount] = true;
                            candidateCount++;
                            if (candidateCount >= m_SortedLightsHelper.Length) break;
                        }
                    }

                    // Sort array best lights first.
                    int helperLightCount = candidateCount;
                    // Selection sort: each round takes the enabled candidate with the largest
                    // range and disables it. Example: with ranges 5, 20 and 10 and two material
                    // slots, the slots get the 20 and 10 lights, and the 5 light is dropped.
                    while (helperLightCount > 0)
                    {
                        int index = -1;
                        float distance = float.MinValue;
                        for (int s = 0; s < candidateCount; s++)
                        {
                            if (m_SortedLightsHelperEnabled[s])
                            {
                                if (m_SortedLightsHelper[s].Range > distance)
                                {
                                    index = s;
                                    distance = m_SortedLightsHelper[s].Range;
                                }
                            }
                        }
                        if (index != -1)
                        {
                            m_SortedLightsHelperEnabled[index] = false;
                            gl[d++] = m_SortedLightsHelper[index].Light;
                            helperLightCount--;
                            if (d >= gl.Length) break;
                        }
                    }

                    // Continuing the example: if the 10 light is nearer the box centre than the 20
                    // light, the two swap places, which gives slot 0 to the 10 light.
                    if (candidateCount > 0)
                    {
                        int index = -1;
                        float distance = float.MaxValue;
                        // The model's place is the centre of its box: a map's models keep their
                        // world matrix at the origin.
                        Vector3 pos = (bb.Min + bb.Max) * 0.5f;
                        for (int i = 0; i < gl.Length; i++)
                        {
                            if (gl[i] != null)
                            {
                                float d2 = Vector3.Distance(gl[i].Position, pos);
                                if (d2 < distance)
                                {
                                    index = i;
                                    distance = d2;
                                }
                            }
                        }
                        if (index != -1)
                        {
                            BrainSceneObjectPointLight l = gl[0];
                            gl[0] = gl[index];
                            gl[index] = l;
                        }

                        material.Lights = gl;
                    }
                    list[h].LightingMaterial.BuildLightingCache();
                }
            }
        }

        /// <summary>
        /// Flags every geom of every model in all groups so that its render data is refilled. Show
        /// calls this after lights have been reassigned.
        /// </summary>
        private void ResetRenderBuffers()
        {
            for (int k = 0; k < m_Groups.Count; k++)
            {
                List<BrainSceneObject> list = m_Groups[k].GetAllSceneObjects();
                for (int i = 0; i < list.Count; i++)
                {
                    BrainSceneObjectModel m = list[i] as BrainSceneObjectModel;
                    if (m != null)
                    {
                        if (m.Geoms != null)
                        {
                            for (int h = 0; h < m.Geoms.Length; h++)
                            {
                                if (m.Geoms[h] != null)
                                {
                                    m.Geoms[h].RequiresFilling = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns lights to every model in all groups, visible or not; the time argument is not
        /// read.
        /// </summary>
        private void UpdateLighting(BrainTime time)
        {
            for (int k = 0; k < m_Groups.Count; k++)
            {
                List<BrainSceneObject> list = m_Groups[k].GetAllSceneObjects();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].ObjectType == BrainSceneObjectType.Model)
                    {
                        UpdateModelLighting((BrainSceneObjectModel)list[i]);
                    }
                }
            }
        }
        #endregion
    }
}
