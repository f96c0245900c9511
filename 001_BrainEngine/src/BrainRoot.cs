/*
 * Holds engine-wide static state: the random generator, settings, memory manager, a shared lock
 * object, named layers and the widescreen resolution list. Initialize sets the data root, prepares
 * the particle pool and IO, and only then creates the random generator, so Randomizer returns null
 * until it has run. The global layer is fetched through the layer cache during static
 * initialization.
 */
using System;
using Microsoft.Xna.Framework;
using BrainEngine.BrainMemory;
using BrainEngine.BrainParticleSpace;
using BrainEngine.BrainEngine2;

namespace BrainEngine
{
    public static class BrainRoot
    {
        public static System.Random Randomizer
        {
            get { return m_Randomizer; }
        }

        private static System.Random m_Randomizer;

        private static EngineSettings m_EngineSettings;

        public static EngineSettings EngineSettings
        {
            get { return m_EngineSettings; }
            set { m_EngineSettings = value; }
        }

        public static bool IsWidescreen;

        public static BrainTime ZeroGameTime = new BrainTime();

        public static BrainMemoryManager MemoryManager = new BrainMemoryManager();

        public static object MultithreadLock = new object();

        // Declared before GlobalLayer, which is made through it.
        private static System.Collections.Generic.Dictionary<string, BrainLayer> m_Layers = new System.Collections.Generic.Dictionary<string, BrainLayer>();

        public static BrainLayer GlobalLayer = GetNewOrCasheLayer("Global");

        /// <summary>
        /// Returns the layer of that name, making it on first use.
        /// </summary>
        public static BrainLayer GetNewOrCasheLayer(string name)
        {
            // Names are compared with the dictionary's default case-sensitive comparison, so
            // "Global" and "global" give two different layers. A null name makes the lookup throw.
            BrainLayer layer;
            if (!m_Layers.TryGetValue(name, out layer))
            {
                layer = new BrainLayer(name);
                m_Layers.Add(name, layer);
            }
            return layer;
        }

        /// <summary>
        /// Paired by index with WidescreenTexts: both hold nine entries in the same order, so
        /// adding or reordering a mode means changing both arrays.
        /// </summary>
        public static Point[] WidescreenModes = new Point[]
        {
            new Point(1920, 1200),
            new Point(1680, 1050),
            new Point(1440, 900),
            new Point(1280, 800),
            new Point(1280, 720),
            new Point(1000, 562),
            new Point(960, 600),
            new Point(854, 480),
            new Point(640, 360)
        };

        public static string[] WidescreenTexts = new[]
        {
            "1920x1200 (Wide)",
            "1680x1050 (Wide)",
            "1440x900 (Wide)",
            "1280x800 (Wide)",
            "1280x720 (Wide)",
            "1000x562 (Wide)",
            "960x600 (Wide)",
            "854x480 (Wide)",
            "640x360 (Wide)"
        };

        public static void Initialize(string root_data_directory)
        {
            GameData.SetRootDirectory(root_data_directory);

            //Initialize the particle pool
            BrainSingleParticle.InitializeParticlePool();

            BrainIO.Initialize();

            // Masking the tick count to its low 31 bits gives a non-negative int seed that differs
            // from one run to the next.
            m_Randomizer = new Random((int)(DateTime.Now.Ticks & 0x7FFFFFFF));
        }

        /// <summary>
        /// Tests whether the direction to the second point lies within fov radians of facingFirst.
        /// facingFirst is not normalized here, so it should already be unit length. With fov = π/4
        /// the threshold is about 0.707: a point straight ahead gives 1 and passes, and one at a
        /// right angle gives 0 and fails.
        /// </summary>
        public static bool isSecondInFOVofFirst(Vector3 posFirst, Vector3 facingFirst, Vector3 posSecond, double fov)
        {
            Vector3 vectFirst = posSecond - posFirst;
            vectFirst.Normalize();
            return Vector3.Dot(facingFirst, vectFirst) >= Math.Cos(fov);
        }

        public static void Breakpoint()
        {
        }
    }
}
