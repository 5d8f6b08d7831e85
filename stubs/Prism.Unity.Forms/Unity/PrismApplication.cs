// Stand-in for Prism.Unity.Forms' PrismApplication: builds the container, registers Prism's services,
// the platform's and the app's types, then hands over to the app.
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null)
        {
            var container = new UnityContainerExtension();
            Container = container;

            container.RegisterInstance(typeof(IContainerProvider), container);
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            container.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);

            // The app's own navigation service belongs to no page: it sets MainPage.
            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
