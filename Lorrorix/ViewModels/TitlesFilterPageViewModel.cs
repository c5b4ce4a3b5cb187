/*
 * Backs a filter popup for a list of titles. On navigation it loads the genre and country/maker
 * lists, trying the encrypted local cache first and falling back to the remote service. It then
 * copies any filters passed in by the calling page into the editable criteria. Applying or
 * resetting sends a copy of the criteria back through back-navigation under the "SelectedFilters"
 * key, while closing goes back with no parameters. Each loaded list gets an "All" entry at index
 * 0.
 */
using Akavache;
using RennoTra.Common.Extensions;
using RennoTra.Extensions;
using Lorrorix.Models;
using Lorrorix.Services;
using Lorrorix.Views;
using Prism.Navigation;
using Sharpnado.Tabs;
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using static System.Net.Mime.MediaTypeNames;
using ImageSource = Xamarin.Forms.ImageSource;

namespace Lorrorix.ViewModels
{
    public class TitlesFilterPageViewModel : BaseViewModel
    {
        private readonly ISecureBlobCache _cacheSecure;

        /// <summary>
        /// Filters received from the calling page; it is checked for null before being copied into
        /// the criteria.
        /// </summary>
        private TitleSearchModel _prevSelectedFilters = new TitleSearchModel();

        private TitleSearchModel _searchCriteria = new TitleSearchModel();
        public TitleSearchModel SearchCriteria
        {
            get { return _searchCriteria; }
            set { SetProperty(ref _searchCriteria, value); }
        }

        private ObservableCollection<string> _countries = new ObservableCollection<string>();
        public ObservableCollection<string> Countries
        {
            get { return _countries; }
            set { SetProperty(ref _countries, value); }
        }

        private ObservableCollection<string> _genres = new ObservableCollection<string>();
        public ObservableCollection<string> Genres
        {
            get { return _genres; }
            set { SetProperty(ref _genres, value); }
        }


        #region Commands
        public Prism.Commands.DelegateCommand CloseFilterPopupCommand { get; set; }
        public Prism.Commands.DelegateCommand ResetFiltersCommand { get; set; }
        public Prism.Commands.DelegateCommand ApplyFiltersCommand { get; set; }
        #endregion

        public TitlesFilterPageViewModel(INavigationService navigation, ISecureBlobCache cacheSecure, ISwipeMService swipeMService) : base(navigation, null, swipeMService)
        {
            _cacheSecure = cacheSecure;
            InitCommands();
            SetResources();
        }

        public override void InitCommands()
        {
            base.InitCommands();
            // The close command also becomes BackCommand, so the base back action and the close
            // button share one handler that returns without a result.
            CloseFilterPopupCommand = BackCommand = new Prism.Commands.DelegateCommand(() => GoBackAsync(null));
            ResetFiltersCommand = new Prism.Commands.DelegateCommand(ResetFilter);
            ApplyFiltersCommand = new Prism.Commands.DelegateCommand(ApplyFilter);
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                base.OnNavigatedTo(parameters);
                // When parameters is null the lookup is skipped and _prevSelectedFilters keeps its
                // current value.
                parameters?.TryGetValue("SelectedFilters", out _prevSelectedFilters);
                IsLoading = true;
                // Genres load before countries, one after the other; each loader catches and logs
                // its own errors, so a failure in one does not stop the other.
                await LoadGenres();
                await LoadCountriesOrMakers();

                if (_prevSelectedFilters != null)
                {
                    // Clone writes into the backing field by ref and bypasses the setter, which is
                    // why the property change is raised by hand on the next line.
                    _prevSelectedFilters.Clone(ref _searchCriteria);
                }
                RaisePropertyChanged(nameof(SearchCriteria));
              

                App.ActiveVM = this;
            }
            catch (Exception ex)
            {
                App.LogError("Titles Filter OnNavigatedTo: " + ex.Message, ex);
            }
            finally
            {
                // Runs in finally so the loading flag is cleared even when loading throws.
                IsLoading = false;
            }
        }

        private async Task LoadCountriesOrMakers()
        {
            try
            {
                // Same cache-then-service flow as LoadGenres, under the "CountriesMakers" key.
                var cachedResult = await _cacheSecure.Fetch<SwipeMStringListResponse>("CountriesMakers");

                // A missing entry, null data or an empty list all count as a cache miss. The
                // service result then replaces the cached entry even if it is empty, so the next
                // visit tries the service again.
                if (cachedResult == null || cachedResult.Data == null || cachedResult.Data.Count == 0)
                {
                    cachedResult = await _swipeM.GetMakersOrCountries(App.SwipeBaseUrl);
                    await _cacheSecure.Invalidate("CountriesMakers");
                    await _cacheSecure.InsertObject("CountriesMakers", cachedResult);
                }
                // The null-conditional comparison is false when the result or its data is null, so
                // a failed fetch leaves the previous Countries in place.
                if (cachedResult?.Data?.Count > 0)
                {
                    Countries = new ObservableCollection<string>(cachedResult.Data);
                    // "All" is added only to the displayed copy, so cached ["A","B"] shows as
                    // ["All","A","B"] while the cache keeps ["A","B"].
                    Countries.Insert(0, "All");
                }
                cachedResult = null;

            }
            catch (Exception ex)
            {
                App.LogError("Load Country/Makers", ex);
            }
        }

        private async Task LoadGenres()
        {
            try
            {
                var cachedResult = await _cacheSecure.Fetch<SwipeMStringListResponse>("Genres");

                if (cachedResult == null || cachedResult.Data == null || cachedResult.Data.Count == 0)
                {
                    cachedResult = await _swipeM.GetGenres(App.SwipeBaseUrl);
                    await _cacheSecure.Invalidate("Genres");
                    await _cacheSecure.InsertObject("Genres", cachedResult);
                }
                if (cachedResult?.Data?.Count > 0)
                {
                    Genres = new ObservableCollection<string>(cachedResult.Data);
                    Genres.Insert(0, "All");
                }
                cachedResult = null;
            }
            catch (Exception ex)
            {
                App.LogError("Load Genre", ex);
            }
        }

        private void ResetFilter()
        {
            try
            {
                // Reset replaces the criteria with a fresh model and applies it at once, so the
                // popup closes and returns an empty filter.
                SearchCriteria = new TitleSearchModel();
                ApplyFilter();
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        private void ApplyFilter()
        {
            try
            {              
                // The criteria are cloned into a fresh model before sending, rather than passing
                // SearchCriteria itself.
                TitleSearchModel curFilter = new TitleSearchModel();
                SearchCriteria.Clone(ref curFilter);

                NavigationParameters navigationParameters = new NavigationParameters
                        {
                            { "SelectedFilters", curFilter }
                        };

                // Hands the filter back under the same key that OnNavigatedTo reads, so reopening
                // the popup shows the last applied filter.
                GoBackAsync(navigationParameters);
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }
    }
}
