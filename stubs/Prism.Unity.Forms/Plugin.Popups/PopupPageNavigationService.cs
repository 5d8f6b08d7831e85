// Stand-in for Prism.Plugin.Popups' navigation service: popup pages go on the popup stack, over the app.
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    /// <summary>
    /// Sends popup pages to the shared popup stack and others to the base service; popups leaving
    /// that stack outside a navigation count as back presses.
    /// </summary>
    public class PopupPageNavigationService : PageNavigationService
    {
        static PopupPageNavigationService()
        {
            PopupNavigation.Instance.Popped += (sender, popup) => OnSystemPopped(popup, TopPage);
        }

        public PopupPageNavigationService(IContainerProvider container) : base(container)
        {
        }

        /// <summary>
        /// The top popup, else the page under the popups.
        /// </summary>
        internal static Page TopPage => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? (Page)MainNavigationPage.CurrentPage;

        protected override Task PushAsync(Page page)
        {
            return page is PopupPage popup ? PopupNavigation.Instance.PushAsync(popup) : base.PushAsync(page);
        }

        protected override Page PageBelow(Page page)
        {
            if (page is PopupPage popup)
            {
                var stack = PopupNavigation.Instance.PopupStack.ToList();
                var index = stack.IndexOf(popup);
                return index > 0 ? stack[index - 1] : MainNavigationPage.CurrentPage;
            }
            return base.PageBelow(page);
        }

        protected override Task RemoveAsync(Page page)
        {
            return page is PopupPage popup ? PopupNavigation.Instance.RemovePageAsync(popup) : base.RemoveAsync(page);
        }
    }
}
