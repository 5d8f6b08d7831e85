// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown over the app from the popup stack.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
