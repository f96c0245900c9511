// Stand-in for XNA Game Studio 3.1: math (ContainmentType, PlaneIntersectionType).
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }

    public enum PlaneIntersectionType
    {
        Front,
        Back,
        Intersecting
    }
}
