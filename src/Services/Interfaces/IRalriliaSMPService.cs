using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    /// <summary>
    /// Client of the RalriliaSMP subscription API.
    /// </summary>
    public interface IRalriliaSMPService
    {
        Task<string> Login();
        Task<List<RalriliaSMPSubscription>> GetSubscriptionsByWalletAddress(string token, string walletAddress);
        Task<bool> WhitelistAccount(string token, string walletAddress);
    }
}
