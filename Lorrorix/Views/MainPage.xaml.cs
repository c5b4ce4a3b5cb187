/*
 * Hosts the app's main tabbed page: the constructor records the page on App and sets up the image
 * loader's HTTP client. Each appearance reads the view model from BindingContext, subscribes to
 * the filter-popup event and starts background set-up of the non-title tabs. Each disappearance
 * removes that subscription. The back button is routed by the active tab, using App's active view
 * models to decide whether to reset a filter, return to Titles or end the process.
 */
using Lorrorix.Common;
using Lorrorix.Events;
using Lorrorix.ViewModels;
using Prism.Events;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading.Config;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net.Http;

namespace Lorrorix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : BaseContentPage
    {
        /// <summary>
        /// Refreshed from BindingContext on every appearance; a back press with it still null
        /// throws, which the catch in OnBackButtonPressed logs before consuming the press.
        /// </summary>
        MainPageViewModel _vm;

        public MainPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            App.CurrentPage = this;

            _eventAggregator = eventAggregator;

            // Manual means the handler does not pick client certificates on its own; any must be
            // added to its ClientCertificates collection.
            var httpHandler = new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };

            FFImageLoading.ImageService.Instance.Initialize(new FFImageLoading.Config.Configuration
            {
                HttpClient = new HttpClient(httpHandler)
            });           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The as-cast yields null when the binding context is some other type.
            _vm = BindingContext as MainPageViewModel;

            //  Subscribe to required events
            _eventAggregator.GetEvent<HideTitlesListFilterPopupEvent>()?.Subscribe(HideTitlesFilterPopup);

            InitiateViews();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pairs with the subscription in OnAppearing, so repeated appearances do not register
            // the handler more than once.
            _eventAggregator.GetEvent<HideTitlesListFilterPopupEvent>()?.Unsubscribe(HideTitlesFilterPopup);
        }

        /// <summary>
        /// Returning true consumes the press; only the exit branch hands back the base result.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                switch (_vm.ActiveAction)
                {
                    case BottomAction.TitlesView:

                        // When in sub navigation for Titles view, exit it and display titles list
                        if (App.ActiveVM != null && !(App.ActiveVM is MainPageViewModel))
                        {
                            // Another view model is active on top of the main page, so the press
                            // is swallowed.
                            return true;
                        }

                        if (App.ActiveChildVM != null && App.ActiveChildVM is TitlesViewModel vmTitles)
                        {
                            if (vmTitles.IsFilterApplied)
                            {
                                vmTitles.ResetFilter();
                                // Not awaited; the reload continues while the method reaches the
                                // break and returns true.
                                vmTitles.GetDataAsync().ConfigureAwait(false);
                            }
                            else
                            {
                                // The kill is posted with a 150 ms delay so this handler returns
                                // to the platform first.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Task.Delay(150);
                                    Process.GetCurrentProcess().Kill();
                                });

                                return base.OnBackButtonPressed();
                            }
                        }
                        else
                        {
                            return true;
                        }

                        break;
                    // From any other tab, back switches the tab index, active action and shown
                    // view to Titles instead of leaving.
                    case BottomAction.RecentTitlesView:
                    case BottomAction.FavoritesView:
                    case BottomAction.ActorsView:
                    case BottomAction.SettingsView:

                        //  Return to Titles view when in view for a very first time
                        _vm.SelectedTabIndex = (int)BottomAction.TitlesView;
                        _vm.ActiveAction = BottomAction.TitlesView;
                        _vm.NavigateToInternalView(BottomAction.TitlesView.ToString());

                        return true;
                }
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }

            // Also reached from the break above and for any ActiveAction value not listed.
            return true;
        }

        /// <summary>
        /// Runs the four InitiateView calls on a worker thread so OnAppearing is not blocked;
        /// errors are logged rather than thrown from the async void.
        /// </summary>
        private async void InitiateViews()
        {
            await Task.Run(() =>
            {
                try
                {
                    //  Initiate recent titles page background
                    presenter.InitiateView(BottomAction.RecentTitlesView.ToString());
                    //  Initiate favorites view
                    presenter.InitiateView(BottomAction.FavoritesView.ToString());
                    //  Initiate Actors view
                    presenter.InitiateView(BottomAction.ActorsView.ToString());
                    //  Initiate Settings view
                    presenter.InitiateView(BottomAction.SettingsView.ToString());
                }
                catch (Exception ex)
                {
                    App.LogError($"InitiateViews: {ex.Message}", ex);
                }
            });
        }

        private void HideTitlesFilterPopup()
        {
        }
    }
}
