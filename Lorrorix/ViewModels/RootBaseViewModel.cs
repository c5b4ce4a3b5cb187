/*
 * Shared state and helpers for view models. Busy, loading and empty-view flags are exposed as
 * bindable properties, and subclasses assign the back and remove-from-recent commands. An event
 * lets a view model ask its host for root navigation, and helpers read app resources and show
 * toasts. InitCommands and SetResources are empty hooks for subclasses to fill.
 */
using System;
using System.Threading.Tasks;
using RennoTra.Common;
using Lorrorix.Common;
using Lorrorix.Events;
using Lorrorix.Models;
using Lorrorix.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Lorrorix.ViewModels
{
    public class RootBaseViewModel : BindableBase
    {
        #region PRIVATE VARIABLES
        private bool _isBusy;
        private bool _isLoading;
        private bool _isEmptyViewVisible;
        DelegateCommand _backCommand;
        private DelegateCommand<MovieDataModel> _removeFromRecentCommand;
        private bool _isRecentTitleView;

        internal INavigationService _navigation;
        internal IEventAggregator _eventAggregator;


        #endregion

        public event EventHandler<RootNavigationRequestedEventArgs> RootNavigationRequested;

        #region PUBLIC PROPERTIES

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetProperty(ref _isBusy, value);

                // IsControlsEnabled is derived from IsBusy and has no setter, so its change must
                // be raised here for bindings to refresh. It is raised on every set, even when the
                // value is unchanged.
                RaisePropertyChanged(nameof(IsControlsEnabled));
            }
        }

        public bool IsRecentTitleView
        {
            get { return _isRecentTitleView; }
            set
            {
                SetProperty(ref _isRecentTitleView, value);
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public bool IsEmptyViewVisible
        {
            get { return _isEmptyViewVisible; }
            set { SetProperty(ref _isEmptyViewVisible, value); }
        }

        /// <summary>
        /// This is read live from App on each get. Nothing here raises a change notification, so
        /// bindings only see a new value when they read it again.
        /// </summary>
        public bool IsConnected
        {
            get { return App.IsConnected; }
        }

        public bool IsControlsEnabled
        {
            get { return !IsBusy; }
        }

        public DelegateCommand BackCommand
        {
            get { return _backCommand; }
            set { SetProperty(ref _backCommand, value); }
        }

        public DelegateCommand<MovieDataModel> RemoveFromRecentCommand
        {
            get { return _removeFromRecentCommand; }
            set { SetProperty(ref _removeFromRecentCommand, value); }
        }

        #endregion


        #region CONSTRUCTOR
        public RootBaseViewModel()
        {
        }
        #endregion

        public virtual void InitCommands()
        {

        }

        protected void OnRootNavigationRequested(RootNavigationRequestedEventArgs e)
        {
            // The event is raised with this view model as sender, and nothing happens when there
            // are no subscribers.
            RootNavigationRequested?.Invoke(this, e);
        }

        public virtual void SetResources()
        {

        }

        internal string GetResource(string key)
        {
            return AppCommon.ToString(Prism.PrismApplicationBase.Current.Resources[key]);
        }
        internal void ShowToast(string text, ToastLengthType toastLengthType = ToastLengthType.Long)
        {
            // Null, empty or whitespace text shows nothing and skips resolving the service.
            if (string.IsNullOrWhiteSpace(text))
                return;

            // The service is resolved through the Xamarin.Forms DependencyService on each call, so
            // the platform must register an IToastService implementation.
            var toastService = DependencyService.Get<IToastService>();

            toastService.Show(text, toastLengthType);
        }

        protected async Task ShowNoInternetDialog(string title = "No Internet Connection")
        {
            await Task.Run(() => { });
        }
    }
}
