// Stand-in for Prism's IContainerProvider: resolving registered types.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);

        /// <summary>
        /// Resolves the type with the given instances in place of the registered ones.
        /// </summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }
}
