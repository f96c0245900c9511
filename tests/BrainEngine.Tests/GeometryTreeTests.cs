/*
 * Checks the engine's spatial trees on scenes built in code. Hills lays out a sloped triangle
 * ground whose bounds and triangle order are predictable, so the octree and triangle quadtree
 * tests can name exact corners and triangles, and the two Leaves helpers walk each tree kind.
 * Models and CullFrame build six boxes that QuadTree and GridCellTree are both expected to flag
 * alike for a camera and a shadow light.
 */
using System.Collections.Generic;
using BrainEngine.BrainGeometry;
using BrainEngine.Physics;
using Microsoft.Xna.Framework;
using Xunit;

namespace BrainEngine.Tests
{
    public class GeometryTreeTests
    {
        // A hilly ground of 2 x 2 cells, two triangles each, from the origin toward +X and -Z.
        static Ground Hills(int cells_x, int cells_z)
        {
            Ground ground = new Ground();
            for (int x = 0; x < cells_x; x++)
                for (int z = 0; z < cells_z; z++)
                {
                    // Cell (x, z) spans x 2x..2x+2 and z -2z..-2z-2 and rises 1 in y per cell
                    // along x; e.g. cell (5, 2) has a = (10, 5, -4) and d = (12, 6, -6).
                    Vector3 a = new Vector3(x * 2, x, -z * 2), b = a + new Vector3(2, 1, 0), c = a + new Vector3(0, 0, -2), d = b + new Vector3(0, 0, -2);
                    // Two triangles per cell, added in x-major order, so cell (x, z) starts at
                    // index (x * cells_z + z) * 2.
                    ground.Triangles.Add(new Triangle(a, b, c));
                    ground.Triangles.Add(new Triangle(b, d, c));
                }
            ground.UpdateBoudingVolume();
            return ground;
        }

        /// <summary>
        /// Gathers triangles from every node that holds any, not only leaves, so the octree test
        /// proves that none is lost but not that each appears once.
        /// </summary>
        static void Leaves(TriangleOctTree tree, List<Triangle> found)
        {
            if (tree == null)
                return;
            if (tree.Triangles != null)
                found.AddRange(tree.Triangles);
            if (tree.OctTrees != null)
                foreach (TriangleOctTree child in tree.OctTrees)
                    Leaves(child, found);
        }

        /// <summary>
        /// Counts only childless nodes; the total equals the ground's count when each triangle sits
        /// in one leaf, and a copy in two leaves would raise it.
        /// </summary>
        static int Leaves(TriangleQuadTree tree)
        {
            if (tree == null)
                return 0;
            if (tree.QuadTrees == null)
                return tree.Triangles.Length;
            int count = 0;
            foreach (TriangleQuadTree child in tree.QuadTrees)
                count += Leaves(child);
            return count;
        }

        [Fact]
        public void GroundOctreeKeepsEveryTriangleInItsLeaves()
        {
            Ground ground = Hills(8, 8);
            List<Triangle> found = new List<Triangle>();

            ground.CreateOctree();
            Leaves(ground.Octree, found);

            // From the vertices of 8 by 8 cells: x reaches 2 * 7 + 2 = 16, y reaches 7 + 1 = 8, z
            // falls to -2 * 7 - 2 = -16.
            Assert.Equal(new Vector3(0, 0, -16), ground.MinimumPoint);
            Assert.Equal(new Vector3(16, 8, 0), ground.MaximumPoint);
            foreach (Triangle triangle in ground.Triangles)
                Assert.Contains(triangle, found);
        }

        [Theory]
        [InlineData(8)]
        [InlineData(4)]
        public void GroundQuadTreePlacesEachTriangleOnceAndFindsAPointsLeaf(int cells_z)
        {
            Ground ground = Hills(8, cells_z);
            TriangleQuadTree tree = new TriangleQuadTree(ground.Triangles.ToArray(), ground.MaximumPoint, ground.MinimumPoint);

            // (11, 2, -5) is in the footprint of cell (5, 2), x 10..12 and z -4..-6; with cells_z
            // 4 the ground is 16 by 8, not square.
            TriangleQuadTree leaf = tree.FindQuadTreeContainsPoint(new Vector3(11, 2, -5));

            Assert.Equal(ground.Triangles.Count, Leaves(tree));
            Assert.Null(leaf.QuadTrees);
            // That cell's first triangle: index 84 for cells_z 8, 44 for cells_z 4.
            Assert.Contains(ground.Triangles[5 * cells_z * 2 + 2 * 2], leaf.Triangles);
            foreach (Triangle triangle in leaf.Triangles)
                Assert.True(leaf.AABB.ContainsTriangle(triangle));
            Assert.Null(tree.FindQuadTreeContainsPoint(new Vector3(20, 2, -5)));
        }

        static BrainSceneObjectModel[] Models(params float[] xs)
        {
            BrainSceneObjectModel[] models = new BrainSceneObjectModel[xs.Length];
            for (int i = 0; i < xs.Length; i++)
            {
                models[i] = new BrainSceneObjectModel();
                // A box with corners (x + 2, 2, 2) and (x, 0, 0); inputs 0, 4, 8 span x 0..10 and
                // 60, 64, 68 span x 60..70.
                models[i].GeometryBody = new BrainGeometryInfo(null, new Vector3(xs[i] + 2, 2, 2), new Vector3(xs[i], 0, 0));
            }
            return models;
        }

        // Each frame the models reset their flags, then the scene culls against the camera and the
        // shadow light; the left group (x 0..10) is in view, the right group (x 60..70) in the light.
        static void CullFrame(BrainSceneObjectModel[] models, System.Action<BrainFrustum, CullPass> cull)
        {
            foreach (BrainSceneObjectModel model in models)
                model.Update(new BrainTime());
            BrainGraphics.Camera camera = new BrainGraphics.Camera();
            camera.Position = new Vector3(5, 3, 20);
            camera.TargetPoint = new Vector3(5, 1, 0);
            camera.AspectRatio = 4f / 3f;
            camera.BuildCamera();
            cull(camera.Frustum, CullPass.Scene);
            // Looking straight down, the light uses Forward as its up vector, since Up would be
            // parallel to the view. The 20 by 20 box spans x 54..74 and z -9..11, and y 49 down to
            // -50, so it holds only the right group.
            cull(new BrainFrustum(Matrix.CreateLookAt(new Vector3(64, 50, 1), new Vector3(64, 0, 1), Vector3.Forward) * Matrix.CreateOrthographic(20, 20, 1, 100)), CullPass.Shadow);

            for (int i = 0; i < models.Length; i++)
            {
                Assert.Equal(i >= 3, models[i].Culled);
                Assert.Equal(i < 3, models[i].ShadowCameraCulled);
            }

            // Seen whole from afar, every model is tested and shown.
            camera.Position = new Vector3(35, 30, 100);
            // The target is about 104 units away (29 down, 100 back), well within the 300 far
            // plane.
            camera.TargetPoint = new Vector3(35, 1, 0);
            camera.FarClipPlane = 300;
            camera.BuildCamera();
            foreach (BrainSceneObjectModel model in models)
                model.Update(new BrainTime());
            cull(camera.Frustum, CullPass.Scene);
            foreach (BrainSceneObjectModel model in models)
                Assert.False(model.Culled);
        }

        /// <summary>
        /// Encloses all six boxes with a 1-unit margin: x -1..71 around 0..70, and y and z -1..3
        /// around 0..2.
        /// </summary>
        static readonly AxisAlignedBoundingBox SceneBox = new AxisAlignedBoundingBox(new Vector3(71, 3, 3), new Vector3(-1, -1, -1));

        [Fact]
        public void SceneQuadTreeCullsForTheCameraAndTheShadowLight()
        {
            BrainSceneObjectModel[] models = Models(0, 4, 8, 60, 64, 68);
            QuadTree tree = new QuadTree(null, models, SceneBox);

            CullFrame(models, delegate(BrainFrustum frustum, CullPass pass)
            {
                tree.CullPass1(ref frustum, pass);
                tree.CullPass2(ref frustum, pass);
            });
        }

        [Fact]
        public void GridCellTreeCullsForTheCameraAndTheShadowLight()
        {
            BrainSceneObjectModel[] models = Models(0, 4, 8, 60, 64, 68);
            GridCellTree tree = new GridCellTree(null, models, SceneBox);

            CullFrame(models, delegate(BrainFrustum frustum, CullPass pass) { tree.Cull(ref frustum, pass); });
        }
    }
}
