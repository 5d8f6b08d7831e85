// Stand-in for Rg.Plugins.Popup's PopupNavigation: the stack of popups the platform shows over the app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Keeps popups in a list only: unlike Rg.Plugins.Popup, which shows them on screen, pushes and
    /// removals finish at once.
    /// </summary>
    public sealed class PopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack;

        /// <summary>
        /// Raised after a popup has left the stack.
        /// </summary>
        public event EventHandler<PopupPage> Popped;

        public Task PushAsync(PopupPage page)
        {
            _popupStack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No popup to pop.");
            }
            return RemovePageAsync(_popupStack[_popupStack.Count - 1]);
        }

        public async Task PopAllAsync()
        {
            while (_popupStack.Count > 0)
            {
                await PopAsync();
            }
        }

        public Task RemovePageAsync(PopupPage page)
        {
            if (_popupStack.Remove(page))
            {
                Popped?.Invoke(this, page);
            }
            return Task.CompletedTask;
        }
    }
}
