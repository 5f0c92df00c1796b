/*
 * Calls IRalriliaSMPService, resolved from the program's services in a new scope each time,
 * against the StandIns server at the /ralriliasmp base URL. The first test stores a subscription
 * for a random wallet on StandIns. It then logs in, reads that subscription back field by field,
 * whitelists the wallet, and checks StandIns' whitelist. The second test checks that an unknown
 * wallet returns no subscriptions and that an invalid token is refused without adding the wallet
 * to the whitelist.
 */
using Xunit;
using System.Net.Http.Json;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Com.Brimedor.Tests;

/// <summary>RalriliaSMPService, resolved from the program's services, against the stand-in.</summary>
[Collection("app")]
public class RalriliaSMPTests(AppFixture app)
{
    private async Task<T> WithService<T>(Func<IRalriliaSMPService, Task<T>> use)
    {
        using var scope = app.Services.CreateScope();
        return await use(scope.ServiceProvider.GetRequiredService<IRalriliaSMPService>());
    }

    [Fact]
    public async Task Login_ReadSubscriptions_WhitelistAccount()
    {
        // A random wallet keeps this test's data apart from anything already held by StandIns.
        var wallet = "0x" + Guid.NewGuid().ToString("N");
        (await app.StandIns.PostAsJsonAsync($"/ralriliasmp/subscriptions/{wallet}",
            new { planName = "gold", invoiceAmount = "12.50", invoiceCurrency = "EUR", state = "ACTIVE" })).EnsureSuccessStatusCode();

        var token = await WithService(s => s.Login());
        Assert.False(string.IsNullOrEmpty(token));

        var subscriptions = await WithService(s => s.GetSubscriptionsByWalletAddress(token, wallet));
        var subscription = Assert.Single(subscriptions);
        // AccountId comes back as the wallet address the subscription was stored under.
        Assert.Equal(("gold", "12.50", "EUR", wallet, "ACTIVE"),
            (subscription.PlanName, subscription.InvoiceAmount, subscription.InvoiceCurrency, subscription.AccountId, subscription.State));

        Assert.True(await WithService(s => s.WhitelistAccount(token, wallet)));
        var listed = JArray.Parse(await app.StandIns.GetStringAsync("/ralriliasmp/whitelist"));
        Assert.Contains(listed, w => (string)w["userAddress"] == wallet);
    }

    [Fact]
    public async Task WalletWithoutSubscriptions_AndUnknownToken()
    {
        var token = await WithService(s => s.Login());
        Assert.Empty(await WithService(s => s.GetSubscriptionsByWalletAddress(token, "0x" + Guid.NewGuid().ToString("N"))));

        var wallet = "0x" + Guid.NewGuid().ToString("N");
        // An invalid token makes WhitelistAccount return false rather than throw.
        Assert.False(await WithService(s => s.WhitelistAccount("not-a-token", wallet)));
        var listed = JArray.Parse(await app.StandIns.GetStringAsync("/ralriliasmp/whitelist"));
        Assert.DoesNotContain(listed, w => (string)w["userAddress"] == wallet);
    }
}
