namespace Lorrorix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using RennoTra.Common;
    using RennoTra.Common.Extensions;
    using RennoTra.Common.Models;
    using Akavache;
    using Lorrorix.Events;
    using Lorrorix.Extensions;
    using Lorrorix.Services;
    using Newtonsoft.Json;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Navigation;
    using RennoTra.Core;
    using Prism.Commands;

    /// <summary>
    /// Settings view model.
    /// </summary>
    public class SettingsViewModel : ChildBaseViewModel
    {
        private bool _refreshTitles;
        private SubscriptionToken _token;
        private string _from;
        private string _downloadDirectory;
        private bool _isLoggedIn;
        private SelectableDto _selectedUrl;
        private LanguageModel _selectedSubtitleLanguage;
        private bool _isSoundEnabled;
        private bool _showOnStartUp;
        private bool _showDisclaimerPopup;
        private bool _doRefresh;
        private UserProfileModel _accInfo;
        private SelectableDto _selectedAppLanguage;
        private bool _isPinSet;
        private bool _showMemberSubscriptionAlertDialog;
        private bool _isNotificationSoundEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        /// <param name="navigation">Navigation.</param>
        /// <param name="eventAggregator">EventAggregator.</param>
        /// <param name="apipService">ApipService.</param>
        public SettingsViewModel(INavigationService navigation, IEventAggregator eventAggregator, IApipService apipService, ISecureBlobCache cacheSecure)
            : base(navigation, eventAggregator)
        {
            _apipService = apipService;
            _cacheSecure = cacheSecure;
            InitCommands();
            SetResources();
        }

        /// <summary>
        /// Gets the languages.
        /// </summary>
        /// <value>The languages.</value>
        public ObservableCollection<LanguageModel> Languages { get; } = new ObservableCollection<LanguageModel>();

        /// <summary>
        /// Gets the urls.
        /// </summary>
        /// <value>The urls.</value>
        public ObservableCollection<ApiModel> Urls { get; } = new ObservableCollection<ApiModel>();

        /// <summary>
        /// Gets the countries.
        /// </summary>
        /// <value>The countries.</value>
        public ObservableCollection<SelectableDto> Countries { get; } = new ObservableCollection<SelectableDto>(AppCommon.GetLanguageRegions());

        /// <summary>
        /// Gets or sets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { SetProperty(ref _isLoggedIn, value); }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version => GetRunningVersion();

        /// <summary>
        /// Gets or sets a value indicating whether this instance is url changed.
        /// </summary>
        /// <value><c>true</c> if this instance is url changed; otherwise, <c>false</c>.</value>
        public bool IsUrlChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is pin set.
        /// </summary>
        /// <value><c>true</c> if this instance is pin set; otherwise, <c>false</c>.</value>
        public bool IsPinSet
        {
            get { return _isPinSet; }
            set { SetProperty(ref _isPinSet, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show member subscription alert dialog.
        /// </summary>
        /// <value><c>true</c> if this instance is show member subscription alert dialog; otherwise, <c>false</c>.</value>
        public bool ShowMemberSubscriptionAlertDialog
        {
            get { return _showMemberSubscriptionAlertDialog; }
            set { SetProperty(ref _showMemberSubscriptionAlertDialog, value); }
        }

        /// <summary>
        /// Gets or sets the select language.
        /// </summary>
        /// <value>The select language.</value>
        public DelegateCommand<object> SelectLanguage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show on start up.
        /// </summary>
        /// <value><c>true</c> if this instance is show on start up; otherwise, <c>false</c>.</value>
        public bool ShowOnStartUp
        {
            get => _showOnStartUp;
            set => SetProperty(ref _showOnStartUp, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sound enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is sound enabled; otherwise, <c>false</c>.</value>
        public bool IsSoundEnabled
        {
            get => _isSoundEnabled;
            set => SetProperty(ref _isSoundEnabled, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is notification sound enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is notification sound enabled; otherwise, <c>false</c>.</value>
        public bool IsNotificationSoundEnabled
        {
            get => _isNotificationSoundEnabled;
            set => SetProperty(ref _isNotificationSoundEnabled, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show disclaimer popup.
        /// </summary>
        /// <value><c>true</c> if this instance is show disclaimer popup; otherwise, <c>false</c>.</value>
        public bool ShowDisclaimerPopup
        {
            get => _showDisclaimerPopup;
            set => SetProperty(ref _showDisclaimerPopup, value);
        }

        /// <summary>
        /// Gets or sets the download directory.
        /// </summary>
        /// <value>The download directory.</value>
        public string DownloadDirectory
        {
            get => _downloadDirectory;
            set => SetProperty(ref _downloadDirectory, value);
        }

        /// <summary>
        /// Gets or sets the add endpoint URL command.
        /// </summary>
        /// <value>The add endpoint URL command.</value>
        public DelegateCommand AddEndpointUrlCommand { get; set; }

        /// <summary>
        /// Gets or sets the select primary source endpoint command.
        /// </summary>
        /// <value>The select primary source endpoint command.</value>
        public DelegateCommand<ApiModel> SelectPrimarySourceEndpointCommand { get; set; }

        /// <summary>
        /// Gets or sets the initiate endpoint edit command.
        /// </summary>
        /// <value>The initiate endpoint edit command.</value>
        public DelegateCommand<ApiModel> InitiateEndpointEditCommand { get; set; }

        /// <summary>
        /// Gets or sets the save endpoint edit command.
        /// </summary>
        /// <value>The save endpoint edit command.</value>
        public DelegateCommand<ApiModel> SaveEndpointEditCommand { get; set; }

        /// <summary>
        /// Gets or sets the delete endpoint command.
        /// </summary>
        /// <value>The delete endpoint command.</value>
        public DelegateCommand<ApiModel> DeleteEndpointCommand { get; set; }

        /// <summary>
        /// Gets or sets the selected URL.
        /// </summary>
        /// <value>The selected URL.</value>
        public SelectableDto SelectedUrl
        {
            get => _selectedUrl;
            // Selection is exclusive: every entry in Urls is cleared before the new one is marked.
            // Setting null leaves the existing flags as they are.
            set
            {
                if (value != null)
                {
                    foreach (ApiModel url in Urls)
                    {
                        url.IsSelected = false;
                    }

                    value.IsSelected = true;
                }

                SetProperty(ref _selectedUrl, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected subtitle language.
        /// </summary>
        /// <value>The selected subtitle language.</value>
        public LanguageModel SelectedSubtitleLanguage
        {
            get => _selectedSubtitleLanguage;
            set => SetProperty(ref _selectedSubtitleLanguage, value);
        }

        /// <summary>
        /// Gets or sets the selected application language.
        /// </summary>
        /// <value>The selected application language.</value>
        public SelectableDto SelectedAppLanguage
        {
            get => _selectedAppLanguage;
            set => SetProperty(ref _selectedAppLanguage, value);
        }

        /// <summary>
        /// Gets or sets the close disclaimer popup command.
        /// </summary>
        /// <value>The close disclaimer popup command.</value>
        public DelegateCommand CloseDisclaimerPopupCommand { get; set; }

        /// <summary>
        /// Gets or sets the account info.
        /// </summary>
        /// <value>The account info.</value>
        public UserProfileModel AccInfo
        {
            get => _accInfo;
            set => SetProperty(ref _accInfo, value);
        }

        /// <summary>
        /// Gets or sets the refresh account command.
        /// </summary>
        /// <value>The refresh account command.</value>
        public DelegateCommand RefreshAccountCommand { get; set; }

        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        /// <value>The login.</value>
        public DelegateCommand Login { get; set; }

        /// <summary>
        /// Gets or sets the reset settings command.
        /// </summary>
        /// <value>The reset settings command.</value>
        public DelegateCommand ResetSettingsCommand { get; set; }

        /// <summary>
        /// Gets or sets the log out.
        /// </summary>
        /// <value>The log out.</value>
        public DelegateCommand LogOut { get; set; }

        /// <summary>
        /// Gets or sets the save pin command.
        /// </summary>
        /// <value>The save pin command.</value>
        public DelegateCommand<string> SavePinCommand { get; set; }

        /// <summary>
        /// Gets or sets the remove pin command.
        /// </summary>
        /// <value>The remove pin command.</value>
        public DelegateCommand RemovePinCommand { get; set; }

        /// <summary>
        /// Gets or sets the go back.
        /// </summary>
        /// <value>The go back.</value>
        public DelegateCommand GoBack { get; set; }

        /// <summary>
        /// Gets or sets the select download folder.
        /// </summary>
        /// <value>The select download folder.</value>
        public DelegateCommand SelectDownloadFolder { get; set; }

        /// <summary>
        /// Gets or sets the member subscription command.
        /// </summary>
        /// <value>The member subscription command.</value>
        public DelegateCommand MemberSubscriptionCommand { get; set; }

        /// <summary>
        /// Gets or sets the close member subscription dialog command.
        /// </summary>
        /// <value>The close member subscription dialog command.</value>
        public DelegateCommand CloseMemberSubscriptionDialogCommand { get; set; }

        /// <summary>
        /// Gets or sets the toggle sound command.
        /// </summary>
        /// <value>The toggle sound command.</value>
        public DelegateCommand ToggleSoundCommand { get; set; }

        /// <summary>
        /// Inits the commands.
        /// </summary>
        public override void InitCommands()
        {
            SelectLanguage = new DelegateCommand<object>(ExecuteSelectLanguage);
            ToggleSoundCommand = new DelegateCommand(ToggleSound);
            AddEndpointUrlCommand = new DelegateCommand(AddEndpointUrl);
            DeleteEndpointCommand = new DelegateCommand<ApiModel>(DeleteEndpointUrl);
            InitiateEndpointEditCommand = new DelegateCommand<ApiModel>(InitiateEndpointEdit);
            SaveEndpointEditCommand = new DelegateCommand<ApiModel>(SaveEndpointEdit);
            SelectPrimarySourceEndpointCommand = new DelegateCommand<ApiModel>(SelectPrimarySourceEndpoint);
            CloseDisclaimerPopupCommand = new DelegateCommand(() =>
            {
                ShowDisclaimerPopup = false;
            });
            RefreshAccountCommand = new DelegateCommand(async () => { await RefreshAccount(true); });
            Login = new DelegateCommand(() => { _eventAggregator?.GetEvent<InitiateLoginEvent>()?.Publish(); });
            LogOut = new DelegateCommand(ExecuteLogOut);
            ResetSettingsCommand = new DelegateCommand(ResetSettings);
            SavePinCommand = new DelegateCommand<string>(SavePin);
            RemovePinCommand = new DelegateCommand(RemovePin);
            MemberSubscriptionCommand = new DelegateCommand(ExecuteSubscribe);
            CloseMemberSubscriptionDialogCommand = new DelegateCommand(() => { ShowMemberSubscriptionAlertDialog = false; });
        }

        /// <summary>
        /// Sets the resources.
        /// </summary>
        public override void SetResources()
        {
            base.SetResources();
        }

        /// <summary>
        /// Called when [navigated to].
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <returns>The navigated to.</returns>
        public override async Task OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                IsLoading = true;
                ShowTitleBar = true;
                Title = GetResource("Settings");
                _apipService = App.Instance.Container.Resolve<IApipService>();
                await Task.Run(() =>
                {
                });
                
                // Both loads finish before IsLoading is set back to false below.
                await SetSettings();
                await SetUrls();

                // The handler is attached only here, so the loaded values and property changes made
                // before navigation are not written to the cache.
                PropertyChanged += SettingViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Called when [recurring navigated to].
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <returns>The recurring navigated to.</returns>
        public override async Task OnRecurringNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                // On a repeat visit, only the page header and the baseline are refreshed. The
                // lists are not loaded again.
                Title = GetResource("Settings");
                ShowTitleBar = true;
                ShowFilter = false;
                ShowRefresh = false;
                //Set current selected swipe endpoint once we "recurring navigated to"
                //to enable determination of url change on nav "from" Settings page
                SetCurrentSwipeUrl();
                await Task.Run(() =>
                {
                });
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Called when [navigated from].
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public override async void OnNavigatedFrom(NavigationParameters parameters)
        {
            // With no selected entry, or only default entries, the app falls back to the built-in
            // catalog. A refresh is flagged only if the baseline was something else.
            if (!Urls.Any(u => u.IsSelected) || !Urls.Any(u => !u.IsDefault))
            {
                App.SwipeBaseUrl = "http://default-catalog.example";
                setRefreshFlag = App.SwipeBaseUrl != currentSelectedUrl;
            }
            // The flag is set only when the chosen source differs from the baseline. Dropping
            // these cached entries makes genres and country lists load again from the new source.
            if (setRefreshFlag)
            {
                // Invalidate Genres so that we can refresh it based on the new enpoint URL selected
                await _cacheSecure.Invalidate("Genres");
                await _cacheSecure.Invalidate("CountriesMakers");
                App.SelectedCategory = null;
            }

            // Both list refresh flags follow the same decision, so actors and titles reload
            // together.
            App.RefreshActorsList = App.RefreshTitlesList = setRefreshFlag;

            base.OnNavigatedFrom(parameters);
        }

        string currentSelectedUrl = string.Empty;
        bool setRefreshFlag;
        IApipService _apipService;
        ISecureBlobCache _cacheSecure;

        /// <summary>
        /// Reloads the language list and the saved selections from the secure cache. Any failure is
        /// logged, and the settings already on screen are kept.
        /// </summary>
        async Task SetSettings()
        {
            try
            { 
                _doRefresh = false;
                Languages.Clear();
                // The cached Languages JSON is unwrapped from its Data field and listed by name.
                // If the entry is missing, the list stays empty and the rest still loads.
                foreach (LanguageModel lang in (JsonConvert.DeserializeObject<LanguageResponse>(await _cacheSecure.GetSetting("Languages") ?? "{}").Data ?? new List<LanguageModel>()).OrderBy(l => l.LanguageName))
                {
                    Languages.Add(lang);
                }

                string code = await _cacheSecure.GetSetting("Language");
                string subCode = await _cacheSecure.GetSetting("SubLanguage");
                // Codes are matched case-insensitively. An unknown code gives a null selection,
                // and the change handler ignores null.
                SelectedSubtitleLanguage = Languages.FirstOrDefault(p => p.LanguageCode.Equals(subCode, StringComparison.OrdinalIgnoreCase));
                SelectedAppLanguage = Countries.FirstOrDefault(c => c.Data.Equals(code, StringComparison.OrdinalIgnoreCase));

                try
                {
                    // If EnableSound is missing or is not a boolean string, Convert.ToBoolean
                    // throws. Sound then defaults to on, and that value is written back so later
                    // reads succeed.
                    IsSoundEnabled = Convert.ToBoolean(await _cacheSecure.GetSetting("EnableSound"));
                }
                catch (Exception e)
                {
                    IsSoundEnabled = true;
                    await _cacheSecure.SaveSetting("EnableSound", IsSoundEnabled);
                }

                _apipService = App.Instance.Container.Resolve<IApipService>();
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Fills Urls from the cached list and always shows at least two entries, so there is one
        /// slot to edit next to the current source.
        /// </summary>
        async Task SetUrls()
        {
            try
            {
                Urls.Clear();
                List<ApiModel> lstUrls = null;

                string settingUrl = await _cacheSecure.GetSetting("Urls");
                if (!string.IsNullOrWhiteSpace(settingUrl))
                {
                    lstUrls = JsonConvert.DeserializeObject<List<ApiModel>>(settingUrl);
                }

                if (lstUrls == null || lstUrls.Count == 0)
                {
                    // When nothing is cached, two blank, non-default entries are made, and the
                    // first one starts out selected.
                    lstUrls ??= new List<ApiModel>
                    {
                        new ApiModel(string.Empty, "#2e3133", "#F1F1F1", false, false) {IsSelected = true},
                        new ApiModel(string.Empty, "#2e3133", "#F1F1F1", false, false)
                    };
                }
                else if (lstUrls.Count == 1)
                {
                    // A single cached entry gets a blank second entry so the list keeps its
                    // two-row shape.
                    lstUrls.Add(new ApiModel(string.Empty, "#2e3133", "#F1F1F1", false, false));
                }

                foreach (ApiModel url in lstUrls)
                {
                    Urls.Add(url);
                }

                // This prefers the entry saved as selected and falls back to the first non-default
                // one. The setter then clears every other IsSelected flag.
                SelectedUrl = Urls.FirstOrDefault(p => p.IsSelected) ?? Urls.FirstOrDefault(u => !u.IsDefault);
                // The loaded URL becomes the baseline that later selections are compared against
                // to decide whether lists must be refreshed.
                SetCurrentSwipeUrl();
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Saves each setting as soon as its bound property changes. Properties not listed here are
        /// not saved.
        /// </summary>
        async void SettingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ShowOnStartUp))
            {
                await _cacheSecure.SaveSetting("LoadOnStartup", ShowOnStartUp);
            }
            else if (e.PropertyName == nameof(IsSoundEnabled))
            {
                await _cacheSecure.SaveSetting("EnableSound", IsSoundEnabled);
            }
            else if (e.PropertyName == nameof(IsNotificationSoundEnabled))
            {
                await _cacheSecure.SaveSetting("EnableNotificationSound", IsNotificationSoundEnabled);
            }
            else if (e.PropertyName == nameof(SelectedUrl))
            {
                if (SelectedUrl != null)
                {
                    string url = App.UrlAppSettings.FirstOrDefault(p => !string.IsNullOrWhiteSpace(SelectedUrl.Data) && SelectedUrl.Data.Trim().Equals(p.MainUrl?.Trim(), StringComparison.OrdinalIgnoreCase))?.AllowedUrl.Trim('/');
                    await _cacheSecure.SaveSetting("Url", url);
                }
            }
            else if (e.PropertyName == nameof(SelectedSubtitleLanguage))
            {
                if (SelectedSubtitleLanguage != null)
                {
                    // The app-wide subtitle code is updated before saving, so playback uses it
                    // even if the save fails.
                    App.SubtitleLanguage = SelectedSubtitleLanguage.LanguageCode;
                    await _cacheSecure.SaveSetting("SubLanguage", App.SubtitleLanguage);
                }
            }
            else if (e.PropertyName == nameof(SelectedAppLanguage))
            {
                if (SelectedAppLanguage != null)
                {
                    // The entry is looked up again by its Data value so that the Countries item is
                    // passed on, not the bound object.
                    var lang = Countries.FirstOrDefault(c => c.Data == SelectedAppLanguage.Data);
                    ExecuteSelectLanguage(lang);
                }
            }
        }

        async void ToggleSound()
        {
            try
            {
                // Once the change handler is attached, this setter also triggers a save, so the
                // value may be written twice. The result is the same.
                IsSoundEnabled = !IsSoundEnabled;
                await _cacheSecure.SaveSetting("EnableSound", IsSoundEnabled);
            }
            catch (Exception e)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + e.Message, e);
            }
        }

        /// <summary>
        /// Only one entry is editable at a time. Default entries can never be edited.
        /// </summary>
        void InitiateEndpointEdit(ApiModel model)
        {
            if (model == null || model.IsDefault)
            {
                return;
            }

            foreach (var item in Urls)
            {
                item.IsInEditMode = false;
            }

            model.IsInEditMode = true;
        }

        async void SaveEndpointEdit(ApiModel model)
        {
            if (model == null || model.IsDefault)
            {
                return;
            }

            model.IsInEditMode = false;
            // If at most one non-default entry is selected, the saved entry becomes the only
            // selected one. This way, editing a URL also makes it the active source.
            if (Urls.Count(u => u.IsSelected && !u.IsDefault) <= 1)
            {
                foreach (ApiModel apiModel in Urls)
                {
                    apiModel.IsSelected = false;
                }

                SelectedUrl = model;
            }

            if (model.IsSelected)
            {
                // Both sides are trimmed and compared case-insensitively. An unknown URL gives a
                // null base URL.
                string url = App.UrlAppSettings.FirstOrDefault(p => !string.IsNullOrWhiteSpace(model.Data) && model.Data.Trim().Equals(p.MainUrl?.Trim(), StringComparison.OrdinalIgnoreCase))?.AllowedUrl?.Trim('/');

                App.SwipeBaseUrl = url;
                // Refresh is flagged only when the edited URL differs from the baseline taken on
                // entry.
                setRefreshFlag = !string.Equals(currentSelectedUrl, model.Data?.Trim(), StringComparison.OrdinalIgnoreCase);
                await _cacheSecure.SaveSetting("Url", url);
            }

            // The whole list is written after every edit, so the cache always matches what is on
            // screen.
            await _cacheSecure.SaveSetting("Urls", JsonConvert.SerializeObject(Urls));
        }

        async void SelectPrimarySourceEndpoint(ApiModel model)
        {
            if (model == null || model.IsDefault)
            {
                return;
            }

            foreach (ApiModel apiModel in Urls)
            {
                apiModel.IsSelected = false;
            }

            // The flags are set here before SelectedUrl is assigned, so the change handler sees a
            // consistent selection.
            model.IsSelected = true;
            var url = App.UrlAppSettings.FirstOrDefault(p => !string.IsNullOrWhiteSpace(model.Data) && model.Data.Trim().Equals(p.MainUrl?.Trim(), StringComparison.OrdinalIgnoreCase))?.AllowedUrl?.Trim('/');

            App.SwipeBaseUrl = url;
            SelectedUrl = model;
            setRefreshFlag = !string.Equals(currentSelectedUrl, model.Data?.Trim(), StringComparison.OrdinalIgnoreCase);
            await _cacheSecure.SaveSetting("Url", url);
            var urls = JsonConvert.SerializeObject(Urls);
            await _cacheSecure.SaveSetting("Urls", urls);
            // Marks the selection as changed in this visit. SetSettings resets the flag.
            _doRefresh = true;
        }
        
        async void DeleteEndpointUrl(ApiModel model)
        {
            // The last remaining entry cannot be deleted, so the list never becomes empty.
            if (model == null || Urls.Count == 1)
            {
                return;
            }

            Urls.Remove(model);
            // Deleting the active source moves the selection, the base URL and the refresh flag to
            // the first non-default entry. If there is none, the default catalog is used.
            if (model.IsSelected)
            {
                SelectedUrl = Urls.FirstOrDefault(u => !u.IsDefault);
                App.SwipeBaseUrl = App.UrlAppSettings.FirstOrDefault(p => !string.IsNullOrWhiteSpace(SelectedUrl?.Data) && SelectedUrl.Data.Trim().Equals(p.MainUrl?.Trim(), StringComparison.OrdinalIgnoreCase))?.AllowedUrl?.Trim('/');
                setRefreshFlag = !string.Equals(currentSelectedUrl, SelectedUrl?.Data?.Trim(), StringComparison.OrdinalIgnoreCase);
            }

            if (SelectedUrl == null)
            {
                App.SwipeBaseUrl = "http://default-catalog.example";
            }

            await _cacheSecure.SaveSetting("Urls", JsonConvert.SerializeObject(Urls));
        }

        async void AddEndpointUrl()
        {
            // If the last entry is still blank, it is opened for editing instead of adding another
            // empty row.
            if (Urls?.Count > 0 && string.IsNullOrWhiteSpace(Urls.Last().Data))
            {
                InitiateEndpointEdit(Urls.Last());
                return;
            }

            // New entries are blank and are built with the final constructor argument set to true,
            // unlike the padding entries.
            Urls.Add(new ApiModel(string.Empty, "#2e3133", "#F1F1F1", false, true));
            await _cacheSecure.SaveSetting("Urls", JsonConvert.SerializeObject(Urls));
        }

        async void ExecuteSelectLanguage(object lang)
        {
            if (lang is SelectableDto dto)
            {
                App.Language = dto.Data;
                await _cacheSecure.SaveSetting("Language", dto.Data);

                // The culture is switched before Title is read again, so the title appears in the
                // new language.
                App.SelectCulture(dto.Data);
                Title = GetResource("Settings");
                base.RaisePropertyChanged(nameof(Title));

                _refreshTitles = true;
            }
        }

        /// <summary>
        /// Each item is replaced rather than changed in place. The collection then raises a replace
        /// notification, so bound views redraw the selection state.
        /// </summary>
        void UpdateCountry(string code)
        {
            for (int i = 0; i < Countries.Count; i++)
            {
                SelectableDto c = Countries[i];

                if (c.Data == code)
                {
                    Countries[i] = new SelectableDto { Data = code, Name = c.Name, IsSelected = true, Image = c.Image };
                }
                else
                {
                    Countries[i] = new SelectableDto { Image = c.Image, Data = c.Data, Name = c.Name, IsSelected = false };
                }
            }
        }

        void ExecuteSubscribe()
        {
            Xamarin.Forms.Device.OpenUri(new Uri(AppConstant.BaseUrl + AppConstant.MemberSubscribeUrl));
        }

        async void ExecuteLogOut()
        {
            await App.Logout();

            IsLoggedIn = false;
        }

        /// <summary>
        /// Fetches the profile. Login state follows only whether a profile came back: a null result
        /// logs the user out in the UI. Errors are swallowed and the previous state is kept.
        /// </summary>
        async Task RefreshAccount(bool validateAccount = true)
        {
            try
            {
                IsLoading = true;
                AccInfo = await _apipService?.GetProfile();
                base.RaisePropertyChanged(nameof(AccInfo));

                IsLoggedIn = AccInfo != null;
            }
            catch
            {
                // ignored
            }
            finally
            {
                IsLoading = false;
            }
        }

        string GetRunningVersion()
        {
            try
            {
                var ver = GetType().Assembly.GetName().Version;
                return $"v0{ver.Major}.{ver.Minor}";
            }
            catch (Exception ex) { }
            return null;
        }

        async void ResetSettings()
        {
            // Clearing the cache first makes the reload fall back to defaults, such as sound on.
            await _cacheSecure.Reset();
            await SetSettings();
        }

        /// <summary>
        /// Setting a PIN requires a logged-in account with at least one day of subscription left.
        /// Otherwise it starts login or shows the subscription dialog, and no PIN is stored.
        /// </summary>
        async void SavePin(string pin)
        {
            if (!App.IsLoggedIn)
            {
                _eventAggregator?.GetEvent<InitiateLoginEvent>()?.Publish();
                return;
            }

            if (App.Account.SubExpiryDays < 1)
            {
                ShowMemberSubscriptionAlertDialog = true;
                return;
            }

            // The old value is removed before the new one is written, so only one AppPin entry
            // exists.
            await _cacheSecure.Invalidate("AppPin");
            await _cacheSecure.InsertObject("AppPin", pin);
            IsPinSet = true;
        }

        async void RemovePin()
        {
            await _cacheSecure.Invalidate("AppPin");
            // An empty string tells listeners that no PIN is set now.
            _eventAggregator.GetEvent<SetPinValueEvent>()?.Publish(string.Empty);
            IsPinSet = false;
        }

        /// <summary>
        /// Records the URL shown when the page opens and clears the refresh flag, so later changes
        /// can be detected by comparison.
        /// </summary>
        void SetCurrentSwipeUrl()
        {
            currentSelectedUrl = SelectedUrl?.Data?.Trim();
            setRefreshFlag = false;

            // A blank selection is treated as the built-in catalog, but only when the app has a
            // base URL configured.
            if (string.IsNullOrWhiteSpace(currentSelectedUrl) && App.HasSwipeBaseUrl)
            {
                //if endpoint url was not supplied in settings, use the default endpoint url.
                currentSelectedUrl = "http://default-catalog.example";
            }
        }
    }
}
