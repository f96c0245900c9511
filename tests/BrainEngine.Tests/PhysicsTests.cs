/*
 * Checks the physics geometry: boxes, spheres, cylinders, circles and triangles built from bounds,
 * bodies placed by a world matrix, geometry read from model content, rays made from two points or
 * a mouse pixel, and the static Intersections helpers. Shapes use round numbers so each expected
 * result can be worked by hand, and vectors are compared within 1e-3 wherever rounding can creep
 * in. The Ray alias keeps the engine's ray apart from XNA's.
 */
using System;
using System.IO;
using BrainEngine.Physics;
using BrainEngine.Physics.Curves;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using PhysicsRay = BrainEngine.Physics.Ray;

namespace BrainEngine.Tests
{
    public class PhysicsTests
    {
        /// <summary>
        /// CreateFrom is an instance call on a fresh ray, so this folds construction and setup into
        /// one expression.
        /// </summary>
        static PhysicsRay RayFrom(Vector3 origin, Vector3 end)
        {
            PhysicsRay ray = new PhysicsRay();
            ray.CreateFrom(origin, end);
            return ray;
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // A distance under 1e-3 absorbs float rounding from normalising and unprojecting; the
            // message shows both vectors on failure.
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void BoxesListTheirCornersFromMinimumFaceToMaximumFace()
        {
            Vector3 max = new Vector3(4, 2, 6);
            // The box constructors take the maximum first, then the minimum.
            AxisAlignedBoundingBox aabb = new AxisAlignedBoundingBox(max, Vector3.Zero);
            OrientedBoundingBox obb = new OrientedBoundingBox(max, Vector3.Zero);
            // The four corners of the minimum Y face come first, then the same four on the maximum
            // Y face.
            Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(0, 0, 6), new Vector3(4, 0, 6), new Vector3(4, 0, 0),
                                  new Vector3(0, 2, 0), new Vector3(0, 2, 6), new Vector3(4, 2, 6), new Vector3(4, 2, 0) };

            Assert.Equal(corners, aabb.Corners);
            Assert.Equal(corners, obb.Corners);
            Assert.Equal(new Vector3(2, 1, 3), aabb.Center);
            Assert.Equal(new Vector3(2, 1, 3), obb.Center);
            Assert.Equal(new BoundingBox(Vector3.Zero, max), aabb.XNABB);
            // Even with the arguments given minimum first, Length comes out as the extent max.
            Assert.Equal(max, new AxisAlignedBoundingBox(Vector3.Zero, max).Length);
            // The percentages apply to X and Z with Y at the minimum: 0.25 of 4 is 1, 0.75 of 6 is
            // 4.5.
            Assert.Equal(new Vector3(1, 0, 4.5f), aabb.GetPointAtPercentage(0.25f, 0.75f));
        }

        // X 0..4, Y 0..2, Z 0..6, as the content and the ground give them.
        [Theory]
        [InlineData(2f, 1f, 3f, true)]
        [InlineData(0f, 0f, 0f, true)]
        [InlineData(4f, 2f, 6f, true)]
        [InlineData(-0.000005f, 1f, 3f, true)]
        [InlineData(4.000005f, 1f, 3f, true)]
        [InlineData(2f, -0.000005f, 3f, true)]
        [InlineData(2f, 2.000005f, 3f, true)]
        [InlineData(2f, 1f, -0.000005f, true)]
        [InlineData(2f, 1f, 6.000005f, true)]
        [InlineData(-0.001f, 1f, 3f, false)]
        [InlineData(2f, 2.001f, 3f, false)]
        [InlineData(2f, 1f, -0.001f, false)]
        public void BoxContainsPointsWithinItsTolerance(float x, float y, float z, bool contained)
        {
            // Points 0.000005 outside a face still count as inside while 0.001 outside does not,
            // so the tolerance lies between the two.
            AxisAlignedBoundingBox aabb = new AxisAlignedBoundingBox(new Vector3(4, 2, 6), Vector3.Zero);
            Vector3 point = new Vector3(x, y, z);

            Assert.Equal(contained, aabb.ContainsPoint(point));
            // Two vertices lie far outside, so the result depends only on the tested point.
            Assert.Equal(contained, aabb.ContainsAtLeastOnePointInTriangle(new Triangle(new Vector3(9, 9, 9), new Vector3(-9, 9, 9), point)));
            // The other two vertices lie inside, so the whole triangle is contained exactly when
            // the tested point is.
            Assert.Equal(contained, aabb.ContainsTriangle(new Triangle(point, new Vector3(1, 1, 1), new Vector3(3, 1, 5))));
        }

        [Fact]
        public void SphereAndCylinderEncloseTheBoxAndSpheresTouchingCount()
        {
            // Centre is the box middle (1, 2, 2); radius is half the diagonal, sqrt(4 + 16 + 16) /
            // 2 = 3.
            Sphere sphere = new Sphere(new AxisAlignedBoundingBox(new Vector3(2, 4, 4), Vector3.Zero));
            // This sphere sits at (7, 2, 2), 6 away, equal to the sum of radii, so touching counts
            // as intersecting; the box shifted by 0.01 moves it apart.
            Sphere touching = new Sphere(new AxisAlignedBoundingBox(new Vector3(8, 4, 4), new Vector3(6, 0, 0)));
            Sphere apart = new Sphere(new AxisAlignedBoundingBox(new Vector3(8.01f, 4, 4), new Vector3(6.01f, 0, 0)));
            // The cylinder stands on the box's bottom face: centre (3, 2, 4) at minimum Y, radius
            // half the 6 by 8 base diagonal, sqrt(9 + 16) = 5, height the Y extent 2.
            Cylinder cylinder = new Cylinder(new AxisAlignedBoundingBox(new Vector3(6, 4, 8), new Vector3(0, 2, 0)));

            Assert.Equal(new Vector3(1, 2, 2), sphere.Center);
            Assert.Equal(3f, sphere.Radius, 4);
            Assert.True(sphere.IntersectsWithSphere(touching).Intersects);
            Assert.False(sphere.IntersectsWithSphere(apart).Intersects);
            Assert.Equal(new Vector3(3, 2, 4), cylinder.Center);
            Assert.Equal(5f, cylinder.Radius, 4);
            Assert.Equal(2f, cylinder.Height);
        }

        [Fact]
        public void CircleOutlineStartsOnZAndFollowsTheRadius()
        {
            Circle circle = new Circle(new Vector3(1, 5, 1), 2, 4);

            // The outline lies at Y 0 whatever the centre's Y, starts on +Z and steps a quarter
            // turn each to +X, -Z and -X.
            Near(new Vector3(1, 0, 3), circle.Points[0]);
            Near(new Vector3(3, 0, 1), circle.Points[1]);
            Near(new Vector3(1, 0, -1), circle.Points[2]);
            Near(new Vector3(-1, 0, 1), circle.Points[3]);
            // Containment is measured in XZ: (2, 5, 2) is sqrt 2 from the centre, inside radius 2;
            // (3, 5, 3) is sqrt 8, about 2.83, outside.
            Assert.True(circle.ContainsPoint(new Vector3(2, 5, 2)));
            Assert.False(circle.ContainsPoint(new Vector3(3, 5, 3)));

            // Setting Radius rebuilds the outline and widens containment, so (3, 5, 3) falls
            // inside radius 4.
            circle.Radius = 4;
            Near(new Vector3(5, 0, 1), circle.Points[1]);
            Assert.True(circle.ContainsPoint(new Vector3(3, 5, 3)));
        }

        [Fact]
        public void TriangleFlattensPointByPoint()
        {
            Triangle triangle = new Triangle(new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Vector3(7, 8, 9));

            Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, triangle.ConvertToFloatArray());
        }

        [Fact]
        public void BodyPlacedInTheWorldTestsSpheresAndCylinderInItsOwnSpace()
        {
            // Bounds from (-1, 1, -1) to (1, 5, 1), maximum first; the translation moves the body
            // 10 along X.
            GeometryBody body = new GeometryBody(new BrainGeometryInfo(null, new Vector3(1, 5, 1), new Vector3(-1, 1, -1)));
            body.Matrix = Matrix.CreateTranslation(10, 0, 0);

            // World points go into body space first: (12, 2, 0) becomes (2, 2, 0), one unit from
            // the X face, within radius 1.5; (13, 2, 0) is two units off and misses.
            Assert.True(body.ContainsSphere(new Vector3(12, 2, 0), 1.5f, default(GeometryType)));
            Assert.False(body.ContainsSphere(new Vector3(13, 2, 0), 1.5f, default(GeometryType)));
            // The cylinder has radius sqrt 2, about 1.41, over Y 1 to 5: the translated point is
            // inside, the untranslated one is 10 away, x 1.5 is past the radius, and Y 5.5 and 0.5
            // lie above and below.
            Assert.True(body.CylinderContainsPoint(new Vector3(10.5f, 4.5f, 0.5f)));
            Assert.False(body.CylinderContainsPoint(new Vector3(0.5f, 4.5f, 0.5f)));
            Assert.False(body.CylinderContainsPoint(new Vector3(11.5f, 2, 0)));
            Assert.False(body.CylinderContainsPoint(new Vector3(10, 5.5f, 0)));
            Assert.False(body.CylinderContainsPoint(new Vector3(10, 0.5f, 0)));

            // Combine unites the bounds per axis: minimum (1, -1, -2) drawn from both inputs,
            // maximum (8, 4, 2).
            GeometryBody both = BrainGeometryInfo.Combine(new BrainGeometryInfo[] {
                new BrainGeometryInfo(null, new Vector3(3, 4, 2), new Vector3(1, 0, -2)),
                new BrainGeometryInfo(null, new Vector3(8, 1, 1), new Vector3(5, -1, -1)) });
            Assert.Equal(new Vector3(1, -1, -2), both.GeometryInfo.AABB.Minimum);
            Assert.Equal(new Vector3(8, 4, 2), both.GeometryInfo.AABB.Maximum);
        }

        [Fact]
        public void GeometryInfoIsReadFromAModelsContent()
        {
            // Each run gets its own temporary content folder, removed in finally.
            string root = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // Written in the order the model reader takes: bounds maximum then minimum, one
                // triangle, the geometry end token, the model end token and a matrix.
                using (FileStream file = File.Create(Path.Combine(root, "crate.xnb")))
                    ContentWriter.WriteXnb(file, "BrainEngine.ContentReaders.ModelReader", delegate(ContentWriter w)
                    {
                        w.Write("TOKEN_GEOMETRYINFO_BEGIN");
                        w.Write("TOKEN_AABB_BEGIN");
                        w.Write(new Vector3(2, 3, 4));
                        w.Write(new Vector3(-2, 0, -4));
                        w.Write("TOKEN_TRIANGLE_BEGIN");
                        w.Write(1);
                        w.Write(new Vector3(0, 0, 0)); w.Write(new Vector3(1, 0, 0)); w.Write(new Vector3(0, 1, 0));
                        w.Write("TOKEN_GEOMETRYINFO_END");
                        w.Write("TOKEN_BRAINSCENEOBJECTMODEL_END");
                        w.Write(Matrix.Identity);
                    });
                // A plain ContentManager rooted at the folder loads the xnb through the named
                // reader.
                BrainGeometryInfo info = new Microsoft.Xna.Framework.Content.ContentManager(new GameServiceContainer(), root).Load<BrainSceneObjectModel>("crate").GeometryBody;
                // The copy's bounds, cylinder and triangles are checked below to show it carries
                // every shape over.
                BrainGeometryInfo copy = new BrainGeometryInfo(info);

                Assert.Equal(new Vector3(2, 3, 4), info.AABB.Maximum);
                Assert.Equal(new Vector3(-2, 0, -4), info.AABB.Minimum);
                Assert.Equal(new BoundingBox(new Vector3(-2, 0, -4), new Vector3(2, 3, 4)), copy.AABB.XNABB);
                // The sphere sits at the box middle, Y halfway between 0 and 3, while the
                // cylinder's centre stays at minimum Y.
                Assert.Equal(new Vector3(0, 1.5f, 0), info.Sphere.Center);
                Assert.Equal(new Vector3(0, 0, 0), copy.Cylinder.Center);
                Assert.Equal(new Vector3(0, 1, 0), copy.TriangleMesh.Triangles[0].Points[2]);
                // The matrix moves the box 10 along X: (12, 1, 0) is local (2, 1, 0), on the box's
                // X face, and counts; (2, 1, 0) is local (-8, 1, 0) and does not.
                Assert.True(info.AABBContainsSphere(new Vector3(12, 1, 0), 0.5f, Matrix.CreateTranslation(10, 0, 0)));
                Assert.False(info.AABBContainsSphere(new Vector3(2, 1, 0), 0.5f, Matrix.CreateTranslation(10, 0, 0)));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Theory]
        [InlineData(-5f, 0.5f, 0.5f, 1f, 0f, 0f, true)]    // through the box
        [InlineData(-5f, 0.5f, 0.5f, 0f, 1f, 0f, false)]   // beside it
        [InlineData(-5f, 5f, 0.5f, 1f, 0f, 0f, false)]     // parallel to a face, above it
        [InlineData(-5f, -5f, -5f, 1f, 1f, 1f, true)]      // along the diagonal
        [InlineData(-5f, -5f, 5f, 1f, 1f, 0f, false)]      // misses in Z only
        [InlineData(0.2f, 0.2f, 0.2f, 0f, 0f, -1f, true)]  // starts inside
        [InlineData(5f, 0.5f, 0.5f, 1f, 0f, 0f, false)]    // the box lies behind it
        public void RayFromTwoPointsMeetsBoxes(float x, float y, float z, float dx, float dy, float dz, bool hit)
        {
            Vector3 origin = new Vector3(x, y, z);
            // The end lies three units along the given direction, yet Direction must come out unit
            // length.
            PhysicsRay ray = RayFrom(origin, origin + new Vector3(dx, dy, dz) * 3);
            // A 2-unit cube centred on the origin.
            AxisAlignedBoundingBox box = new AxisAlignedBoundingBox(new Vector3(1, 1, 1), new Vector3(-1, -1, -1));

            Assert.Equal(1f, ray.Direction.Length(), 4);
            Assert.Equal(hit, ray.IntersectsWithAABB(box).Intersects);
        }

        [Fact]
        public void RayMeetsPlanesTrianglesAndTheNearestTriangleOfAMesh()
        {
            // From z 10 towards the origin along -Z at x = y = 0.25.
            PhysicsRay ray = RayFrom(new Vector3(0.25f, 0.25f, 10), new Vector3(0.25f, 0.25f, 0));
            Triangle front = new Triangle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            Triangle back = new Triangle(new Vector3(0, 0, 2), new Vector3(0, 1, 2), new Vector3(1, 0, 2));
            Triangle aside = new Triangle(new Vector3(5, 0, 4), new Vector3(6, 0, 4), new Vector3(5, 1, 4));
            Triangle behind = new Triangle(new Vector3(0, 0, 12), new Vector3(1, 0, 12), new Vector3(0, 1, 12));

            // Plane(0, 0, 1, 3) is z = -3, past the second point, so the ray is not cut off there.
            Near(new Vector3(0.25f, 0.25f, -3), ray.IntersectsWithPlane(new Plane(0, 0, 1, 3)).IntersectionPoint);
            // The plane y = 2 runs parallel to the ray, so there is no hit.
            Assert.False(ray.IntersectsWithPlane(new Plane(0, 1, 0, -2)).Intersects);
            IntersectionInfo hit = ray.IntersectsWithTriangle(front);
            Assert.True(hit.Intersects);
            // Distance is measured from the origin: z 10 to 0.
            Assert.Equal(10f, hit.Distance, 4);
            // The back triangle's winding is reversed, yet it is hit, so this test does not cull.
            Assert.True(ray.IntersectsWithTriangle(back).Intersects);
            Assert.False(ray.IntersectsWithTriangle(aside).Intersects);
            // Aside misses and behind lies behind the origin at z 12, so the nearest hit is back
            // at distance 8, not front at 10.
            Near(new Vector3(0.25f, 0.25f, 2), ray.IntersectsWithTriangleMesh(new TriangleMesh(new[] { aside, behind, front, back })).IntersectionPoint);
            Assert.False(ray.IntersectsWithTriangleMesh(new TriangleMesh(new[] { aside, behind })).Intersects);
        }

        [Fact]
        public void PickRayFromTheMouseHitsWhatIsUnderTheCursor()
        {
            // Camera 10 units up Z, looking at the origin.
            BrainGraphics.Camera camera = new BrainGraphics.Camera();
            camera.Position = new Vector3(0, 0, 10);
            camera.TargetPoint = Vector3.Zero;
            camera.AspectRatio = 4f / 3f;
            camera.BuildCamera();
            Viewport viewport = new Viewport();
            viewport.Width = 800;
            viewport.Height = 600;
            viewport.MaxDepth = 1;
            AxisAlignedBoundingBox box = new AxisAlignedBoundingBox(new Vector3(1, 1, 1), new Vector3(-1, -1, -1));
            TriangleMesh mesh = new TriangleMesh(new[] { new Triangle(new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(0, 1, 0)) });

            PhysicsRay center = new PhysicsRay();
            // The centre pixel of the 800 by 600 viewport.
            center.CreateFrom(400, 300, viewport, camera.ViewMatrix, camera.ProjectionMatrix);
            PhysicsRay corner = new PhysicsRay();
            // The bottom-left pixel.
            corner.CreateFrom(0, 600, viewport, camera.ViewMatrix, camera.ProjectionMatrix);
            PhysicsRay outside = new PhysicsRay();
            outside.CreateFrom(-50, 900, viewport, camera.ViewMatrix, camera.ProjectionMatrix);

            // The origin lands 0.1 in front of the camera along the view direction, -Z.
            Near(new Vector3(0, 0, 9.9f), center.Origin);
            Near(-new Vector3(0, 0, 1), center.Direction);
            Assert.True(center.IntersectsWithAABB(box).Intersects);
            Near(Vector3.Zero, center.IntersectsWithTriangleMesh(mesh).IntersectionPoint);
            // The corner ray passes wide of both the box and the triangle.
            Assert.False(corner.IntersectsWithAABB(box).Intersects);
            Assert.False(corner.IntersectsWithTriangleMesh(mesh).Intersects);
            // A pixel outside the viewport is expected to give the same direction as the corner.
            Near(corner.Direction, outside.Direction);
        }

        [Theory]
        [InlineData(-2f, 1f, 2f, 1f, true, 0.25f)]   // across the side
        [InlineData(0f, -1f, 0f, 1f, true, 0.5f)]    // in through the bottom cap
        [InlineData(-2f, 5f, 2f, 5f, false, 0f)]     // above the top cap
        [InlineData(-2f, 1f, -1.5f, 1f, false, 0f)]  // stops short
        public void SegmentMeetsCylinder(float ax, float ay, float bx, float by, bool hit, float t)
        {
            // Result receives the hit's segment parameter, 0 at the first point and 1 at the
            // second.
            float result = 0;

            // Cylinder from the origin up to (0, 2, 0), radius 1: (-2, 1) to (2, 1) meets the side
            // x = -1 one unit along a four-unit segment, t = 0.25; (0, -1) to (0, 1) meets the cap
            // y = 0 halfway, t = 0.5.
            Assert.Equal(hit, Intersections.IntersectSegmentCylinder(new Vector3(ax, ay, 0), new Vector3(bx, by, 0), Vector3.Zero, new Vector3(0, 2, 0), 1f, ref result));
            // Result is checked only on a hit.
            if (hit)
                Assert.Equal(t, result, 4);
        }

        [Fact]
        public void StaticHelpersTellContainmentOfBoxesAndSpheres()
        {
            // Against the unit box: all points inside gives Contains, some inside Intersects, none
            // Disjoint.
            Vector3[] inside = { new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.2f, 0.2f, 0.2f), new Vector3(0.7f, 0.1f, 0.3f) };
            Vector3[] across = { new Vector3(0.5f, 0.5f, 0.5f), new Vector3(2, 2, 2), new Vector3(3, 0, 0) };
            Vector3[] outside = { new Vector3(2, 2, 2), new Vector3(3, 0, 0), new Vector3(0, 3, 0) };

            Assert.Equal(ContainmentType.Contains, Intersections.BoxIntersectsTriangles(Vector3.Zero, new Vector3(1, 1, 1), inside));
            Assert.Equal(ContainmentType.Intersects, Intersections.BoxIntersectsTriangles(Vector3.Zero, new Vector3(1, 1, 1), across));
            Assert.Equal(ContainmentType.Disjoint, Intersections.BoxIntersectsTriangles(Vector3.Zero, new Vector3(1, 1, 1), outside));
            // A point exactly on the box corner counts as contained.
            Assert.Equal(ContainmentType.Contains, Intersections.BoxIntersectsPoint(Vector3.Zero, new Vector3(1, 1, 1), new Vector3(1, 1, 1)));
            // (1, 1, 0) is sqrt 2 from the centre, outside radius 1.
            Assert.Equal(ContainmentType.Disjoint, Intersections.SphereIntersectsPoint(Vector3.Zero, 1, new Vector3(1, 1, 0)));
            // Centres 1.5 apart with radii 1 and 1 overlap; a radius-1 sphere offset 0.5 inside a
            // radius-2 one lies wholly within, since 0.5 + 1 is at most 2.
            Assert.Equal(ContainmentType.Intersects, Intersections.SphereIntersectsSphere(Vector3.Zero, 1, new Vector3(1.5f, 0, 0), 1));
            Assert.Equal(ContainmentType.Contains, Intersections.SphereIntersectsSphere(Vector3.Zero, 2, new Vector3(0.5f, 0, 0), 1));
            // A sphere ahead at z 5 lies on the +Z ray from the origin; one at z -5 lies behind
            // it.
            Assert.True(Intersections.RayIntersectsSphere(new Vector3(0, 0, 5), 1, Vector3.Zero, new Vector3(0, 0, 1)));
            Assert.False(Intersections.RayIntersectsSphere(new Vector3(0, 0, -5), 1, Vector3.Zero, new Vector3(0, 0, 1)));
            // A box spanning z 4 to 6 across the +Z ray is hit; one at x 2 to 3 is not.
            Assert.True(Intersections.RayIntersectsBox(new Vector3(-1, -1, 4), new Vector3(1, 1, 6), 0, Vector3.Zero, new Vector3(0, 0, 1)));
            Assert.False(Intersections.RayIntersectsBox(new Vector3(2, -1, 4), new Vector3(3, 1, 6), 0, Vector3.Zero, new Vector3(0, 0, 1)));
        }

        [Theory]
        [InlineData(0.25f, 0.25f, true)]
        [InlineData(0.75f, 0.75f, false)]  // past the long edge
        [InlineData(-0.1f, 0.25f, false)]
        public void StaticRayTriangleTestCullsBackFacesOnRequest(float x, float y, bool inside)
        {
            // Triangle in z = 0, wound counterclockwise seen from +Z, so its normal faces +Z.
            Vector3[] triangle = { Vector3.Zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0) };
            Vector3 below = new Vector3(x, y, -4), above = new Vector3(x, y, 4);
            Vector3 uvt;
            float t, u, v;

            // From below going +Z the ray meets the back face and is found without culling; uvt
            // holds the two barycentric weights, here x and y, and the distance 4.
            Assert.Equal(inside, Intersections.RayTriangleIntersect(below, new Vector3(0, 0, 1), triangle, out uvt, false));
            if (inside)
                Assert.Equal(new Vector3(x, y, 4), uvt);
            // With culling on, the same back-face hit is rejected.
            Assert.False(Intersections.RayTriangleIntersect(below, new Vector3(0, 0, 1), triangle, out uvt, true));
            // From above going -Z the ray meets the front face, so culling makes no difference.
            Assert.Equal(inside, Intersections.RayTriangleInterset(above, -new Vector3(0, 0, 1), triangle, out t, out u, out v, true));
            Assert.Equal(inside, Intersections.RayTriangleInterset(above, -new Vector3(0, 0, 1), triangle, out t, out u, out v, false));
        }

        [Fact]
        public void StaticHelpersForLinesAndPolygons()
        {
            // Z starts at 7 to show the line intersection writes only X and Y.
            Vector3 result = new Vector3(0, 0, 7);
            Vector3 a = Vector3.Zero, b = new Vector3(4, 0, 0);
            Vector3 before = new Vector3(-3, 1, 0), beside = new Vector3(1, 2, 0), after = new Vector3(6, -1, 0);
            Vector3 vA = Vector3.Zero, vB = new Vector3(4, 0, 0), vC = new Vector3(0, 0, 4);
            Vector3 inPoly = new Vector3(1, 3, 1), edge = new Vector3(2, 0, 0), outPoly = new Vector3(3, 0, 3);

            // The diagonals of the 2 by 2 square cross at (1, 1).
            Assert.True(Intersections.IntersectionOfTwoLines(Vector3.Zero, new Vector3(2, 2, 0), new Vector3(0, 2, 0), new Vector3(2, 0, 0), ref result));
            Assert.Equal(new Vector3(1, 1, 7), result);
            // These lines would cross at (1.5, 1.5), beyond the first segment's end at (1, 1), so
            // segments rather than infinite lines are tested; the next pair is parallel.
            Assert.False(Intersections.IntersectionOfTwoLines(Vector3.Zero, new Vector3(1, 1, 0), new Vector3(0, 3, 0), new Vector3(3, 0, 0), ref result));
            Assert.False(Intersections.IntersectionOfTwoLines(Vector3.Zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), ref result));
            // Points before or after the segment clamp to its ends; beside (1, 2, 0) projects to
            // (1, 0, 0).
            Assert.Equal(a, Intersections.ClosestPointOnLineSegment(ref a, ref b, ref before));
            Assert.Equal(new Vector3(1, 0, 0), Intersections.ClosestPointOnLineSegment(ref a, ref b, ref beside));
            Assert.Equal(b, Intersections.ClosestPointOnLineSegment(ref a, ref b, ref after));
            // The triangle lies in XZ; (1, 3, 1) is inside once its Y is ignored, a point on an
            // edge counts with the vertices in either order, and (3, 0, 3) lies past the edge x +
            // z = 4.
            Assert.True(Intersections.PointInsidePoly(ref vA, ref vB, ref vC, ref inPoly));
            Assert.True(Intersections.PointInsidePoly(ref vA, ref vC, ref vB, ref edge));
            Assert.False(Intersections.PointInsidePoly(ref vA, ref vB, ref vC, ref outPoly));
        }

        [Fact]
        public void BezierCurveRunsFromStartToEndThroughItsControllers()
        {
            BezierCurve curve = new BezierCurve();
            // Five points at t = 0, 0.25, 0.5, 0.75 and 1.
            curve.Create(Vector3.Zero, new Vector3(4, 0, 0), new Vector3(0, 4, 0), new Vector3(0, 4, 0), 5);

            Assert.Equal(5, curve.Points.Length);
            Near(Vector3.Zero, curve.Points[0]);
            // The values fit a cubic whose inner points are the start plus the first controller,
            // (0, 4, 0), and the end plus the second, (4, 4, 0): at t = 0.5, 0.375·(0, 4) +
            // 0.375·(4, 4) + 0.125·(4, 0) = (2, 3).
            Near(new Vector3(0.625f, 2.25f, 0), curve.Points[1]);
            Near(new Vector3(2, 3, 0), curve.Points[2]);
            Near(new Vector3(3.375f, 2.25f, 0), curve.Points[3]);
            Near(new Vector3(4, 0, 0), curve.Points[4]);
        }
    }
}
