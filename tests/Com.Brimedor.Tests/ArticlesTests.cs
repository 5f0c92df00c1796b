/*
 * Tests of the article endpoints, run through the shared "app" fixture: each test calls the API
 * through ArticleSteps, then reads the brimedor tables with Query to check what was stored, mailed
 * and notified. ArticleSteps sends JSON requests and returns the parsed reply, creates articles
 * and returns their ids, and opens a SignalR listener whose lock-guarded lists Within polls until
 * a push arrives. Because every test shares one database, tags, titles, codes and search words
 * carry a GUID fragment so each test's queries only match its own rows.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Com.Brimedor.Tests.Support;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using static Com.Brimedor.Tests.Support.AppFixture;

namespace Com.Brimedor.Tests;

/// <summary>Shared steps of the article, status and notification tests.</summary>
internal static class ArticleSteps
{
    /// <summary>A 1x1 PNG.</summary>
    public const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

    /// <summary>
    /// With no body the content stays null instead of becoming an empty JSON payload, as the GET,
    /// DELETE and toggle-follow calls need. Tests read statusCode 400 from the result, so error
    /// replies also come back as a JSON token to inspect.
    /// </summary>
    public static async Task<JToken> Send(HttpClient client, HttpMethod method, string url, object body = null)
    {
        var request = new HttpRequestMessage(method, url) { Content = body is null ? null : JsonContent.Create(body) };
        return await Body(await client.SendAsync(request));
    }

    /// <summary>Creates an article with the tags and PNG documents given; answers its id.</summary>
    public static async Task<long> CreateArticle(HttpClient client, string title, string[] tags, int documents = 0)
    {
        // Range(1, 0) is empty, so documents: 0 sends an empty list; documents: 2 sends doc1 and
        // doc2, both holding the same PNG.
        var docs = Enumerable.Range(1, documents).Select(i => new { contentBase64 = Png, reference = $"doc{i}", type = "Image" });
        var json = await Send(client, HttpMethod.Post, "/Articles",
            new { title, description = "about " + title, regime = "Public", tags, documents = docs.ToList() });
        // Failing here with the reply text stops the calling test at the creation step rather than
        // on a missing id later.
        Assert.False((bool)json["hasError"], json.ToString());
        return (long)json["data"]!["id"];
    }

    /// <summary>A SignalR client of /socket through the test server, collecting the "notif" pushes.</summary>
    public static async Task<(HubConnection Hub, List<JsonElement> Notifs, List<string> Messages)> Connect(AppFixture app)
    {
        // The hub callbacks fill these lists while the test reads them, so the handlers and Within
        // all lock on the list itself.
        var notifs = new List<JsonElement>();
        var messages = new List<string>();
        var hub = new HubConnectionBuilder()
            .WithUrl(new Uri(app.Server.BaseAddress, "socket"), o =>
            {
                // Long polling travels as plain HTTP requests, which the handler created by the
                // test server can carry to the in-memory app.
                o.Transports = HttpTransportType.LongPolling;
                o.HttpMessageHandlerFactory = _ => app.Server.CreateHandler();
            })
            .Build();
        hub.On<JsonElement>("notif", n => { lock (notifs) notifs.Add(n); });
        hub.On<string>("ReceiveMessage", m => { lock (messages) messages.Add(m); });
        // StartAsync is awaited so that any push sent after Connect returns reaches the handlers.
        await hub.StartAsync();
        return (hub, notifs, messages);
    }

    /// <summary>Waits (up to 10 s) until the condition holds over the list.</summary>
    public static async Task<bool> Within<T>(List<T> list, Func<T, bool> condition)
    {
        // 100 tries with 100 ms between them give the 10 s bound; the condition is checked before
        // each delay, so a list that already matches answers at once.
        for (var i = 0; i < 100; i++)
        {
            lock (list) if (list.Any(condition)) return true;
            await Task.Delay(100);
        }
        return false;
    }

    /// <summary>
    /// Returns null for a missing or non-string property, so comparisons such as == userId fail
    /// instead of throwing.
    /// </summary>
    public static string Str(this JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

    /// <summary>
    /// Takes the first value returned by Query; Convert.ToInt64 accepts the bigint that PostgreSQL
    /// gives for count(*) as well as other numeric types.
    /// </summary>
    public static async Task<long> Count(string sql, params (string, object)[] args) => Convert.ToInt64((await Query(sql, args))[0]);
}

[Collection("app")]
public class ArticlesTests(AppFixture app)
{
    [Fact]
    public async Task Create_StoresTagsAndDocuments_QueuesMail_StoresNotifications_PushesNotif()
    {
        var (client, userId, mail) = await app.SignUpAsync("a1");
        var (_, otherId, _) = await app.SignUpAsync();
        var (hub, notifs, _) = await ArticleSteps.Connect(app);
        // A fresh tag name means NbrArticle counts only the articles created here.
        var tag = "tag-" + Guid.NewGuid().ToString("N")[..8];

        var first = await ArticleSteps.CreateArticle(client, "First", new[] { tag, tag + "-b" }, documents: 1);
        await ArticleSteps.CreateArticle(client, "Second", new[] { tag });

        Assert.Equal(userId, (await Query("""SELECT "OwnerId" FROM brimedor."Articles" WHERE "Id" = @id""", ("id", first)))[0]);
        Assert.Equal(new object[] { tag, tag + "-b" }, await Query(""" SELECT t."Name" FROM brimedor."ArticleTag" a JOIN brimedor."Tag" t ON t."Id" = a."TagId" WHERE a."ArticleId" = @id ORDER BY t."Name" """, ("id", first)));
        // The first tag is on both articles and the "-b" tag only on the first, so the first tag's
        // NbrArticle is 2.
        Assert.Equal(2, (await Query("""SELECT "NbrArticle" FROM brimedor."Tag" WHERE "Name" = @n""", ("n", tag))).Single());

        // The document's content is held by the Cloudinary stand-in.
        var source = (string)(await Query("""SELECT "Source" FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id""", ("id", first))).Single();
        // The stored source is a URL, and fetching it returns exactly the bytes decoded from the
        // base64 that was sent.
        Assert.StartsWith(StandInUrl, source);
        Assert.Equal(Convert.FromBase64String(ArticleSteps.Png), await app.StandIns.GetByteArrayAsync(source));

        // Each of the two creations queues its own confirmation mail.
        Assert.Equal(2, await ArticleSteps.Count(""" SELECT count(*) FROM brimedor."ScheduledMails" WHERE "EmailReceivers" = @m AND "Subject" LIKE '%Confirmation de publication%'""", ("m", mail)));
        // One notification to each active user per article, and one to its owner.
        Assert.Equal(4, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Notifications" WHERE "UserId" = @u""", ("u", userId)));
        // Worked count: 2 articles × (1 as an active user + 1 as owner) = 4 for the author, and 2
        // × 1 = 2 for the other user.
        Assert.Equal(2, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Notifications" WHERE "UserId" = @u""", ("u", otherId)));
        // The push's data is a JSON string; the trailing comma in "\"Id\":{first}," keeps an id
        // such as 12 from matching 123.
        Assert.True(await ArticleSteps.Within(notifs, n => n.Str("to") == userId && n.Str("subject") == "Confirmation d'envoi."
            && n.Str("data")?.Contains($"\"Id\":{first},") == true));
        await hub.DisposeAsync();
    }

    [Fact]
    public async Task Create_WithAnInvalidDocument_IsRefusedAndStoresNothing()
    {
        var (client, _, _) = await app.SignUpAsync();
        // The GUID in the title lets the final count see only this attempt.
        var title = "Invalid " + Guid.NewGuid();

        var json = await ArticleSteps.Send(client, HttpMethod.Post, "/Articles",
            new { title, tags = new[] { "x" }, documents = new[] { new { contentBase64 = "not base64!", reference = "bad" } } });

        // The whole request is refused, its info names the bad reference, and the count by title
        // shows no article row was left behind.
        Assert.Equal(400, (int)json["statusCode"]);
        Assert.Contains("bad", (string)json["info"]);
        Assert.Equal(0, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Articles" WHERE "Title" = @t""", ("t", title)));
    }

    [Fact]
    public async Task Create_WithoutTagsOrDocuments_StoresTheArticle()
    {
        var (client, userId, _) = await app.SignUpAsync();

        // Only a title is sent: no tags, documents, description or regime.
        var json = await ArticleSteps.Send(client, HttpMethod.Post, "/Articles", new { title = "Bare" });

        Assert.False((bool)json["hasError"], json.ToString());
        Assert.Equal(userId, (await Query("""SELECT "OwnerId" FROM brimedor."Articles" WHERE "Id" = @id""", ("id", (long)json["data"]!["id"])))[0]);
    }

    [Fact]
    public async Task Get_AnswersTagsCommentsDocumentsAmountSupportedAndFlags()
    {
        var (client, userId, _) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(client, "Get me", new[] { "get" }, documents: 1);
        // The comment carries its own source document, later expected under comments[].sources.
        await ArticleSteps.Send(client, HttpMethod.Post, $"/Articles/{id}/comment",
            new { comment = "nice", sources = new[] { new { contentBase64 = ArticleSteps.Png, reference = "c" } } });
        await ArticleSteps.Send(client, HttpMethod.Post, $"/Articles/{id}/toggle-follow");
        var commentId = (long)(await Query("""SELECT id FROM brimedor."LH_COMMENTAIRE" WHERE "ArticleId" = @a""", ("a", id))).Single();
        // The route takes the comment id; the test then expects hasLikedTheProject to be true.
        await ArticleSteps.Send(client, HttpMethod.Post, $"/Articles/{commentId}/like-dislike-comment", new { isLike = true });
        // Contributors and Supporters rows are inserted directly, with status 0, rather than
        // through an endpoint.
        await Query("""INSERT INTO brimedor."Contributors" ("UserId", "ArticleId", "Status", "IsDeleted", "CreatedAt") VALUES (@u, @a, 0, false, now())""", ("u", userId), ("a", id));
        // Two supports of 30 and 12 are expected to come back as amountSupported 42.
        foreach (var amount in new[] { 30, 12 })
            await Query("""INSERT INTO brimedor."Supporters" ("ArticleId", "Amount", "CreatedBy", "PaymentStatus", "PaymentMethode", "CreatedAt") VALUES (@a, @m, @u, 0, 0, now())""", ("a", id), ("m", amount), ("u", userId));

        var data = (await ArticleSteps.Send(client, HttpMethod.Get, $"/Articles/{id}"))["data"]!;

        Assert.Equal("Get me", (string)data["title"]);
        Assert.Equal(new[] { "get" }, data["tags"]!.Select(t => (string)t));
        Assert.StartsWith(StandInUrl, (string)data["documents"]!.Single()["source"]);
        var comment = data["comments"]!.Single();
        Assert.Equal("nice", (string)comment["content"]);
        Assert.StartsWith(StandInUrl, (string)comment["sources"]!.Single()["source"]);
        Assert.Equal(42, (double)data["amountSupported"]);
        Assert.True((bool)data["isFollowed"]);
        Assert.True((bool)data["isContributed"]);
        Assert.True((bool)data["hasLikedTheProject"]);
        // Anonymous: not followed.
        var anonymous = await ArticleSteps.Send(app.CreateClient(), HttpMethod.Get, $"/Articles/{id}");
        Assert.False((bool)anonymous["data"]!["isFollowed"]);
    }

    [Fact]
    public async Task Get_AMissingId_AnswersTheServiceError()
    {
        // No article has this id; the service error answers 400 with info starting "Elément
        // introuvable".
        var json = await ArticleSteps.Send(app.CreateClient(), HttpMethod.Get, "/Articles/987654321");

        Assert.Equal(400, (int)json["statusCode"]);
        Assert.StartsWith("Elément introuvable", (string)json["info"]);
    }

    [Fact]
    public async Task List_FiltersByStatusAndSearch_AndPages()
    {
        var (client, _, _) = await app.SignUpAsync();
        var word = "w" + Guid.NewGuid().ToString("N")[..10];
        // The word is lower-case in the first title and upper-case in the second, so finding both
        // shows the search ignores case; ids holds them in creation order.
        var ids = new[] { await ArticleSteps.CreateArticle(client, word + " one", new[] { "l" }), await ArticleSteps.CreateArticle(client, "Two " + word.ToUpper(), new[] { "l" }) };
        var anonymous = app.CreateClient();

        var found = (await ArticleSteps.Send(anonymous, HttpMethod.Get, $"/Articles?search={word}&status=On"))["data"]!;
        // The returned ids are sorted ascending before comparing, so the check does not depend on
        // list order.
        Assert.Equal(ids, found["rows"]!.Select(i => (long)i["id"]).Order());
        Assert.Equal(2, (int)found["totalRowCount"]);
        // Articles found under status=On are not found under Activer, so newly created articles
        // are expected not to be in Activer.
        var none = (await ArticleSteps.Send(anonymous, HttpMethod.Get, $"/Articles?search={word}&status=Activer"))["data"]!;
        Assert.Empty(none["rows"]!);

        // In descending order the two matches run second, first; page 2 of size 1 holds one row,
        // expected to be ids[0], and totalRowCount still counts both.
        var page = (await ArticleSteps.Send(anonymous, HttpMethod.Get, $"/Articles?search={word}&isDescOrder=true&pageSize=1&page=2"))["data"]!;
        Assert.Equal(ids[0], (long)page["rows"]!.Single()["id"]);
        Assert.Equal(2, (int)page["totalRowCount"]);

        // No filter: every article.
        var all = (await ArticleSteps.Send(anonymous, HttpMethod.Get, "/Articles"))["data"]!;
        // Without paging parameters every article comes back in one page, so the row count equals
        // both totalRowCount and count(*).
        Assert.Equal(await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Articles" """), (int)all["totalRowCount"]);
        Assert.Equal((int)all["totalRowCount"], all["rows"]!.Count());
    }

    [Fact]
    public async Task List_FiltersByOwnerThemeAndResources_ItemsCarryPhotoHeaderFollowAndAmount()
    {
        var (client, userId, _) = await app.SignUpAsync();
        var code = Guid.NewGuid().ToString("N")[..8];
        // A random code gives a theme used only by this test.
        await Query("""INSERT INTO brimedor."Themes" ("Code", "Label", "CreatedAt") VALUES (@c, @c, now())""", ("c", code));
        var theme = (long)(await Query("""SELECT "Id" FROM brimedor."Themes" WHERE "Code" = @c""", ("c", code))).Single();
        // The "emailHeader" reference is the document expected back as the item's imageHeader.
        var json = await ArticleSteps.Send(client, HttpMethod.Post, "/Articles", new
        {
            title = "Listed", themeId = theme, resources = new[] { "r1", "r2" }, tags = new[] { "l" },
            documents = new[] { new { contentBase64 = ArticleSteps.Png, reference = "emailHeader" } }
        });
        var id = (long)json["data"]!["id"];
        await ArticleSteps.CreateArticle(client, "Not listed", new[] { "l" });
        var header = (string)(await Query("""SELECT "Source" FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id""", ("id", id))).Single();
        // The owner's Picture is set to the header URL, yet avatar is expected to be the PNG's
        // base64 text rather than that URL.
        await Query("""UPDATE brimedor."Users" SET "Picture" = @p WHERE "Id" = @u""", ("p", header), ("u", userId));
        // This support has no CreatedBy; its amount of 7 is expected as amountSupported.
        await Query("""INSERT INTO brimedor."Supporters" ("ArticleId", "Amount", "PaymentStatus", "PaymentMethode", "CreatedAt") VALUES (@a, 7, 0, 0, now())""", ("a", id));
        await ArticleSteps.Send(client, HttpMethod.Post, $"/Articles/{id}/toggle-follow");

        // The article has r1 and r2 and only r2 is among the requested values, yet it is returned;
        // "Not listed" has no theme, so it is left out.
        var item = (await ArticleSteps.Send(client, HttpMethod.Get, $"/Articles?ownerId={userId}&themeId={theme}&resources=r2&resources=x"))["data"]!["rows"]!.Single();

        Assert.Equal(id, (long)item["id"]);
        Assert.Equal(new[] { "l" }, item["tags"]!.Select(t => (string)t));
        Assert.Equal(ArticleSteps.Png, (string)item["owner"]!["avatar"]);
        Assert.Equal(header, (string)item["imageHeader"]);
        Assert.True((bool)item["isFollowed"]);
        Assert.Equal(7, (double)item["amountSupported"]);
        Assert.Equal(code, (string)item["theme"]!["code"]);
        Assert.Equal(code, (string)(await ArticleSteps.Send(client, HttpMethod.Get, $"/Articles/{id}"))["data"]!["theme"]!["code"]);
    }

    [Fact]
    public async Task List_WithAnUnknownStatus_IsRefused()
    {
        // Bogus is no Status name, so the list request answers 400.
        var json = await ArticleSteps.Send(app.CreateClient(), HttpMethod.Get, "/Articles?status=Bogus");

        Assert.Equal(400, (int)json["statusCode"]);
    }

    [Fact]
    public async Task Update_ReplacesTagsAndDocuments_NotifiesEveryUser()
    {
        var (client, userId, mail) = await app.SignUpAsync();
        var (_, otherId, _) = await app.SignUpAsync();
        // an address-only user (signed in through /Users/oauth) has no mail: gets no mail
        await Query("""UPDATE brimedor."Users" SET "Mail" = NULL WHERE "Id" = @u""", ("u", otherId));
        var id = await ArticleSteps.CreateArticle(client, "Before", new[] { "old-a", "old-b" }, documents: 2);
        // The two document ids in insertion order: old[0] is replaced with new content, and old[1]
        // is kept by resending its URL with oldDocument = true.
        var old = await Query("""SELECT id FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id ORDER BY id""", ("id", id));
        // The kept URL is read before the update so it can be compared with the value stored
        // afterwards.
        var kept = (string)(await Query("""SELECT "Source" FROM brimedor."LH_SOURCE" WHERE id = @d""", ("d", old[1])))[0];

        var json = await ArticleSteps.Send(client, HttpMethod.Put, $"/Articles/{id}", new
        {
            title = "After", regime = "Public", tags = new[] { "new-c" },
            documents = new object[]
            {
                new { id = old[0], contentBase64 = ArticleSteps.Png, reference = "replaced" },
                new { id = old[1], sourceUrl = kept, reference = "kept", oldDocument = true },
                new { contentBase64 = ArticleSteps.Png, reference = "added" }
            }
        });

        Assert.True((bool)json["data"], json.ToString());
        Assert.Equal("After", (await Query("""SELECT "Title" FROM brimedor."Articles" WHERE "Id" = @id""", ("id", id)))[0]);
        Assert.Equal(new object[] { "new-c" }, await Query(""" SELECT t."Name" FROM brimedor."ArticleTag" a JOIN brimedor."Tag" t ON t."Id" = a."TagId" WHERE a."ArticleId" = @id""", ("id", id)));
        // Ordered by reference, three documents remain: the added one, the kept one and the
        // replaced one.
        Assert.Equal(new object[] { "added", "kept", "replaced" }, await Query(""" SELECT "Reference" FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id ORDER BY "Reference" """, ("id", id)));
        Assert.Equal(kept, (await Query("""SELECT "Source" FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id AND "Reference" = 'kept'""", ("id", id)))[0]);
        // Both users are notified, including the one with no mail; only the owner's mail is
        // counted.
        foreach (var user in new[] { userId, otherId })
            Assert.Equal(1, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Notifications" WHERE "UserId" = @u AND "Content" LIKE '%After a été modifiée%'""", ("u", user)));
        Assert.Equal(1, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."ScheduledMails" WHERE "EmailReceivers" = @m AND "Subject" LIKE 'PASS-Modification%'""", ("m", mail)));
    }

    /// <summary>
    /// Published: the owner is mailed and everyone notified. Refused after being published and
    /// rejected: only the owner is notified. Refused otherwise: nobody is told.
    /// </summary>
    [Theory]
    [InlineData("Activer", false, 1, 1, 0)]
    [InlineData("NoValider", true, 0, 0, 1)]
    [InlineData("NoValider", false, 0, 0, 0)]
    public async Task Update_WithAStatus_MailsAndNotifiesAsTheStatusSays(string status, bool rejectedWhilePublished, int ownerMails, int everyone, int owner)
    {
        var (client, userId, mail) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(client, "Restatus", new[] { "u" });
        // Status 1 with IsReject set gives an article that was published and then rejected, the
        // case where only the owner is notified.
        if (rejectedWhilePublished)
            await Query("""UPDATE brimedor."Articles" SET "Status" = 1, "IsReject" = true WHERE "Id" = @id""", ("id", id));
        const string notifications = """SELECT count(*) FROM brimedor."Notifications" WHERE "UserId" = @u AND "Content" LIKE @c""";

        var json = await ArticleSteps.Send(client, HttpMethod.Put, $"/Articles/{id}", new { title = "Restatus", status, tags = new[] { "u" } });

        Assert.True((bool)json["data"], json.ToString());
        // The status name is parsed to the enum, whose integer value is what the Status column
        // stores.
        Assert.Equal((int)Enum.Parse<Com.Brimedor.Domains.Enums.Status>(status), (await Query("""SELECT "Status" FROM brimedor."Articles" WHERE "Id" = @id""", ("id", id)))[0]);
        Assert.Equal(ownerMails, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."ScheduledMails" WHERE "EmailReceivers" = @m AND "Subject" LIKE '%Publication Modifiée%'""", ("m", mail)));
        Assert.Equal(everyone, await ArticleSteps.Count(notifications, ("u", userId), ("c", "%Restatus a été modifiée%")));
        Assert.Equal(owner, await ArticleSteps.Count(notifications, ("u", userId), ("c", "%Restatus a été modifié avec succès%")));
    }

    [Fact]
    public async Task Delete_RemovesTheArticleAndItsTagLinks_KeepsItsDocumentsUnlinked()
    {
        var (client, _, _) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(client, "Doomed", new[] { "d" }, documents: 1);
        // The document id is read before the delete so its row can be found afterwards with
        // IdArticle set to NULL.
        var doc = (await Query("""SELECT id FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id""", ("id", id))).Single();

        var json = await ArticleSteps.Send(client, HttpMethod.Delete, $"/Articles/{id}");

        Assert.True((bool)json["data"]);
        Assert.Equal(0, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Articles" WHERE "Id" = @id""", ("id", id)));
        Assert.Equal(0, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."ArticleTag" WHERE "ArticleId" = @id""", ("id", id)));
        Assert.Equal(1, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."LH_SOURCE" WHERE id = @d AND "IdArticle" IS NULL""", ("d", doc)));
    }

    [Fact]
    public async Task ToggleFollow_FollowsThenUnfollows()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var (client, userId, _) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(owner, "Follow me", new[] { "f" });
        const string followers = """SELECT count(*) FROM brimedor."Followers" WHERE "ArticleId" = @a AND "UserId" = @u""";

        // The first toggle answers true and adds one Followers row; the second toggle removes it.
        Assert.True((bool)(await ArticleSteps.Send(client, HttpMethod.Post, $"/Articles/{id}/toggle-follow"))["data"]);
        Assert.Equal(1, await ArticleSteps.Count(followers, ("a", id), ("u", userId)));
        Assert.True((bool)(await ArticleSteps.Send(client, HttpMethod.Get, $"/Articles/{id}"))["data"]!["isFollowed"]);

        await ArticleSteps.Send(client, HttpMethod.Post, $"/Articles/{id}/toggle-follow");
        Assert.Equal(0, await ArticleSteps.Count(followers, ("a", id), ("u", userId)));
        Assert.False((bool)(await ArticleSteps.Send(client, HttpMethod.Get, $"/Articles/{id}"))["data"]!["isFollowed"]);
    }

    [Fact]
    public async Task Vote_ByTwoUsers_OpensOneSession_KeepsTheComments()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(owner, "Vote on me", new[] { "v" });
        var (alice, aliceId, _) = await app.SignUpAsync();
        var (bob, bobId, _) = await app.SignUpAsync();
        const string session = """SELECT "IdSession" FROM brimedor."Articles" WHERE "Id" = @id""";

        Assert.True((bool)(await ArticleSteps.Send(alice, HttpMethod.Post, $"/Articles/{id}/voter", new { aproved = true, comment = "yes" }))["data"]);
        // The session count is taken after the first vote, so a second vote that opened another
        // session would change it.
        var sessions = await ArticleSteps.Count("""SELECT count(*) FROM brimedor."VotingSession" """);
        var first = (await Query(session, ("id", id)))[0];
        await ArticleSteps.Send(bob, HttpMethod.Post, $"/Articles/{id}/voter", new { aproved = false, comment = "no" });

        // After the first vote IdSession holds a bigint, not DBNull.
        Assert.IsType<long>(first);
        Assert.Equal(first, (await Query(session, ("id", id)))[0]);
        Assert.Equal(sessions, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."VotingSession" """));
        // The session opened by the votes is flagged IsValid.
        Assert.Equal(1, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."VotingSession" WHERE "Id" = @s AND "IsValid" """, ("s", first)));
        // Each vote reads as UserId, the Aproved boolean as text capitalised by initcap (true
        // becomes True) and the comment, in vote order, e.g. "<aliceId> True yes".
        Assert.Equal(new object[] { $"{aliceId} True yes", $"{bobId} False no" }, await Query(""" SELECT "UserId" || ' ' || initcap("Aproved"::text) || ' ' || "Comment" FROM brimedor."Votes" WHERE "CausesId" = @id ORDER BY "Id" """, ("id", id)));

        // An article already ready for voting is not linked to a session.
        var ready = await ArticleSteps.CreateArticle(owner, "Ready", new[] { "v" });
        await Query("""UPDATE brimedor."Articles" SET "IsReadyForVoting" = true WHERE "Id" = @id""", ("id", ready));
        await ArticleSteps.Send(alice, HttpMethod.Post, $"/Articles/{ready}/voter", new { aproved = true });
        // DBNull shows IdSession stayed empty for the article already ready for voting.
        Assert.Equal(DBNull.Value, (await Query(session, ("id", ready)))[0]);
    }

    [Fact]
    public async Task Themes_ListsTheStoredThemes()
    {
        var code = Guid.NewGuid().ToString("N")[..8];
        // The random part comes first in each code and last in each label, and the endpoint
        // returns the label under "name".
        foreach (var label in new[] { "Art", "Science" })
            await Query("""INSERT INTO brimedor."Themes" ("Code", "Label", "CreatedAt") VALUES (@c, @l, now())""", ("c", code + label), ("l", label + code));

        var data = (await ArticleSteps.Send(app.CreateClient(), HttpMethod.Get, "/Themes"))["data"]!;

        var mine = data.Where(t => ((string)t["code"])!.StartsWith(code)).OrderBy(t => (string)t["code"]).ToList();
        Assert.Equal(new[] { "Art" + code, "Science" + code }, mine.Select(t => (string)t["name"]));
        // Every stored theme comes back in one response.
        Assert.Equal(await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Themes" """), data.Count());
    }
}
