/*
 * Hosts the main tabbed page and swaps its child views by name, keeping its own back stack of view
 * names and their navigation parameters. Tab taps, navigation requests raised by the active child
 * view or by this view model, and back requests all end up in NavigateToInternalView, which
 * records each visit in navStack; HandleBack walks that stack in reverse. The current child view's
 * events keep the title, title bar and refresh button in step with that view. OnNavigatedTo loads
 * settings, subscribes to events and picks the first view; OnNavigatedFrom drops the interstitial
 * ad subscription.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorrorix.Common;
using Lorrorix.Models;
using RennoTra.Common.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Events;
using Lorrorix.Services;
using RennoTra.Common;
using System.Reflection;
using RennoTra.Core;
using Akavache;
using RennoTra.Common.Extensions;
using Xamarin.Forms;
using Lorrorix.Events;

namespace Lorrorix.ViewModels
{
	public class MainPageViewModel : BaseViewModel
	{
		#region -- Public properties --
		private BottomAction _activeAction;

		private string _currChildViewTitle;

		private IChildViewBase _currChildViewBase;

		private int _selectedTabIndex;

		private int _currentActiveAction;

		private bool _showRefresh;

		private bool _isRefreshEnabled;

		private readonly IApipService _apip;

		private readonly ISecureBlobCache _cacheSecure;

		/// <summary>
		/// True only when the Parameters property, not the argument passed to OnNavigatedTo,
		/// carries a child view name under "ChildViewNavigationKey".
		/// </summary>
		public bool HasChildViewNavigation
		{
			get => Parameters != null && Parameters.ContainsKey("ChildViewNavigationKey");
		}

		public int SelectedTabIndex
		{
			get => _selectedTabIndex;
			set
			{
				// The comparison is made before SetProperty, because after it the field always
				// equals value. A repeated index still goes through SetProperty but does not
				// switch views.
				bool sameIndex = value == _selectedTabIndex;
				SetProperty(ref _selectedTabIndex, value);
				if (sameIndex)
				{
					return;
				}

				SwitchView(AppCommon.NumToEnum<BottomAction>(value));
			}

		}


		public int CurrActiveAction
		{
			get => _currentActiveAction;
			set => SetProperty(ref _currentActiveAction, value);
		}
		public BottomAction ActiveAction
		{
			get => _activeAction;
			set => SetProperty(ref _activeAction, value);
		}

		public string CurrChildViewTitle
		{
			get => _currChildViewTitle;
			set => SetProperty(ref _currChildViewTitle, value);
		}

		/// <summary>
		/// Handlers are removed from the old child view before the field is replaced, so a view
		/// that is no longer shown cannot change the title or refresh state. The new view's title
		/// is copied at once, because its later ChildViewTitleUpdated events only report changes.
		/// </summary>
		public IChildViewBase CurrChildViewBase
		{
			get => _currChildViewBase;
			set
			{
				if (CurrChildViewBase != null)
				{
					CurrChildViewBase.ShowRefreshUpdated -= OnShowRefreshUpdated;
					CurrChildViewBase.ShowTitleBarUpdated -= OnShowTitleBarUpdated;
					CurrChildViewBase.IsRefreshEnableUpdated -= OnIsRefreshEnableUpdated;
					CurrChildViewBase.RootNavigationRequested -= RootNavigationFromChildViewRequested;
					CurrChildViewBase.ChildViewTitleUpdated -= ChildViewTitleUpdated;
				}

				_currChildViewBase = value;
				RaisePropertyChanged();

				if (CurrChildViewBase != null)
				{
					CurrChildViewBase.ShowRefreshUpdated += OnShowRefreshUpdated;
					CurrChildViewBase.ShowTitleBarUpdated += OnShowTitleBarUpdated;
					CurrChildViewBase.IsRefreshEnableUpdated += OnIsRefreshEnableUpdated;
					CurrChildViewBase.RootNavigationRequested += RootNavigationFromChildViewRequested;
					CurrChildViewBase.ChildViewTitleUpdated += ChildViewTitleUpdated;
					CurrChildViewTitle = CurrChildViewBase.Title;
				}

			}
		}

		public bool CanNavigate
		{
			get => _canNavigate;
			set => SetProperty(ref _canNavigate, value);
		}

		public bool ShowTitleBar
		{
			get => _showTitleBar;
			set => SetProperty(ref _showTitleBar, value);
		}

		public bool ShowRefresh
		{
			get => _showRefresh;
			set => SetProperty(ref _showRefresh, value);
		}

		public bool IsRefreshEnabled
		{
			get => _isRefreshEnabled;
			set => SetProperty(ref _isRefreshEnabled, value);
		}



		#endregion

		#region -- Public commands --
		public DelegateCommand NavigateToMessagePageCommand { get; set; }
		public DelegateCommand BottomActionCommand { get; set; }
		public DelegateCommand RefreshCommand { get; set; }
		#endregion

		/// <summary>
		/// Visited child views in order, most recent last, each paired with the parameters it was
		/// opened with; a name appears at most once once NavigateToInternalView has added it.
		/// </summary>
		private List<KeyValuePair<string, NavigationParameters>> navStack = new List<KeyValuePair<string, NavigationParameters>>();
		private bool _canNavigate = true;
		private bool _showTitleBar = true;

		#region -- Constructor --
		public MainPageViewModel(INavigationService navigation, IEventAggregator eventAggregator, IApipService apip, ISecureBlobCache cacheSecure) : base(navigation, eventAggregator)
		{
			_apip = apip;
			_cacheSecure = cacheSecure;
			InitCommands();
		}

		private void OnShowRefreshUpdated(object sender, bool e)
		{
			ShowRefresh = e;
		}

		private void OnShowTitleBarUpdated(object sender, bool e)
		{
			ShowTitleBar = e;
		}

		private void OnIsRefreshEnableUpdated(object sender, bool e)
		{
			IsRefreshEnabled = e;
		}

		#endregion


		public override void InitCommands()
		{
			base.InitCommands();

			// ObservesCanExecute ties the command's enabled state to CanNavigate, which
			// InvokeRefresh clears while a refresh runs.
			RefreshCommand = new DelegateCommand(InvokeRefresh).ObservesCanExecute(() => CanNavigate);
		}



		#region -- Overrides --
		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			try
			{
				if (App.SwipeBaseUrl == null)
				{
					// The swipe base URL is read only once; the API base URL below is read again
					// on every visit, and the encrypted default is used when no setting is cached.
					App.SwipeBaseUrl = await _cacheSecure.GetSetting("Url");
				}
				AppConstant.BaseUrl = await _cacheSecure.GetSetting("ApiUrl") ?? AppCommon.DecryptStream("NvXcNygfw1opEigV8Bpd85hVH+ic3u+aD5DRXa6FLM4=");
				if (App.UrlAppSettings.Count == 0)
				{
					await _apip.GetApiLookup();
				}
				App.ActiveVM = this;

				//Changes Title 
				_eventAggregator.GetEvent<ChangeTitleEvent>().Unsubscribe(ChangeTitle);
				_eventAggregator.GetEvent<ChangeTitleEvent>().Subscribe(ChangeTitle);

				_eventAggregator.GetEvent<Events.ShowInterstitialAdEvent>()?.Subscribe(ShowInterstitialAd);

				await Task.Run(() =>
				{
					return;
				});

				if (parameters != null)
				{
					try
					{
						parameters.GetNavigationMode();
					}
					catch { }
					// For a back navigation with no pending App.PassedPayload, an "Actor"
					// parameter sends the user to TitlesView unless that tab is already active.
					// Otherwise the back navigation is passed to listeners through
					// BackNavigatedEvent, and the RootNavigationRequested subscription at the end
					// of this method is skipped.
					if (IsBackNavigated && App.PassedPayload == null)
					{
						if (parameters.TryGetValue<ActorModel>("Actor", out ActorModel? validActor) && validActor != null && ActiveAction != BottomAction.TitlesView)
						{
							// ActiveAction is set before SelectedTabIndex, so SwitchView finds no
							// change and returns. That leaves the single navigation, with the
							// parameters, to the next call.
							ActiveAction = BottomAction.TitlesView;
							SelectedTabIndex = (int)ActiveAction;
							NavigateToInternalView(ActiveAction.ToString(), false, (NavigationParameters)parameters);
							return;
						}
						_eventAggregator?.GetEvent<BackNavigatedEvent>()?.Publish(parameters);
						return;
					}

					else if (HasChildViewNavigation && Parameters.TryGetValue("ChildViewNavigationKey", out string? childViewString))
					{
						await Task.Run(() =>
						{
							return;
						});
						// The requested child view is opened without adding it to navStack, and
						// the tab state follows only if the name matches a BottomAction value.
						NavigateToInternalView(childViewString, true, (NavigationParameters)parameters);
						if (Enum.TryParse(childViewString, out BottomAction action))
						{
							ActiveAction = action;
						}
					}


					else
					{
						await Task.Run(() =>
						{
							return;
						});
						NavigateToInternalView(ActiveAction.ToString());
					}
				}

				RootNavigationRequested -= RootNavigationFromBaseVMRequested;
				RootNavigationRequested += RootNavigationFromBaseVMRequested;
			}
			catch (Exception ex)
			{
				App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
			}
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);
			_eventAggregator.GetEvent<Events.ShowInterstitialAdEvent>()?.Unsubscribe(ShowInterstitialAd);
		}
		#endregion

		private void SwitchView(BottomAction newAction)
		{

			if (newAction == ActiveAction)
			{
				return;
			}

			ActiveAction = newAction;

			NavigateToInternalView(newAction.ToString());
		}

		private void ChangeTitle(string pageName)
		{
			Title = CurrChildViewTitle = pageName;

		}

		private void InvokeRefresh()
		{
			try
			{

				// Clearing CanNavigate disables RefreshCommand. The finally block turns it back on
				// once InvokeRefreshClick returns or throws.
				CanNavigate = false; //Disable multiple clicks!

				CurrChildViewBase?.InvokeRefreshClick();

			}
			catch (Exception ex)
			{
				App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
			}
			finally
			{
				CanNavigate = true;
			}
		}

		internal void NavigateToInternalView(string pageName, bool ignoreNavStackInsert = false, NavigationParameters? parameters = null)
		{
			try
			{
				// With the list "^^", the test below excludes only an empty name. "TitlesView",
				// for example, gives "^TitlesView^", which is not found, so it is stacked.
				string unstackedViews = "^^";
				Parameters = parameters;
				CurrChildViewName = pageName;

				// When the name is not in navStack, FirstOrDefault returns a default pair whose
				// Key is null, which the whitespace test filters out.
				KeyValuePair<string, NavigationParameters> currentNav = navStack.FirstOrDefault(t => t.Key == CurrChildViewName);
				// An earlier entry for the same view is removed and a new one appended, which
				// moves it to the top. For example, [TitlesView, B] becomes [B, TitlesView] after
				// opening TitlesView again. With ignoreNavStackInsert set, navStack is left as it
				// was.
				if (!ignoreNavStackInsert && !string.IsNullOrWhiteSpace(currentNav.Key))
				{
					navStack.Remove(currentNav);
				}

				if (!ignoreNavStackInsert && !unstackedViews.Contains("^" + CurrChildViewName + "^"))
				{
					navStack.Add(new KeyValuePair<string, NavigationParameters>(CurrChildViewName, Parameters));
				}
				return;

			}
			catch (Exception ex)
			{
				App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
			}
		}

		private void ChildViewTitleUpdated(object sender, string e)
		{
			CurrChildViewTitle = e;
		}

		private void RootNavigationFromBaseVMRequested(object sender, RootNavigationRequestedEventArgs e)
		{
			RootNavigationFromChildViewRequested(this, e);
		}


		private async void RootNavigationFromChildViewRequested(object sender, RootNavigationRequestedEventArgs e)
		{
			try
			{
				// NavigateWithService leaves the child-view system and uses Prism's page
				// navigation, so navStack is not touched.
				if (e.NavigateWithService)
				{
					await _navigation.NavigateAsync(e.PageName, e.Parameters);
					return;
				}

				// The current view's entry is dropped, unless it is the only one, so that back
				// does not return to it. SwitchView then stacks the new view as usual.
				if (e.IgnoreStackInsertation)
				{
					KeyValuePair<string, NavigationParameters> currentNav = navStack.FirstOrDefault(t => t.Key == CurrChildViewName);
					if (!string.IsNullOrEmpty(currentNav.Key) && navStack.Count > 1)
					{
						navStack.Remove(currentNav);
					}

					if (Enum.TryParse(e.PageName, out BottomAction action))
					{
						SwitchView(action);
						return;
					}
				}
				else
				{

					if (e.IsBackNavigation)
					{
						HandleBack();
					}
					else
					{
						// In this branch e.IgnoreStackInsertation is already false, so the flag
						// depends on the Parameters property holding an "IgnoreStackInsertation"
						// key.
						bool ignoreStackInsertation = (Parameters != null && Parameters.ContainsKey("IgnoreStackInsertation")) || e.IgnoreStackInsertation;
						if (Enum.TryParse(e.PageName, out BottomAction action))
						{
							ActiveAction = action;
							SelectedTabIndex = (int)action;

							if (e.Parameters == null)
							{
								NavigateToInternalView(e.PageName, ignoreStackInsertation);
							}
							else
							{
								NavigateToInternalView(e.PageName, ignoreStackInsertation, e.Parameters);
							}
						}

					}
				}
			}
			catch (Exception ex)
			{
				App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
			}
		}

		private void HandleBack()
		{
			try
			{
				KeyValuePair<string, NavigationParameters> currentNav = navStack.FirstOrDefault(t => t.Key == CurrChildViewName);
				// The current view's entry is removed only when another one remains, so the last
				// remaining entry is never dropped.
				if (!string.IsNullOrWhiteSpace(currentNav.Key) && navStack.Count > 1)
				{
					navStack.Remove(currentNav);
				}

				KeyValuePair<string, NavigationParameters> lastNav = navStack.LastOrDefault();

				// When nothing earlier is stacked, or the only entry is the current view, back
				// goes to the active child view model's BackCommand.
				if (string.IsNullOrEmpty(lastNav.Key) || (!string.IsNullOrEmpty(lastNav.Key) && CurrChildViewName.Equals(lastNav.Key)))
				{
					if (App.ActiveChildVM.BackCommand != null)
					{
						App.ActiveChildVM.BackCommand.Execute();
					}
				}
				else if (!CurrChildViewName.Equals("TitlesView") || navStack.Any())
				{
					// Going back to the previous entry reopens it with its stored parameters.
					// NavigateToInternalView then moves that entry to the top again.
					Parameters = lastNav.Value;
					NavigateToInternalView(lastNav.Key, false, lastNav.Value);
				}
			}
			catch (Exception ex)
			{
				App.LogError($"{MethodBase.GetCurrentMethod().Name}: {ex.Message}", ex);
			}
		}


		private void ShowInterstitialAd()
		{
			// The counter is tested before it is incremented, so the ad is shown on the first call
			// and on every sixth call after it, at counts 0, 6, 12 and so on.
			if (App.UserClicks % 6 == 0)
			{
				// Loading and showing the ad is posted to the main thread, because this handler
				// can be called from an event on another thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial("ca-app-pub-0000000000000000/0000000000");
					MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
				});
			}

			App.UserClicks += 1;
		}
	}
}
