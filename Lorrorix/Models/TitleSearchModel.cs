namespace Lorrorix.Models
{
    /// <summary>
    /// The filters of the titles list. A person id restricts the list to that person's titles.
    /// </summary>
    public class TitleSearchModel
    {
        public string TitleSearchText { get; set; }

        public string ActorSearchText { get; set; }

        public string SelectedGenre { get; set; }

        public string SelectedCountry { get; set; }

        public bool ShowTopRated { get; set; }

        public bool ShowMostPopular { get; set; }

        public string PersonId { get; set; }

        public bool HasPersonId => !string.IsNullOrWhiteSpace(PersonId);
    }
}
