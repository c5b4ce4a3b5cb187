using System;
using System.ComponentModel;
using System.Reflection;
using RennoTra.Common.Extensions;
using Lorrorix.Common;
using Lorrorix.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;

namespace Lorrorix.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        #region Fields

        private string _email;
        private string _password;
        private bool _canLogin;

        private readonly IApipService _apipService;

        #endregion

        #region Properties

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>
        /// Computed with no backing storage, so views learn of changes only through the explicit
        /// RaisePropertyChanged calls in this class.
        /// </summary>
        public bool CanLogin => !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(Password);

        public DelegateCommand LoginCommand { get; set; }

        #endregion

        #region Constructor

        public LoginPageViewModel(INavigationService navigation, IApipService authService) : base(navigation, null, null)
        {
            Title = "Login";
            _apipService = authService;

            InitCommands();
        }

        #endregion

        #region Event Handler

        public override void InitCommands()
        {
            base.InitCommands();

            LoginCommand = new DelegateCommand(Login);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                // Raised once on arrival so any bound button state matches the current field
                // values before editing starts.
                RaisePropertyChanged(nameof(CanLogin));
                PropertyChanged += LoginPageViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
        }

        private void LoginPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Email and Password trigger a new CanLogin notification. The CanLogin
            // notification also reaches this handler but matches neither name, so it does not
            // loop.
            if (e.PropertyName.Equals(nameof(Email)) || e.PropertyName.Equals(nameof(Password)))
            {
                RaisePropertyChanged(nameof(CanLogin));
            } 
        }

        #endregion

        #region Methods

        private async void Login()
        {
            // Login is async void and can be invoked again while awaiting, so busy or incomplete
            // input returns at once.
            if (IsBusy || !CanLogin)
            {
                return;
            }

            try
            {
                IsBusy = true;

                var response = await _apipService.Login(Email, Password);

                if (response == null)
                {
                    ShowToast("Authentication failed!", Lorrorix.Common.ToastLengthType.Long);

                    return;
                }

                // Admin status is read from App.Account rather than from the response object.
                if (App.Account?.IsAdmin == true)
                {
                    var eventAggregator = App.Instance.Container.Resolve<IEventAggregator>();
                    App.Connection.AttachChatEvents(eventAggregator);
                }

                await _navigation.NavigateAsync("app:///MainPage");
            }
            catch (Exception ex)
            {
                App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
            }
            finally
            {
                // Also runs after the early return on a failed login, so IsBusy is always cleared.
                IsBusy = false;
            }
        }

        #endregion

    }
}
