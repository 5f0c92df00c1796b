/*
 * Tests supporting an article with a payment, and contributions to an article. For a support, the
 * stored Supporters row, the payment intent fetched from StandIns by the stored PaymentId, the
 * article's total, and the owner's mails and notifications must all agree. For a contribution, an
 * uploaded document is read back from StandIns. The tests then check listing with paging and a
 * status filter, and approval, which writes a status, a mail and a notification, while an unknown
 * status changes nothing.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Com.Brimedor.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Com.Brimedor.Tests;

/// <summary>Support through a Stripe payment intent, and contributions.</summary>
[Collection("app")]
public class SupportTests(AppFixture app)
{
    private static Task<HttpResponseMessage> Support(HttpClient client, long articleId, int amount)
        => client.PostAsJsonAsync($"/Articles/{articleId}/support", new { paymentIntentId = "cote-client", amount, currency = "eur", paymentProvider = 0, paymentType = "card" });

    /// <summary>
    /// Fetches a payment intent directly from StandIns at the /v1/payment_intents path, with a
    /// bearer header.
    /// </summary>
    private async Task<JToken> Intent(string id)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, $"/v1/payment_intents/{id}");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "sk_test_standin");
        return JToken.Parse(await (await app.StandIns.SendAsync(request)).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SupportTwice_StoresTwoUnpaidSupportersHoldingTheStandInsIntents()
    {
        var (owner, ownerId, ownerMail) = await app.SignUpAsync();
        var (supporter, supporterId, supporterMail) = await app.SignUpAsync();
        var id = await Steps.Article(owner);

        Assert.True((bool)await Steps.Data(await Support(supporter, id, 1500)));
        Assert.True((bool)await Steps.Data(await Support(supporter, id, 2500)));

        // The columns are joined with '|' and split again, so index 0 is PaymentId, 1 is Amount,
        // and 2 to 5 are status, currency, type and CreatedBy.
        var rows = (await Steps.Rows("select concat_ws('|', \"PaymentId\", \"Amount\", \"PaymentStatus\", \"PaymentCurrency\", \"PaymentType\", \"CreatedBy\") from brimedor.\"Supporters\" where \"ArticleId\" = @a order by \"Id\"", ("a", id)))
            .Cast<string>().Select(r => r.Split('|')).ToList();
        // 1500 and 2500 cents are stored as the amounts 15 and 25.
        Assert.Equal(["15", "25"], rows.Select(r => r[1]));
        Assert.All(rows, r => Assert.Equal(["0", "eur", "card", supporterId], r[2..]));
        for (var i = 0; i < 2; i++)
        {
            // The two intents fetched by the stored PaymentIds have different amounts, so each
            // support row holds its own intent rather than the id the client sent.
            var intent = await Intent(rows[i][0]);
            Assert.Equal((new[] { 1500L, 2500L }[i], "requires_payment_method", supporterMail), ((long)intent["amount"], (string)intent["status"], (string)intent["receipt_email"]));
        }

        // The article's supported total is 15 + 25 = 40.
        Assert.Equal(40, (double)(await Steps.Data(await owner.GetAsync($"/Articles/{id}")))["amountSupported"]);
        // Each support queues one mail to the owner and creates one notification of type 5.
        Assert.Equal(2, await Steps.Count("select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m and \"Subject\" like 'Soutien%'", ("m", ownerMail)));
        Assert.Equal(2, await Steps.Count("select count(*) from brimedor.\"Notifications\" where \"UserId\" = @u and \"Type\" = 5", ("u", ownerId)));
    }

    [Fact]
    public async Task AnIntentRefusedByStripe_StoresNoSupporter()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);

        // An amount of 0 is refused with a payment message, and no supporter row is written.
        Assert.Contains("paiement", await Steps.Refused(await Support(owner, id, 0)));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"Supporters\" where \"ArticleId\" = @a", ("a", id)));
    }

    private static Task<HttpResponseMessage> Contribute(HttpClient client, long articleId, string mail, object[] documents = null)
        => client.PostAsJsonAsync($"/Articles/{articleId}/contribute", new { resource = "Temps", fullname = "Jean Dupont", email = mail, links = new[] { "http://exemple.test/cv" }, documents });

    [Fact]
    public async Task ContributeGetListApprove()
    {
        var (owner, _, ownerMail) = await app.SignUpAsync();
        var (contributor, contributorId, contributorMail) = await app.SignUpAsync();
        var (second, _, secondMail) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        // The document is a small byte array, so the bytes fetched back can be compared exactly.
        var cv = "%PDF-1.4 mon cv"u8.ToArray();

        Assert.True((bool)await Steps.Data(await Contribute(contributor, id, contributorMail, [new { contentBase64 = Convert.ToBase64String(cv), reference = "cv", type = "pdf" }])));
        await Steps.Data(await Contribute(second, id, secondMail));
        var contributionId = (long)(await Steps.Rows("select \"Id\" from brimedor.\"Contributors\" where \"ArticleId\" = @a and \"UserId\" = @u", ("a", id), ("u", contributorId))).Single();
        // The document's Source is a path on StandIns, and fetching it must return the same bytes
        // that were sent.
        var source = (string)(await Steps.Rows("select \"Source\" from brimedor.\"LH_SOURCE\" where \"ContributorId\" = @c", ("c", contributionId))).Single();
        Assert.Equal(cv, await app.StandIns.GetByteArrayAsync(source));
        // Each of the two contributions queues one mail to the article owner.
        Assert.Equal(2, await Steps.Count("select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m and \"Subject\" like '%contribution%'", ("m", ownerMail)));

        var one = await Steps.Data(await owner.GetAsync($"/contribution/{contributionId}"));
        Assert.Equal(("Jean Dupont", contributorId, "On"), ((string)one["fullname"], (string)one["userId"], (string)one["status"]));
        Assert.Equal(contributorId, (string)one["user"]!["userId"]);
        Assert.Equal(source, (string)one["contributorDocuments"]!.Single()["source"]);

        // A page size of 1 returns one row, while totalRowCount still counts both contributions
        // with status On.
        var page = await Steps.Data(await owner.GetAsync($"/contribution?articleId={id}&status=On&page=1&pageSize=1"));
        Assert.Equal((1, 2), (page["rows"]!.Count(), (int)page["totalRowCount"]));

        Assert.True((bool)await Steps.Data(await owner.PutAsJsonAsync($"/contribution/{contributionId}/update-status", new { status = "Activer" })));
        // After approval, the contribution's Status value read here is 1.
        Assert.Equal(1, await Steps.Count("select \"Status\" from brimedor.\"Contributors\" where \"Id\" = @c", ("c", contributionId)));
        // Approval sends one mail and one notification of type 4 to the contributor.
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m and \"Subject\" like 'Approbation%'", ("m", contributorMail)));
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"Notifications\" where \"UserId\" = @u and \"Type\" = 4", ("u", contributorId)));
        // Only the approved contribution matches the Activer filter; the second one still has
        // status On.
        var approved = await Steps.Data(await owner.GetAsync($"/contribution?articleId={id}&status=Activer"));
        Assert.Equal(contributionId, (long)approved["rows"]!.Single()["id"]);
    }

    [Fact]
    public async Task UnknownStatus_IsRefusedAndChangesNothing()
    {
        var (owner, _, ownerMail) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        await Steps.Data(await Contribute(owner, id, ownerMail));
        var contributionId = (long)(await Steps.Rows("select \"Id\" from brimedor.\"Contributors\" where \"ArticleId\" = @a", ("a", id))).Single();

        await Steps.Refused(await owner.PutAsJsonAsync($"/contribution/{contributionId}/update-status", new { status = "Inconnu" }));

        // The refused update leaves the Status value at 0.
        Assert.Equal(0, await Steps.Count("select \"Status\" from brimedor.\"Contributors\" where \"Id\" = @c", ("c", contributionId)));
    }
}
