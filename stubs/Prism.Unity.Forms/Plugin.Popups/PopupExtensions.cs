// Stand-in for Prism.Plugin.Popups' extensions: registering the popup navigation service, clearing the popups.
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;

namespace Prism.Plugin.Popups
{
    public static class PopupRegistrationExtensions
    {
        public static void RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
        {
            containerRegistry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
        }
    }
}

namespace Prism.Navigation
{
    public static class PopupNavigationExtensions
    {
        /// <summary>
        /// Removes every popup, each as a back press would.
        /// </summary>
        public static Task ClearPopupStackAsync(this INavigationService navigationService)
        {
            return PopupNavigation.Instance.PopAllAsync();
        }
    }
}
