using System.Net.Http;
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    /// <summary>
    /// Base of the services that call the app's admin API.
    /// </summary>
    public class BaseService
    {
        protected readonly IPlayerService _playerService;

        public BaseService(IPlayerService playerService)
        {
            _playerService = playerService;
        }

        protected Task<HttpResponseMessage> ExecuteGetBase(HttpClient client, string url)
        {
            return client.GetAsync(url);
        }
    }
}
