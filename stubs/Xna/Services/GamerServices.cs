// Stand-in for XNA Game Studio 3.1: gamer services (GamerServicesComponent). There is no Xbox Live
// here: the component does nothing.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
