/*
 * Newtonsoft.Json fills this model from the catalogue's JSON names, and the app adds its own state
 * on top. Properties that change while bound raise PropertyChanged through ObservableModel. Both
 * duration setters go through SetDuration, which also refreshes the derived PlayProgress and
 * HasPlayProgress.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Lorrorix.Models
{
    /// <summary>
    /// A title as the catalogue's lists give it, with what the app adds: favourite and recent
    /// state, play progress in milliseconds, the endpoint it came from, and ad slots (IsAd).
    /// </summary>
    public class MovieDataModel : ObservableModel
    {
        private string _wideThumbnailImage;
        private bool _isFavourite;
        private long _playedDuration;
        private long _totalPlayDuration;

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("start_year")]
        public int Startyear { get; set; }

        [JsonProperty("genre")]
        public List<string> Genre { get; set; }

        [JsonProperty("imdb_score")]
        public double ImdbScore { get; set; }

        [JsonProperty("imdb_id")]
        public string ImdbId { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }

        [JsonProperty("thumbnail_image")]
        public string ThumbnailImage { get; set; }

        [JsonProperty("wide_thumbnail_image")]
        public string WideThumbnailImage { get => _wideThumbnailImage; set => SetProperty(ref _wideThumbnailImage, value); }

        public string Endpoint { get; set; }

        public bool IsAd { get; set; }

        public bool IsFavourite { get => _isFavourite; set => SetProperty(ref _isFavourite, value); }

        public bool IsRecent { get; set; }

        public DateTime RecentCreatedOn { get; set; }

        public string PlayedByUrl { get; set; }

        public long PlayedDuration { get => _playedDuration; set => SetDuration(ref _playedDuration, value); }

        public long TotalPlayDuration { get => _totalPlayDuration; set => SetDuration(ref _totalPlayDuration, value); }

        /// <summary>
        /// Gives the fraction played, clamped to 1, or 0 when the total is unknown. For example,
        /// 30000 of 120000 ms gives 0.25 and 150000 of 120000 gives 1. Any played value over a
        /// total of 0 gives 0.
        /// </summary>
        public double PlayProgress => TotalPlayDuration > 0 ? Math.Min(1d, (double)PlayedDuration / TotalPlayDuration) : 0d;

        public bool HasPlayProgress => PlayProgress > 0;

        public bool ShowMovieRating => ImdbScore > 0;

        /// <summary>
        /// A score of 7 shows as "IMDb 7.0", using the current culture's decimal separator. When
        /// there is no score, the result is an empty string.
        /// </summary>
        public string ImdbScoreF => ShowMovieRating ? $"IMDb {ImdbScore:0.0}" : string.Empty;

        /// <summary>
        /// Opacity is used here rather than visibility, so a hidden rating and ad-slot content
        /// still keep their space in the layout.
        /// </summary>
        public double MovieRatingOpacity => ShowMovieRating ? 1d : 0d;

        public double NonAdContentOpacity => IsAd ? 0d : 1d;

        private void SetDuration(ref long field, long value, [CallerMemberName] string name = null)
        {
            // PlayProgress and HasPlayProgress are raised only when the duration value actually
            // changed.
            if (SetProperty(ref field, value, name))
            {
                OnPropertyChanged(nameof(PlayProgress));
                OnPropertyChanged(nameof(HasPlayProgress));
            }
        }
    }
}
