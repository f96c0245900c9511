// Stand-in for the Xbox 360 runtime (XNA Game Studio 3.1): Thread.SetProcessorAffinity, which pins a
// thread to hardware threads on the console; here it does nothing.
namespace System.Threading
{
    public static class ThreadExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, int[] processors)
        {
        }
    }
}
