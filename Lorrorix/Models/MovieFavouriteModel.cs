using System;

namespace Lorrorix.Models
{
    /// <summary>
    /// A favourite as the cache keeps it: the title, the endpoint it came from and when it was added.
    /// </summary>
    public class MovieFavouriteModel
    {
        public string Id { get; set; }

        public MovieDataModel Movie { get; set; }

        public string Endpoint { get; set; }

        public DateTime CreatedOn { get; set; }
    }
}
