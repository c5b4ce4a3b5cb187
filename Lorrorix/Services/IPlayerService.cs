/*
 * Fetches an API URL in blocking or async form, each reporting success as a bool.
 */
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    public interface IPlayerService
    {
        bool GetApiUrl();
        Task<bool> GetApiUrlAsync();
    }
}
