// Stand-in for XNA Game Studio 3.1: game (IGameComponent, IUpdateable, GameComponent, GameComponentCollection).
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        void Update(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        bool mEnabled = true;

        /// <summary>
        /// This stub ignores the game argument, whereas XNA's GameComponent keeps it as its Game
        /// property.
        /// </summary>
        public GameComponent(Game game) { }

        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        // Lets the game initialise a component added after Game.Initialize.
        internal Action<IGameComponent> mComponentAdded;

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (mComponentAdded != null)
                mComponentAdded(item);
        }
    }
}
