// Stand-in for Prism.Unity's container extension: Prism's registry and provider on a Unity container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Resolution;

namespace Prism.Unity
{
    /// <summary>
    /// Forwards registry and provider calls to one Unity container; pages become named
    /// registrations of object, resolved by name.
    /// </summary>
    public sealed class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public void RegisterInstance(Type type, object instance) => _container.RegisterInstance(type, instance);

        public void Register(Type from, Type to) => _container.RegisterType(from, to);

        public void RegisterSingleton(Type from, Type to) => _container.RegisterSingleton(from, to);

        public void RegisterForNavigation(Type view, string name) => _container.RegisterType(typeof(object), view, name);

        public object Resolve(Type type) => _container.Resolve(type);

        public object Resolve(Type type, string name) => _container.Resolve(type, name);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            var overrides = parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray();
            return _container.Resolve(type, overrides);
        }
    }
}
