using System;
using System.Threading.Tasks;
using Lorrorix.Events;
using Prism.Events;
using Prism.Navigation;

namespace Lorrorix.ViewModels
{
    /// <summary>
    /// Base of the view models of MainPage's child views. ChildPageControl calls OnNavigatedTo on
    /// the first visit, OnRecurringNavigatedTo on every visit, and OnNavigatedFrom when the view
    /// is left.
    /// </summary>
    public class ChildBaseViewModel : BaseViewModel, IChildViewBase
    {
        private bool _showTitleBar = true;
        private bool _showRefresh;
        private bool _isRefreshEnabled;
        private bool _showFilter;

        /// <summary>
        /// Set by a first visit's OnNavigatedTo, so that the OnRecurringNavigatedTo that follows it
        /// does not load or subscribe again.
        /// </summary>
        protected bool fromNavigatedTo;

        public event EventHandler<bool> ShowRefreshUpdated;
        public event EventHandler<bool> ShowTitleBarUpdated;
        public event EventHandler<bool> IsRefreshEnableUpdated;
        public event EventHandler<string> ChildViewTitleUpdated;
        public event Action RefreshClicked;

        public bool ShowTitleBar
        {
            get => _showTitleBar;
            set
            {
                SetProperty(ref _showTitleBar, value);
                ShowTitleBarUpdated?.Invoke(this, value);
            }
        }

        public bool ShowRefresh
        {
            get => _showRefresh;
            set
            {
                SetProperty(ref _showRefresh, value);
                ShowRefreshUpdated?.Invoke(this, value);
            }
        }

        public bool IsRefreshEnabled
        {
            get => _isRefreshEnabled;
            set
            {
                SetProperty(ref _isRefreshEnabled, value);
                IsRefreshEnableUpdated?.Invoke(this, value);
            }
        }

        public bool ShowFilter
        {
            get => _showFilter;
            set => SetProperty(ref _showFilter, value);
        }

        public ChildBaseViewModel(INavigationService navigation = null, IEventAggregator eventAggregator = null)
            : base(navigation, eventAggregator)
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Title))
                {
                    ChildViewTitleUpdated?.Invoke(this, Title);
                }
            };
        }

        public virtual Task OnNavigatedTo(NavigationParameters parameters)
        {
            Parameters = parameters;
            return Task.CompletedTask;
        }

        public virtual Task OnRecurringNavigatedTo(NavigationParameters parameters)
        {
            Parameters = parameters;
            return Task.CompletedTask;
        }

        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        public void InvokeRefreshClick()
        {
            RefreshClicked?.Invoke();
        }

        /// <summary>
        /// Asks MainPage to show another view: one of its tabs, or a page through the navigation
        /// service.
        /// </summary>
        protected void NavigateToView(string pageName, NavigationParameters parameters = null, bool useModalNavigation = false, bool forceTabNavigation = false)
        {
            if (useModalNavigation && !forceTabNavigation)
            {
                parameters ??= new NavigationParameters();
                parameters.Add("UseModalNavigation", true);
            }

            OnRootNavigationRequested(new RootNavigationRequestedEventArgs
            {
                PageName = pageName,
                Parameters = parameters,
                NavigateWithService = !forceTabNavigation
            });
        }
    }
}
