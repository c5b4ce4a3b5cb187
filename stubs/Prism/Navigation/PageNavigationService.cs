// Stand-in for Prism.Forms' page navigation service: named pages pushed, popped and made the main page, with the view models told.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    internal sealed class PageNavigationService : INavigationService
    {
        private static int _busy;
        private static bool _watchingPopups;
        private readonly Page _page;

        // page: the page whose view model holds this service; null for the one from the container, which acts from the page on top.
        internal PageNavigationService(Page page)
        {
            _page = page;
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null) => OnMainThread(() => Navigate(name, parameters));

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null) => OnMainThread(() => GoBack(parameters));

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters) => OnMainThread(() => GoBackToRoot(parameters));

        private async Task<INavigationResult> Navigate(string name, INavigationParameters parameters)
        {
            var path = name.StartsWith("app://", StringComparison.Ordinal) ? name.Substring("app://".Length) : name;
            var absolute = path.StartsWith("/", StringComparison.Ordinal);
            var left = Top();
            var from = absolute ? null : _page ?? left;
            var args = new NavigationParameters(parameters, NavigationMode.New);
            var modal = args.Any(pair => pair.Value is true && string.Equals(pair.Key, "useModalNavigation", StringComparison.OrdinalIgnoreCase));
            if (absolute)
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();
                var main = Application.Current.MainPage;
                while (main?.Navigation.ModalStack.Count > 0)
                    await main.Navigation.PopModalAsync();
            }
            var shown = new List<Page>();
            // Each segment is taken whole as a registered name here, while Prism also reads a
            // query string after it, such as Page?id=1, into the parameters; here such a name is
            // not found.
            foreach (var segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                var page = CreatePage(segment);
                if (from == null)
                    Application.Current.MainPage = page;
                else if (page is PopupPage popup)
                    await PopupNavigation.Instance.PushAsync(popup);
                else
                {
                    if (from is PopupPage)
                        from = Top(false);
                    var stack = from as NavigationPage ?? from.Parent as NavigationPage;
                    if (stack != null && !modal)
                        await stack.PushAsync(page);
                    else
                        await from.Navigation.PushModalAsync(page);
                }
                shown.Add(page);
                from = page;
            }
            Tell(new[] { left }, shown, args);
            return new NavigationResult(true, null);
        }

        private async Task<INavigationResult> GoBack(INavigationParameters parameters)
        {
            if (PopupNavigation.Instance.PopupStack.Count == 0 && _page != null && _page != Top())
                return new NavigationResult(false, new InvalidOperationException($"{_page.GetType().Name} is not the page on top."));
            var left = await PopTop();
            if (left == null)
                return new NavigationResult(false, new InvalidOperationException("There is no page to go back to."));
            Tell(new[] { left }, new[] { Top() }, new NavigationParameters(parameters, NavigationMode.Back));
            return new NavigationResult(true, null);
        }

        private async Task<INavigationResult> GoBackToRoot(INavigationParameters parameters)
        {
            var left = new List<Page>();
            // Popups, pushed pages and modal pages are all closed here down to the main page's
            // root, while Prism's GoBackToRootAsync only pops the current navigation stack to its
            // root.
            for (var page = await PopTop(); page != null; page = await PopTop())
                left.Add(page);
            Tell(left, new[] { Top() }, new NavigationParameters(parameters, NavigationMode.Back));
            return new NavigationResult(true, null);
        }

        // Removes the top popup, else the top of the top navigation stack, else the top modal page; returns the page left, or null at the root.
        private static async Task<Page> PopTop()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                await PopupNavigation.Instance.PopAsync();
                return popup;
            }
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modals = main.Navigation.ModalStack;
            var host = modals.Count > 0 ? modals[modals.Count - 1] : main;
            if (host is NavigationPage stack && stack.CurrentPage != stack.RootPage)
                return await stack.PopAsync();
            return modals.Count > 0 ? Inner(await main.Navigation.PopModalAsync()) : null;
        }

        private static Page Top(bool popups = true)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (popups && stack.Count > 0)
                return stack[stack.Count - 1];
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modals = main.Navigation.ModalStack;
            return Inner(modals.Count > 0 ? modals[modals.Count - 1] : main);
        }

        private static Page Inner(Page page) => page is NavigationPage stack ? Inner(stack.CurrentPage) : page;

        private static Page CreatePage(string name)
        {
            var container = PrismApplicationBase.Current.Extension;
            if (!container.Pages.TryGetValue(name, out var entry))
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            var page = typeof(NavigationPage).IsAssignableFrom(entry.View)
                ? (Page)Activator.CreateInstance(entry.View)
                : (Page)container.Resolve(entry.View);
            if (page is NavigationPage stack)
                stack.Popped += (s, e) => OnPoppedOutside(e.Page);
            var viewModel = entry.ViewModel ?? (page.BindingContext == null ? Mvvm.ViewModelLocator.ViewModelType(entry.View) : null);
            if (viewModel != null && !viewModel.IsInstanceOfType(page.BindingContext))
                page.BindingContext = container.ResolveFor(viewModel, page);
            return page;
        }

        /// <summary>
        /// Only INavigatedAware is told here, while Prism also asks IConfirmNavigation before
        /// leaving, initializes through IInitialize and calls Destroy on IDestructible view models
        /// of removed pages.
        /// </summary>
        private static void Tell(IEnumerable<Page> left, IEnumerable<Page> shown, NavigationParameters parameters)
        {
            foreach (var page in left)
                (page?.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters);
            foreach (var page in shown)
                (page?.BindingContext as INavigatedAware)?.OnNavigatedTo(parameters);
        }

        // A pop that this service did not make (the back button, a tap beside a popup) tells the view models as a GoBackAsync would.
        internal static void Watch(Application app)
        {
            app.ModalPopped += (s, e) => OnPoppedOutside(e.Modal);
            if (_watchingPopups)
                return;
            _watchingPopups = true;
            PopupNavigation.Instance.Popped += (s, page) => OnPoppedOutside(page);
        }

        private static void OnPoppedOutside(Page page)
        {
            if (_busy == 0)
                Tell(new[] { Inner(page) }, new[] { Top() }, new NavigationParameters(null, NavigationMode.Back));
        }

        private static Task<INavigationResult> OnMainThread(Func<Task<INavigationResult>> navigation)
        {
            if (!Device.IsInvokeRequired)
                return Run(navigation);
            var done = new TaskCompletionSource<INavigationResult>();
            Device.BeginInvokeOnMainThread(async () => done.SetResult(await Run(navigation)));
            return done.Task;
        }

        private static async Task<INavigationResult> Run(Func<Task<INavigationResult>> navigation)
        {
            _busy++;
            try
            {
                return await navigation();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Navigation failed: {ex}");
                return new NavigationResult(false, ex);
            }
            finally
            {
                _busy--;
            }
        }

        private sealed class NavigationResult : INavigationResult
        {
            public NavigationResult(bool success, Exception exception)
            {
                Success = success;
                Exception = exception;
            }

            public bool Success { get; }

            public Exception Exception { get; }
        }
    }
}
