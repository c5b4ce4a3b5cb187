/*
 * Shows one title's actors. On forward navigation, the title detail passed under the "Title" key
 * sets the page title and fills Actors, and picking an actor returns to the root page with that
 * actor under the "Actor" key.
 */
using Lorrorix.Models;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Lorrorix.ViewModels
{
    public class TitleActorsPageViewModel : BaseViewModel
    {
        public DelegateCommand<ActorModel> GoToActorTitlesPageCommand { get; set; }
        public ObservableCollection<ActorModel> Actors { get; } = new ObservableCollection<ActorModel>();

        public TitleActorsPageViewModel(INavigationService navigation) : base(navigation)
        {
            InitCommands();
            SetResources();
        }

        public override void InitCommands()
        {
            BackCommand = new DelegateCommand(() => GoBackAsync());
            GoToActorTitlesPageCommand = new DelegateCommand<ActorModel>(GoToActorTitles);
        }

        public override void SetResources()
        {
            base.SetResources();
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                base.OnNavigatedTo(parameters);

                // Returning from a later page keeps the list already filled, so actors are not
                // added twice; the finally block still clears IsLoading.
                if (IsBackNavigated)
                    return;

                // A missing parameter, or one of another type, gives null here and the list stays
                // empty.
                var model = parameters["Title"] as TitleDetailModel;

                if (model != null)
                {
                    Title = model?.Movie?.Title;

                    if (model.AllActors?.Count > 0)
                    {
                        foreach (var actor in model.AllActors)
                        {
                            // Each add follows a short await, so actors appear one at a time and
                            // other queued work can run between them.
                            await Task.Delay(1);
                            Actors.Add(actor);
                        }
                    }
                }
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

        private async void GoToActorTitles(ActorModel model)
        {
            try
            {
                if (model == null)
                    return;

                var navigationParams = new NavigationParameters
                {
                    { "Actor", model }
                };

                // Goes back to the root rather than opening a new page, so the root page gets the
                // chosen actor in its navigation parameters.
                await _navigation.GoBackToRootAsync(navigationParams);
            }
            catch (Exception ex)
            {
                App.LogError(MethodBase.GetCurrentMethod().Name + ": " + ex.Message, ex);
            }
        }
    }
}
