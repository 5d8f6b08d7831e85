// Stand-in for Prism's generic registration and resolving helpers.
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Generic forms that pass typeof of each type argument to the matching non-generic member.
    /// </summary>
    public static class ContainerExtensions
    {
        public static void RegisterInstance<T>(this IContainerRegistry containerRegistry, T instance)
        {
            containerRegistry.RegisterInstance(typeof(T), instance);
        }

        public static void Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom
        {
            containerRegistry.Register(typeof(TFrom), typeof(TTo));
        }

        /// <summary>
        /// The page is reached under its class name.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry) where TView : Page
        {
            containerRegistry.RegisterForNavigation(typeof(TView), typeof(TView).Name);
        }

        public static T Resolve<T>(this IContainerProvider containerProvider)
        {
            return (T)containerProvider.Resolve(typeof(T));
        }
    }
}
