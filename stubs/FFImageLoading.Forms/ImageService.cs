// Stand-in for FFImageLoading's ImageService: it keeps the configuration it is given; the stand-in downloads nothing itself.
using System.Net.Http;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        private Config.Configuration _configuration;

        public void Initialize(Config.Configuration configuration)
        {
            _configuration = configuration;
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; }
    }
}
