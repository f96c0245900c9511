using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrainEngine.BrainGeometry;
using BrainEngine.BrainGraphics;
using BrainEngine.Physics;
using Masters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrainEngine.Tests
{
    public class MapRuleTests
    {
        static BrainSceneObjectModel Box(string name, Vector3 min, Vector3 max)
        {
            BrainSceneObjectModel model = new BrainSceneObjectModel();
            model.Name = name;
            // This constructor takes the maximum before the minimum.
            model.GeometryBody = new BrainGeometryInfo(null, max, min);
            return model;
        }

        [Fact]
        public void ContentIsReadFromThePackItsPathNames()
        {
            using (GameRun run = new GameRun())
            {
                run.Add(@"Content\Models\start", "BrainEngine.ContentReaders.SceneReader", w => { w.Write(1); MapTests.Group(w, false, 0, g => { }); });
                List<object> found = new List<object>();
                run.Play(frame =>
                {
                    // Names match whatever their case.
                    found.Add(GraphicDevice.ContentPipeline.Load<BrainScene>(@"CONTENT\MODELS\START").Groups.Count);
                    // Maps is a separate pack from Models, so the same last name gives another
                    // scene.
                    found.Add(GraphicDevice.ContentPipeline.Load<BrainScene>(@"content\maps\Start").Groups.Count);
                    // A name under none of the packs' folders is a file of its own.
                    found.Add(GraphicDevice.ContentPipeline.Load<Texture2D>(@"interface\button_border").Width);
                    return null;
                });
                Assert.Equal(new object[] { 2, 1, 1 }, found.ToArray());
            }
        }

        [Fact]
        public void MissingAssetGivesNothingAndIsLookedForAgain()
        {
            using (GameRun run = new GameRun())
            {
                List<object> found = new List<object>();
                run.Play(frame =>
                {
                    ContentManager content = GraphicDevice.ContentPipeline;
                    bool exists;
                    // The Fonts pack holds no "start", so this gives null rather than a throw.
                    found.Add(content.Load<BrainScene>(@"Content\Fonts\start"));
                    found.Add(content.Load<Texture2D>("late"));
                    // A miss is not remembered: once the file exists, the same name loads.
                    File.Copy(Path.Combine(run.Root, "interface", "button_border.xnb"), Path.Combine(run.Root, "late.xnb"));
                    found.Add(content.Load<Texture2D>("late") != null);
                    found.Add(content.Load2<BrainScene>(@"Content\Maps\none", out exists));
                    found.Add(exists);
                    // A found scene is the same instance the game already loaded.
                    found.Add(content.Load2<BrainScene>(@"Content\Maps\start", out exists) == MastersApplication.Singleton.Scene);
                    found.Add(exists);
                    return null;
                });
                Assert.Equal(new object[] { null, null, true, null, false, true, true }, found.ToArray());
                Assert.Throws<ArgumentNullException>(() => GraphicDevice.ContentPipeline.Load<BrainScene>(""));
                // Assert.Throws matches Exception exactly, not a subclass.
                Assert.Throws<Exception>(() => GraphicDevice.ContentPipeline.Load<Texture2D>(@"Content\Maps\start"));
            }
        }

        [Fact]
        public void SceneBoxHoldsEveryModelWhereItIsPlaced()
        {
            BrainScene scene = new BrainScene();
            foreach (float x in new float[] { 10, -10 })
            {
                BrainSceneObjectModel model = Box("box", Vector3.Zero, new Vector3(1));
                model.SetWorldMatrix(Matrix.CreateTranslation(x, 0, 0));
                scene.DynamicObjectsGroup.AddSceneObject(model);
            }

            // Each box spans 0..1 and is placed at x = 10 or -10. The scene box adds one unit on
            // every side: -10 - 1 = -11, 11 + 1 = 12, and 0..1 in y and z grows to -1..2.
            scene.CalculateSceneParams();

            Assert.Equal(new Vector3(12, 2, 2), scene.AABB.Maximum);
            Assert.Equal(new Vector3(-11, -1, -1), scene.AABB.Minimum);
        }

        /// <summary>
        /// A group made in code, of no scene, from a copy of a marker linking "rock": the copy keeps the marker's
        /// type and place, and the group takes more objects.
        /// </summary>
        [Fact]
        public void GroupMadeOfACopiedMarkerLinksItsModelAndTakesMore()
        {
            using (GameRun run = new GameRun())
            {
                MapTests.AddModel(run, "rock", new Vector3(0, 0, -1), new Vector3(1, 1, 0));
                List<BrainSceneObject> objects = null;
                run.Play(frame =>
                {
                    BrainSceneObjectSpecial marker = new BrainSceneObjectSpecial();
                    marker.Name = "inst 'rock' 1";
                    marker.SpecialType = BrainSceneObjectSpecialType.GenericInstance;
                    marker.Matrix = Matrix.CreateTranslation(5, 0, 5);
                    // The group is built from a copy of the marker, not the marker itself.
                    BrainSceneGroup group = new BrainSceneGroup(null, new BrainSceneObject[] { new BrainSceneObjectSpecial(marker) }, null);
                    // After this call the linked "rock" follows the marker, ahead of the box added
                    // next.
                    group.OnAfterRead();
                    group.AddSceneObject(Box("box", Vector3.Zero, new Vector3(1)));
                    objects = group.GetAllSceneObjects();
                    return null;
                });
                Assert.Equal(new string[] { "inst 'rock' 1", "rock", "box" }, objects.ConvertAll(o => o.Name).ToArray());
                // The linked model takes the marker's translation.
                Assert.Equal(Matrix.CreateTranslation(5, 0, 5), ((BrainSceneObjectModel)objects[1]).ClonedMatrix);
            }
        }

        /// <summary>
        /// Six models over 40 x 40 split the tree once into quarters; "e" lies across the middle, so in every
        /// quarter. The models of a quarter partly in sight are tested one by one; those out of sight stay culled.
        /// </summary>
        [Theory]
        [InlineData(-10, -10, "a f")]
        [InlineData(15, 15, "c")]
        [InlineData(-15, 15, "b")]
        [InlineData(100, 100, "")]
        public void QuadTreeFindsTheModelsOfTheQuartersInSight(float x, float z, string seen)
        {
            BrainSceneObjectModel[] models = {
                Box("a", new Vector3(-14, 0, -14), new Vector3(-12, 1, -12)),
                Box("b", new Vector3(-20, 0, 18), new Vector3(-18, 1, 20)),
                Box("c", new Vector3(18, 0, 18), new Vector3(20, 1, 20)),
                Box("d", new Vector3(18, 0, -20), new Vector3(20, 1, -18)),
                Box("e", new Vector3(-1, 0, -1), new Vector3(1, 1, 1)),
                Box("f", new Vector3(-8, 0, -8), new Vector3(-6, 1, -6)) };
            QuadTree tree = new QuadTree(null, models, new AxisAlignedBoundingBox(new Vector3(20, 1, 20), new Vector3(-20, 0, -20)));
            // Looking straight down at the 12 x 12 square around (x, z).
            BrainFrustum frustum = new BrainFrustum(Matrix.CreateLookAt(new Vector3(x, 50, z), new Vector3(x, 0, z), Vector3.Forward) * Matrix.CreateOrthographic(12, 12, 1, 100));
            foreach (BrainSceneObjectModel model in models)
                model.Culled = true;

            tree.CullPass1(ref frustum, CullPass.Scene);
            tree.CullPass2(ref frustum, CullPass.Scene);

            Assert.Equal(seen, string.Join(" ", models.Where(m => !m.Culled).Select(m => m.Name)));
        }

        /// <summary>
        /// Five lights reach the ground's box and one does not: it gets the four reaching furthest, the one
        /// nearest its middle first.
        /// </summary>
        [Fact]
        public void ModelIsLitByTheFourLightsReachingFurthestNearestFirst()
        {
            using (GameRun run = new GameRun())
            {
                run.Add(@"Content\Maps\start", "BrainEngine.ContentReaders.SceneReader", w =>
                {
                    w.Write(1);
                    MapTests.Group(w, true, 7, g =>
                    {
                        // The ground spans 20..30 in x and z, so its middle is at (25, 25).
                        MapTests.MapModel(g, "ground", new Vector3(20, 0, 20), new Vector3(30, 1, 30));
                        MapTests.Light(g, "small", new Vector3(25, 2, 25), 3);
                        MapTests.Light(g, "a", new Vector3(21, 2, 21), 20);
                        MapTests.Light(g, "b", new Vector3(29, 2, 28), 15);
                        MapTests.Light(g, "c", new Vector3(20, 2, 30), 12);
                        MapTests.Light(g, "d", new Vector3(30, 2, 20), 8);
                        // "away" is about 28 from the ground's nearest corner, beyond its radius
                        // of 5. "small" reaches the ground but has the smallest radius of the
                        // five.
                        MapTests.Light(g, "away", new Vector3(0, 2, 0), 5);
                    });
                });
                MastersApplication game = run.Play(frame => frame < 2 ? "" : null);

                BrainSceneObjectPointLight[] lights = MapTests.Find(game.Scene, "ground").Geoms[0].LightingMaterial.Lights;
                // Of the four, b is 5 from the middle in x and z, a about 5.66, and c and d about
                // 7.07 each. All lights share one height, so y does not change the order.
                Assert.Equal(new string[] { "b", "a", "c", "d" }, Array.ConvertAll(lights, l => l.Name));
            }
        }
    }
}
