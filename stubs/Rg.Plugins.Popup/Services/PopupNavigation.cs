// Stand-in for Rg.Plugins.Popup's PopupNavigation: the stack of open popups above the application's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public event EventHandler<PopupPage> Popped;

        public Task PushAsync(PopupPage page)
        {
            // A page already on the stack is added again here, while the library refuses to push
            // the same page twice.
            _stack.Add(page);
            page.Parent = Application.Current;
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            if (_stack.Count == 0)
                throw new InvalidOperationException("No popup is open.");
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            ((IPageController)page).SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, page);
            return Task.CompletedTask;
        }
    }
}
