// Stand-in for Prism's IContainerRegistry: what the app and its platform head register.
using System;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);
        void Register(Type from, Type to);
        void RegisterSingleton(Type from, Type to);

        /// <summary>
        /// Makes the page reachable by navigation under the given name.
        /// </summary>
        void RegisterForNavigation(Type view, string name);
    }
}
