/*
 * Async contract for backend calls: API lookup, device registration, login and token checks,
 * profile fetch, balance deduction, version and update info, current rates, and reporting a
 * download as raw JSON.
 */
using RennoTra.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lorrorix.Services
{
    public interface IApipService
    {
        Task GetApiLookup();
        Task<bool> RegisterDevice(string deviceId);
        Task<UserProfileModel> Login(string email, string password);
        Task<bool> ValidateToken();
        Task<UserProfileModel> GetProfile();
        Task<bool> DeductPacketBalance(long balanceToDeduct);
        Task<KeyValueModel> GetAppVersion();
        Task<KeyValueModel> GetAppUpdate();
        Task<Dictionary<string, object>> GetCurretRates();
        Task<bool> ReportDownload(string rawJson);
    }
}
