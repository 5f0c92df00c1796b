/*
 * Integration tests that drive the article status endpoint over HTTP through the shared "app"
 * fixture, then check the outcome in the brimedor tables and on a SignalR listener. The first
 * theory prepares an owner and a follower of the owner's article, and opens the hub, before
 * changing the status, so that the follower mail and the "notif" push can be observed. The second
 * theory moves an article to Terminer first, then sends a refused status and shows that Terminer
 * is still stored.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Tests.Support;
using static Com.Brimedor.Tests.Support.AppFixture;

namespace Com.Brimedor.Tests;

[Collection("app")]
public class ArticleStatusTests(AppFixture app)
{
    /// <summary>
    /// Counts the queued mails for one receiver whose subject matches a LIKE pattern; the subjects
    /// in the data rows carry % on both sides, so they match anywhere in the subject.
    /// </summary>
    private const string Mails = """SELECT count(*) FROM brimedor."ScheduledMails" WHERE "EmailReceivers" = @m AND "Subject" LIKE @s""";

    /// <summary>
    /// Each branch mails the owner, pushes "notif" to the owner and stores a notification: for
    /// the followers on publication, else for the owner. Publication and realisation mail the followers.
    /// </summary>
    [Theory]
    [InlineData(Status.Activer, "%Nouvelle Publication%", NotificationType.Publication, NotificationType.Abonner, true)]
    [InlineData(Status.Terminer, "%Clôture de la%", NotificationType.Cloture, NotificationType.Cloture, false)]
    [InlineData(Status.NoContinue, "%Clôture%", NotificationType.Cloture, NotificationType.Cloture, false)]
    [InlineData(Status.NoValider, "%Non Validation%", NotificationType.Informations, NotificationType.Informations, false)]
    [InlineData(Status.Realiser, "%Fermeture%", NotificationType.Realiser, NotificationType.Realiser, true)]
    [InlineData(Status.Echouer, "%Echec%", NotificationType.Avancer, NotificationType.Avancer, false)]
    public async Task UpdateStatus_MailsNotifiesAndPushes(Status status, string subject, NotificationType pushed, NotificationType stored, bool followersMailed)
    {
        var (owner, ownerId, ownerMail) = await app.SignUpAsync();
        var (follower, followerId, followerMail) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(owner, "Status " + status, new[] { "s" }, documents: 1);
        // Following before the status change makes this user a follower; the followersMailed rows
        // expect one mail to them, the others expect none.
        await ArticleSteps.Send(follower, HttpMethod.Post, $"/Articles/{id}/toggle-follow");
        // The document source is read before the change so it can be compared with the value read
        // after it.
        var source = (await Query("""SELECT "Source" FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id""", ("id", id))).Single();
        // The hub connects before the update so the push lands in notifs, which Within then polls.
        var (hub, notifs, _) = await ArticleSteps.Connect(app);

        var json = await ArticleSteps.Send(owner, HttpMethod.Put, $"/Articles/{id}/update-status", new { status = status.ToString(), reason = "because" });

        Assert.True((bool)json["data"], json.ToString());
        Assert.Equal((int)status, (await Query("""SELECT "Status" FROM brimedor."Articles" WHERE "Id" = @id""", ("id", id)))[0]);
        Assert.Equal(1, await ArticleSteps.Count(Mails, ("m", ownerMail), ("s", subject)));
        Assert.Equal(followersMailed ? 1 : 0, await ArticleSteps.Count(Mails, ("m", followerMail), ("s", "%Accord de réalisation%")));
        // Activer stores its notification for the follower and every other status stores it for
        // the owner, which is why the stored and pushed types can differ: for Activer the push
        // carries Publication while the row carries Abonner.
        var recipient = status == Status.Activer ? followerId : ownerId;
        Assert.Equal(1, await ArticleSteps.Count("""SELECT count(*) FROM brimedor."Notifications" WHERE "UserId" = @u AND "Type" = @t""",
            ("u", recipient), ("t", (int)stored)));
        Assert.True(await ArticleSteps.Within(notifs, n => n.Str("to") == ownerId && n.GetProperty("type").GetInt32() == (int)pushed));
        // The documents stay as stored.
        Assert.Equal(source, (await Query("""SELECT "Source" FROM brimedor."LH_SOURCE" WHERE "IdArticle" = @id""", ("id", id))).Single());
        // Disposing the hub ends its long-polling connection.
        await hub.DisposeAsync();
    }

    /// <summary>A name outside Status fails the request's validation; On has no branch in the service.</summary>
    [Theory]
    [InlineData("Bogus", "Bogus")]
    [InlineData("On", "Permission non autorisé")]
    public async Task UpdateStatus_ToAnUnknownStatus_IsRefused(string status, string info)
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await ArticleSteps.CreateArticle(owner, "Stays", new[] { "s" });
        // Moving the article to Terminer first gives a known status, so the final check can show
        // the refused request left it unchanged.
        await ArticleSteps.Send(owner, HttpMethod.Put, $"/Articles/{id}/update-status", new { status = "Terminer" });

        var json = await ArticleSteps.Send(owner, HttpMethod.Put, $"/Articles/{id}/update-status", new { status });

        // Both the unparseable name and On answer 400; info is searched in the whole reply text,
        // not only one field.
        Assert.Equal(400, (int)json["statusCode"]);
        Assert.Contains(info, json.ToString());
        Assert.Equal((int)Status.Terminer, (await Query("""SELECT "Status" FROM brimedor."Articles" WHERE "Id" = @id""", ("id", id)))[0]);
    }
}
