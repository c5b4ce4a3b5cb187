/*
 * Holds the per-page state that the detail carousel binds, with each settable property raising
 * PropertyChanged only when its value changes. EnableStreaming and ShowAllActorsLink are computed
 * values, so the Detail and AllActors setters raise them as well. Only replacing the object
 * refreshes them; changing fields inside an existing Detail or list does not.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RennoTra.Core;
using Xamarin.Forms;

namespace Lorrorix.Models
{
    /// <summary>
    /// One page of the title detail carousel: the list's title, its detail once loaded, and what
    /// the page shows of them. Actors holds the first few of AllActors.
    /// </summary>
    public class TitleDetailModel : ObservableModel
    {
        private MovieDetailModel _detail;
        private bool _hasTrailer, _canPlayTrailer, _hasDescriptionLoaded, _showDuration, _hasCast, _isCastLoading;
        private string _description, _genre, _duration;
        private ImageSource _backgroundUrl;
        private List<ActorModel> _allActors;

        public MovieDataModel Movie { get; set; }

        public MovieDetailModel Detail
        {
            get => _detail;
            set
            {
                if (SetProperty(ref _detail, value))
                    OnPropertyChanged(nameof(EnableStreaming));
            }
        }

        /// <summary>
        /// True when any of the three stream addresses is non-blank; a null Detail gives false.
        /// </summary>
        public bool EnableStreaming => !string.IsNullOrWhiteSpace(Detail?.WasabiUrl1) || !string.IsNullOrWhiteSpace(Detail?.WasabiUrl2) || !string.IsNullOrWhiteSpace(Detail?.OrgUrl);

        public bool HasTrailer { get => _hasTrailer; set => SetProperty(ref _hasTrailer, value); }

        public bool CanPlayTrailer { get => _canPlayTrailer; set => SetProperty(ref _canPlayTrailer, value); }

        public string Description { get => _description; set => SetProperty(ref _description, value); }

        public bool HasDescriptionLoaded { get => _hasDescriptionLoaded; set => SetProperty(ref _hasDescriptionLoaded, value); }

        public string Genre { get => _genre; set => SetProperty(ref _genre, value); }

        public ImageSource BackgroundUrl { get => _backgroundUrl; set => SetProperty(ref _backgroundUrl, value); }

        public bool ShowDuration { get => _showDuration; set => SetProperty(ref _showDuration, value); }

        public string Duration { get => _duration; set => SetProperty(ref _duration, value); }

        public bool HasCast { get => _hasCast; set => SetProperty(ref _hasCast, value); }

        public bool IsCastLoading { get => _isCastLoading; set => SetProperty(ref _isCastLoading, value); }

        public List<ActorModel> AllActors
        {
            get => _allActors;
            set
            {
                // ShowAllActorsLink depends on this list, so it is raised whenever the list is
                // replaced.
                if (SetProperty(ref _allActors, value))
                    OnPropertyChanged(nameof(ShowAllActorsLink));
            }
        }

        /// <summary>
        /// Filled separately from AllActors; setting AllActors leaves this collection unchanged.
        /// </summary>
        public ObservableCollection<ActorModel> Actors { get; } = new ObservableCollection<ActorModel>();

        /// <summary>
        /// A null AllActors makes the lifted comparison false, so the link stays hidden until the
        /// loaded actors outnumber DETAIL_MAX_ACTORS.
        /// </summary>
        public bool ShowAllActorsLink => AllActors?.Count > TitleConstant.DETAIL_MAX_ACTORS;
    }
}
