// Stand-in for Rg.Plugins.Popup's Android part: the back key closes the top popup before anything else.
using System;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// The phone stand-in draws the popup stack over the app itself; there is nothing to set up.
        /// </summary>
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle)
        {
        }

        /// <summary>
        /// Closes the top popup unless it handles the back key itself; with no popup, runs the handler.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }
                return true;
            }

            backPressedHandler?.Invoke();
            return false;
        }
    }
}
