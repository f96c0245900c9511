/*
 * Four emitter states, numbered 0 to 3 in declaration order.
 */
namespace BrainEngine
{
    public enum BrainEmitterState
    {
        Stoped,
        Playing,
        WaitingForParticlesToFinish,
        Completed
    }
}
