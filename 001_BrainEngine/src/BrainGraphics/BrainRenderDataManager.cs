/*
 * Sorts renderable objects into separate data trees by kind and material, and keeps a flat Items
 * list of everything registered. Each Add or Remove updates the matching tree first, then the
 * Items list. The Geom overloads read GeomType and pass the object on to the typed overloads.
 * FillBuffers asks every tree to write its render list into the buffer slot chosen by the buffer
 * manager's UpdatingBufferIndex, then has the interface device fill that same slot.
 * GraphicDevice.ShaderManager must be ready before construction, because each tree is built from a
 * shader set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrainEngine.BrainGraphics.Rendering;

namespace BrainEngine.BrainGraphics
{
    public class BrainRenderDataManager
    {
        /// <summary>
        /// Holds particle emitters only and is built from the particle shader set.
        /// </summary>
        internal BrainParticleDataTree ParticleDataTree;

        /// <summary>
        /// Holds 3D geometry that is neither special nor alpha-material; the alpha and special
        /// trees below take the rest of Geom3D.
        /// </summary>
        internal BrainGeometryDataTree Geometry3DDataTree;
        internal BrainGeometryDataTree Geometry3DAlphaDataTree;
        internal BrainGeometryDataTree Geometry3DSpecialDataTree;

        /// <summary>
        /// Skinned geometry is split only by alpha material; it has no special-object tree.
        /// </summary>
        internal BrainGeometryDataTree GeometrySkinnedDataTree;
        internal BrainGeometryDataTree GeometrySkinnedAlphaDataTree;

        internal BrainGeometryDataTree GeometryBillboardsDataTree;

        /// <summary>
        /// Flat record of registered objects in Add order; Add never checks for duplicates, so the
        /// same object can appear more than once.
        /// </summary>
        internal List<IBrainRenderDataStructure> Items;

        internal BrainRenderDataManager()
        {
            // A capacity of 2000 only pre-sizes the list; it grows past that when needed.
            Items = new List<IBrainRenderDataStructure>(2000);

            BrainEffect[] shaders = GraphicDevice.ShaderManager.GetAllParticleShaders();
            ParticleDataTree = new BrainParticleDataTree(shaders);

            // Each of the three 3D trees gets its own call to GetAll3DShaders, so they are built
            // the same way but separately.
            Geometry3DDataTree = new BrainGeometryDataTree(GraphicDevice.ShaderManager.GetAll3DShaders());
            Geometry3DAlphaDataTree = new BrainGeometryDataTree(GraphicDevice.ShaderManager.GetAll3DShaders());
            Geometry3DSpecialDataTree = new BrainGeometryDataTree(GraphicDevice.ShaderManager.GetAll3DShaders());

            GeometrySkinnedDataTree = new BrainGeometryDataTree(GraphicDevice.ShaderManager.GetAllSkinnedShaders());
            GeometrySkinnedAlphaDataTree = new BrainGeometryDataTree(GraphicDevice.ShaderManager.GetAllSkinnedShaders());

            GeometryBillboardsDataTree = new BrainGeometryDataTree(GraphicDevice.ShaderManager.GetAllBillboardEffectShaders());
        }

        /// <summary>
        /// Linear search over Items, so it only sees objects added through this class and not yet
        /// removed or cleared.
        /// </summary>
        public bool Exists(IBrainRenderDataStructure d)
        {
            return Items.Contains(d);
        }

        /// <summary>
        /// Empties Items only; the data trees keep their entries, so FillBuffers still sends them
        /// to the render lists.
        /// </summary>
        public void Clear()
        {
            Items.Clear();
        }

        /// <summary>
        /// A GeomType that does not match the runtime class throws InvalidCastException, and an
        /// unlisted GeomType throws.
        /// </summary>
        public void Add(Geom geom)
        {
            switch (geom.GeomType)
            {
                case GeomType.Billboard:
                    Add((GeomBillboard)geom);
                    break;
                case GeomType.Particle:
                    Add((BrainParticleEmitterBase)geom);
                    break;
                case GeomType.Skinned:
                    Add((Geom3DSkinned)geom);
                    break;
                case GeomType.Standard:
                    Add((Geom3D)geom);
                    break;
                default:
                    throw new Exception("failed to add generic geom");
            }
        }

        public void Remove(Geom geom)
        {
            // Mirrors Add: the same GeomType tag picks the typed overload, so the tag must not
            // change between Add and Remove.
            switch (geom.GeomType)
            {
                case GeomType.Billboard:
                    Remove((GeomBillboard)geom);
                    break;
                case GeomType.Particle:
                    Remove((BrainParticleEmitterBase)geom);
                    break;
                case GeomType.Skinned:
                    Remove((Geom3DSkinned)geom);
                    break;
                case GeomType.Standard:
                    Remove((Geom3D)geom);
                    break;
                default:
                    throw new Exception("failed to add generic geom");
            }
        }

        public void Add(BrainParticleEmitterBase emitter)
        {
            ParticleDataTree.Add(emitter);
            Items.Add(emitter);
        }

        public void Remove(BrainParticleEmitterBase emitter)
        {
            ParticleDataTree.Remove(emitter);
            // List.Remove drops only the first matching entry, so an emitter added twice stays in
            // Items once.
            Items.Remove(emitter);
        }

        public void Add(Geom3DSkinned geom)
        {
            // A null material counts as opaque; either AlphaBlending or AlphaTest sends the geom
            // to the alpha tree.
            bool alphaMaterial = false;
            if (geom.BrainMaterial != null)
                if (geom.BrainMaterial.AlphaBlending == true
                    || geom.BrainMaterial.AlphaTest == true)
                    alphaMaterial = true;

            if (alphaMaterial == true)
            {
                GeometrySkinnedAlphaDataTree.Add(geom);
            }
            else
            {
                GeometrySkinnedDataTree.Add(geom);
            }

            Items.Add(geom); 
        }

        public void Remove(Geom3DSkinned geom)
        {
            // The tree is chosen again from the current material, so AlphaBlending and AlphaTest
            // must read as they did at Add, or the removal targets the other tree.
            bool alphaMaterial = false;
            if (geom.BrainMaterial != null)
                if (geom.BrainMaterial.AlphaBlending == true
                    || geom.BrainMaterial.AlphaTest == true)
                    alphaMaterial = true;

            if (alphaMaterial == true)
            {
                GeometrySkinnedAlphaDataTree.Remove(geom);
            }
            else
            {
                GeometrySkinnedDataTree.Remove(geom);
            }

            Items.Remove(geom);
        }

        public void Add(Geom3D geom)
        {
            // SpecialObject is tested before the material, so a special geom goes to the special
            // tree even with an alpha material; SpecialObject true plus AlphaBlending true lands
            // in Geometry3DSpecialDataTree.
            if (geom.SpecialObject == true)
            {
                Geometry3DSpecialDataTree.Add(geom);
            }
            else
            {
                bool alphaMaterial = false;
                if (geom.BrainMaterial != null)
                    if (geom.BrainMaterial.AlphaBlending == true
                        || geom.BrainMaterial.AlphaTest == true)
                        alphaMaterial = true;

                if (alphaMaterial == true)
                {
                    Geometry3DAlphaDataTree.Add(geom);
                }
                else
                {
                    Geometry3DDataTree.Add(geom);
                }
            }

            Items.Add(geom); 
        }

        public void Remove(Geom3D geom)
        {
            // Routes the same way as Add, so SpecialObject and the material flags must be
            // unchanged since the geom was added.
            if (geom.SpecialObject == true)
            {
                Geometry3DSpecialDataTree.Remove(geom);
            }
            else
            {
                bool alphaMaterial = false;
                if (geom.BrainMaterial != null)
                    if (geom.BrainMaterial.AlphaBlending == true
                        || geom.BrainMaterial.AlphaTest == true)
                        alphaMaterial = true;

                if (alphaMaterial == true)
                {
                    Geometry3DAlphaDataTree.Remove(geom);
                }
                else
                {
                    Geometry3DDataTree.Remove(geom);
                }
                
            }

            Items.Remove(geom);
        }

        public void Add(GeomBillboard geom)
        {
            GeometryBillboardsDataTree.Add(geom);

            Items.Add(geom);
        }

        public void Remove(GeomBillboard geom)
        {
            GeometryBillboardsDataTree.Remove(geom);

            Items.Remove(geom);
        }

        /// <summary>
        /// Fill the buffers that are being updated with Lists of renderable objects
        /// </summary>
        internal void FillBuffers(BrainRenderBufferManager buffers)
        {
            // Each tree writes into the UpdatingBufferIndex slot of its own buffer array, so all
            // seven trees fill the same slot in one pass.
            ParticleDataTree.FillRenderList(buffers.Particle[buffers.UpdatingBufferIndex]);
            Geometry3DDataTree.FillRenderList(buffers.Geometry3D[buffers.UpdatingBufferIndex]);
            Geometry3DAlphaDataTree.FillRenderList(buffers.Geometry3DAlpha[buffers.UpdatingBufferIndex]);
            Geometry3DSpecialDataTree.FillRenderList(buffers.Geometry3DSpecial[buffers.UpdatingBufferIndex]);
            GeometrySkinnedDataTree.FillRenderList(buffers.GeometrySkinned[buffers.UpdatingBufferIndex]);
            GeometrySkinnedAlphaDataTree.FillRenderList(buffers.GeometrySkinnedAlpha[buffers.UpdatingBufferIndex]);
            GeometryBillboardsDataTree.FillRenderList(buffers.GeometryBillboards[buffers.UpdatingBufferIndex]);

            // Runs after the trees and uses the same index, so interface rendering goes into the
            // slot the trees just filled.
            BrainEngine.Interface.InterfaceDevice.FillRenderBuffer(buffers.UpdatingBufferIndex);
        }
    }
}
