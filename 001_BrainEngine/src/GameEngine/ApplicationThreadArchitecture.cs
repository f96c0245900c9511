namespace GameEngine
{
    public enum ApplicationThreadArchitecture
    {
        Multithreaded,
        SingleThreaded
    }
}
