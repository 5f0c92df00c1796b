/*
 * Checks the notifications API and the live hub against the shared AppFixture. The first test
 * creates two articles, which gives the user four notifications. It then pages through them in
 * CreatedAt and Id order, descending, and checks that marking one as read works only for its owner
 * and only once. The second test opens two hub connections before a user signs up. Each connection
 * must receive a message with its own connection id, and both must receive the notification
 * addressed to that user.
 */
using Com.Brimedor.Tests.Support;
using static Com.Brimedor.Tests.Support.AppFixture;

namespace Com.Brimedor.Tests;

[Collection("app")]
public class NotificationsTests(AppFixture app)
{
    [Fact]
    public async Task List_PagesMyOwnNotifications_ToggleRead_RefusesASecondTime()
    {
        var (client, userId, _) = await app.SignUpAsync();
        await ArticleSteps.CreateArticle(client, "Notify one", new[] { "n" });
        await ArticleSteps.CreateArticle(client, "Notify two", new[] { "n" });
        // This read from the database sets the order the endpoint is expected to follow when
        // paging.
        var mine = await Query("""SELECT "Id" FROM brimedor."Notifications" WHERE "UserId" = @u ORDER BY "CreatedAt" DESC, "Id" DESC""", ("u", userId));

        var first = (await ArticleSteps.Send(client, HttpMethod.Get, "/Notifications?pageSize=3&page=1"))["data"]!;
        var second = (await ArticleSteps.Send(client, HttpMethod.Get, "/Notifications?pageSize=3&page=2"))["data"]!;

        Assert.Equal(4, mine.Count);
        Assert.Equal(4, (int)first["totalRowCount"]);
        Assert.Equal(3, first["rows"]!.Count());
        // With a page size of 3, page 1 holds three notifications and page 2 holds the fourth.
        // Together they must match the database order exactly.
        Assert.Equal(mine.Cast<long>(), first["rows"]!.Concat(second["rows"]!).Select(n => (long)n["id"]));

        var id = (long)mine[0];
        var (stranger, _, _) = await app.SignUpAsync();
        // Another user's attempt is refused with 400, and the database check after it confirms
        // IsRead is still false.
        Assert.Equal(400, (int)(await ArticleSteps.Send(stranger, HttpMethod.Post, $"/Notifications/{id}/toggle-read"))["statusCode"]);
        Assert.Equal(false, (await Query("""SELECT "IsRead" FROM brimedor."Notifications" WHERE "Id" = @id""", ("id", id)))[0]);
        var read = await ArticleSteps.Send(client, HttpMethod.Post, $"/Notifications/{id}/toggle-read");
        Assert.True((bool)read["data"]!["isRead"], read.ToString());
        Assert.Equal(true, (await Query("""SELECT "IsRead" FROM brimedor."Notifications" WHERE "Id" = @id""", ("id", id)))[0]);

        // Marking as read works only once; a second attempt is refused with a "déjà lue" message.
        var again = await ArticleSteps.Send(client, HttpMethod.Post, $"/Notifications/{id}/toggle-read");
        Assert.Equal(400, (int)again["statusCode"]);
        Assert.Contains("déjà lue", (string)again["info"]);
    }

    [Fact]
    public async Task Hub_GivesEachClientItsSocketId_AndPushesNotifToAll()
    {
        var first = await ArticleSteps.Connect(app);
        var second = await ArticleSteps.Connect(app);
        var (client, userId, _) = await app.SignUpAsync();

        Assert.True(await ArticleSteps.Within(first.Messages, m => m == $"Votre socketId : {first.Hub.ConnectionId}"));
        Assert.True(await ArticleSteps.Within(second.Messages, m => m == $"Votre socketId : {second.Hub.ConnectionId}"));

        await ArticleSteps.CreateArticle(client, "Pushed", new[] { "p" });
        // Neither connection belongs to the signed-up user, yet both receive the notification
        // addressed to that userId.
        Assert.True(await ArticleSteps.Within(first.Notifs, n => n.Str("to") == userId));
        Assert.True(await ArticleSteps.Within(second.Notifs, n => n.Str("to") == userId));
        await first.Hub.DisposeAsync();
        await second.Hub.DisposeAsync();
    }
}
