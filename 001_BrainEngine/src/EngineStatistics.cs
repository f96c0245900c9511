/*
 * Global engine counters read and written by other code; Clear resets four of them, while
 * GeomsInRenderer and GeomsRendered are not reset there.
 */
namespace BrainEngine
{
    static public class EngineStatistics
    {
        public static int Control2DUpdateCalls;
        public static int Control2DDrawCalls;
        public static int GeomsInRenderer;
        public static int GeomsRendered;
        public static int SceneObjectCullTests;
        public static int QuadNodeCullTests;

        /// <summary>
        /// Resets statistics
        /// </summary>
        public static void Clear()
        {
            Control2DUpdateCalls = 0;
            Control2DDrawCalls = 0;
            SceneObjectCullTests = 0;
            QuadNodeCullTests = 0;
        }

    }

}
