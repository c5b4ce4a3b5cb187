/*
 * Base view model wiring a page into Prism navigation. It stores the injected navigation, event
 * aggregator and swipe services, records itself as the app's active view model on each arrival,
 * and notes whether that arrival was a back navigation. Back presses go through the navigation
 * service, and subclasses override the virtual hooks.
 */
using System;
using RennoTra.Common;
using Lorrorix.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace Lorrorix.ViewModels
{
    public class BaseViewModel : RootBaseViewModel, INavigationAware, INavigatedAware
    {
        #region PRIVATE VARIABLES

        private string title = string.Empty;
        /// <summary>
        /// These protected fields hide the base class's internal fields of the same name, so code
        /// in this class and its subclasses reads the values passed to this constructor.
        /// </summary>
        protected readonly INavigationService _navigation;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly ISwipeMService _swipeM = null;
        NavigationParameters _parameters;
        string _currChildViewName;
        #endregion

        #region NOTIFICATION EVENTS
        public event EventHandler<int> NotificationCountUpdated;

        #endregion
      
        #region PUBLIC PROPERTIES

        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }
        public INavigation Navigation { get; set; }

        protected bool IsBackNavigated { get; set; }

        public NavigationParameters Parameters
        {
            get { return _parameters; }
            set { SetProperty(ref _parameters, value); }
        }

        public string CurrChildViewName
        {
            get { return _currChildViewName; }
            set { SetProperty(ref _currChildViewName, value); }
        }

        #endregion

        #region CONSTRUCTOR
        public BaseViewModel(INavigationService navigation = null, IEventAggregator eventAggregator = null, ISwipeMService swipeMService = null)
        {
            _navigation = navigation;
            _eventAggregator = eventAggregator;
            _swipeM = swipeMService;
        }
        #endregion

        public virtual void Destroy()
        {
        }
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            // This is set before the mode is read, so the view model is recorded as active even if
            // reading the mode fails.
            App.ActiveVM = this;
            NavigationMode navMode = NavigationMode.New;
            // If reading the mode throws, the exception is swallowed and the mode stays New, so
            // IsBackNavigated is false.
            try
            {
                navMode = parameters.GetNavigationMode();
            }
            catch { }
            IsBackNavigated = navMode == NavigationMode.Back;
        }

        public async void GoBackAsync(INavigationParameters parameters = null)
        {
            await _navigation.GoBackAsync(parameters);
        }

        public virtual bool OnBackButtonPressed(INavigationParameters parameters = null)
        {
            // Navigation starts without being awaited, and true is returned at once to tell the
            // caller the press was handled.
            GoBackAsync(parameters);

            return true;
        }

        protected string StringResource(string resourceKey)
        {
            return AppCommon.ToString(Prism.PrismApplicationBase.Current.Resources[resourceKey]);
        }
    }
}
