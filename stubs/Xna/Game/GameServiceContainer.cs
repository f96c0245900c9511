// Stand-in for XNA Game Studio 3.1: game (GameServiceContainer).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        Dictionary<Type, object> mServices = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            // Accepts a null provider; XNA throws ArgumentNullException for it.
            mServices.Add(type, provider);
        }

        public object GetService(Type serviceType)
        {
            object service;
            mServices.TryGetValue(serviceType, out service);
            return service;
        }
    }
}
