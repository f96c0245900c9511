using System.Runtime.CompilerServices;

// The tests look at the renderer's internal render lists.
[assembly: InternalsVisibleTo("BrainEngine.Tests")]
