/*
 * Exercises the scheduled-mail path from start to finish. Mails are queued in
 * brimedor.ScheduledMails by sign-up, by articles or by InsertNewMail, and
 * IMailFactoryService.BulkSendMails delivers them to the SMTP sink of the StandIns server. Each
 * test then reads the sink's /mails endpoint and checks the table's Sent, Status and
 * NumberOfAttempts columns. Other tests run IArticleService's timed tasks on articles whose
 * CreatedAt was moved back, and check IMailingService's insert validation and its mail and
 * notification templates. Every service call runs in a new DI scope from the shared AppFixture.
 */
using System.Net.Http.Json;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Com.Brimedor.Tests;

/// <summary>Queued mails sent, timed article tasks, and MailingService.</summary>
[Collection("app")]
public class MailTests(AppFixture app)
{
    /// <summary>Runs one service call in its own scope, as ScheduleService does.</summary>
    private async Task Run<TService>(Func<TService, Task> task)
    {
        // The scope is disposed when the call ends, so scoped services such as the database
        // context are not reused by the next Run.
        using var scope = app.Services.CreateScope();
        await task(scope.ServiceProvider.GetRequiredService<TService>());
    }

    /// <summary>
    /// Asks the sink for the mails it received for one address, with the address URL-escaped, and
    /// keeps only each mail's subject.
    /// </summary>
    private async Task<List<string>> SinkSubjects(string to)
        => JArray.Parse(await app.StandIns.GetStringAsync($"/mails?to={Uri.EscapeDataString(to)}")).Select(m => (string)m["subject"]).ToList();

    /// <summary>
    /// The where text is pasted into the SQL as written; only the named values in args are bound as
    /// parameters.
    /// </summary>
    private static Task<long> MailCount(string where, params (string, object)[] args)
        => Steps.Count($"select count(*) from brimedor.\"ScheduledMails\" where {where}", args);

    [Fact]
    public async Task QueuedMails_ReachTheSmtpSink_AndAreMarkedSent()
    {
        var (owner, _, mail) = await app.SignUpAsync();
        await Steps.Article(owner);
        // Sign-up and the new article leave two unsent mails for the owner's address: the welcome
        // mail and the publication confirmation.
        Assert.Equal(2, await MailCount("\"EmailReceivers\" = @m and not \"Sent\"", ("m", mail)));

        await Run<IMailFactoryService>(s => s.BulkSendMails());

        var subjects = await SinkSubjects(mail);
        Assert.Contains("Bienvenue sur Brimedor", subjects);
        Assert.Contains(subjects, s => s.Contains("Confirmation de publication"));
        // Each mail is sent on the first attempt and ends with Sent set and Status 2.
        Assert.Equal(2, await MailCount("\"EmailReceivers\" = @m and \"Sent\" and \"Status\" = 2 and \"NumberOfAttempts\" = 1", ("m", mail)));

        await Run<IMailFactoryService>(s => s.BulkSendMails());
        // A second run finds nothing unsent for this address, so the sink's count for it does not
        // change.
        Assert.Equal(subjects.Count, (await SinkSubjects(mail)).Count);
    }

    [Fact]
    public async Task AMailThatCannotBeSent_DoesNotHoldBackTheOthers_AndIsTriedThreeTimes()
    {
        var good = $"bon-{Guid.NewGuid():N}@brimedor.test";
        var bad = $"pas une adresse {Guid.NewGuid():N}";
        // The unusable address is queued first, so a run that stopped at the first failure would
        // never reach the good mail.
        foreach (var to in new[] { bad, good })
            await Run<IMailingService>(s => s.InsertNewMail(new ScheduledMailCreateRequest { Subject = "Essai", Content = "<p>essai</p>", EmailReceivers = to, SendingDate = DateTime.Now }));

        try
        {
            // There are four runs: three attempts use up the bad mail, and the fourth checks that
            // NumberOfAttempts stays at 3 and the mail is not retried.
            for (var run = 0; run < 4; run++)
                await Run<IMailFactoryService>(s => s.BulkSendMails());

            Assert.Equal(["Essai"], await SinkSubjects(good));
            Assert.Equal(1, await MailCount("\"EmailReceivers\" = @m and \"Sent\" and \"NumberOfAttempts\" = 1", ("m", good)));
            Assert.Equal(1, await MailCount("\"EmailReceivers\" = @m and not \"Sent\" and \"NumberOfAttempts\" = 3 and \"Status\" = 3", ("m", bad)));
        }
        finally
        {
            // The failed row stays unsent, so it is deleted here to keep it out of later
            // BulkSendMails runs on the shared database.
            await Steps.Rows("delete from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m", ("m", bad));
        }
    }

    private static async Task Vote(AppFixture app, long articleId, int voters)
    {
        // Each vote comes from a newly signed-up user, so the article gets one approving vote per
        // distinct voter.
        for (var i = 0; i < voters; i++)
        {
            var (voter, _, _) = await app.SignUpAsync();
            await Steps.Data(await voter.PostAsJsonAsync($"/Articles/{articleId}/voter", new { aproved = true, comment = "pour" }));
        }
    }

    /// <summary>
    /// Sets Status to 1 and moves CreatedAt back by daysAgo days. For example, 8 puts the article
    /// past the seven-day limit and 2 keeps it inside.
    /// </summary>
    private static Task Activate(long articleId, int daysAgo)
        => Steps.Rows("update brimedor.\"Articles\" set \"Status\" = 1, \"CreatedAt\" = now() - make_interval(days => @d) where \"Id\" = @a", ("d", daysAgo), ("a", articleId));

    [Fact]
    public async Task ActiveForSevenDays_BecomesReadyForVoting_AndTheOwnerIsReminded()
    {
        var (owner, ownerId, mail) = await app.SignUpAsync();
        var old = await Steps.Article(owner, "Ancien");
        var recent = await Steps.Article(owner, "Récent");
        await Activate(old, 8);
        await Activate(recent, 2);

        await Run<IArticleService>(s => s.UpdateProjectStatusAfter7Days());

        // Ordering by Id puts old, which was created first, before recent, so only the
        // eight-day-old article is flagged.
        Assert.Equal([true, false], (await Steps.Rows("select \"IsReadyForVoting\" from brimedor.\"Articles\" where \"Id\" in (@o, @r) order by \"Id\"", ("o", old), ("r", recent))).Cast<bool>());

        await Vote(app, old, 4);
        await Run<IArticleService>(s => s.CreateVotingReminderNotification());

        // A single reminder mail and a single notification prove the owner was reminded exactly
        // once.
        Assert.Equal(1, await MailCount("\"EmailReceivers\" = @m and \"Subject\" like 'Le délai de 7 jours%'", ("m", mail)));
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"Notifications\" where \"UserId\" = @u and \"Content\" like 'Le délai de 7 jours%'", ("u", ownerId)));
        Assert.True((bool)(await Steps.Rows("select \"RemindVotingSent\" from brimedor.\"Articles\" where \"Id\" = @a", ("a", old))).Single());
    }

    [Fact]
    public async Task Reminder_NeedsMoreThanThreeVotes_AndIsSentOnce()
    {
        var (owner, _, mail) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        // The article is only one day old, so the reminder below depends on the vote count and not
        // on the seven-day flag.
        await Activate(id, 1);
        await Vote(app, id, 3);

        // Three votes are not enough, so no reminder is queued.
        await Run<IArticleService>(s => s.CreateVotingReminderNotification());
        Assert.Equal(0, await MailCount("\"EmailReceivers\" = @m and \"Subject\" like 'Le délai de 7 jours%'", ("m", mail)));

        await Vote(app, id, 1);
        await Run<IArticleService>(s => s.CreateVotingReminderNotification());
        // A fourth vote triggers the reminder, and the repeated call must not queue a second one.
        await Run<IArticleService>(s => s.CreateVotingReminderNotification());
        Assert.Equal(1, await MailCount("\"EmailReceivers\" = @m and \"Subject\" like 'Le délai de 7 jours%'", ("m", mail)));
    }

    [Fact]
    public async Task InsertNewMail_AndContentsFromTheTemplates()
    {
        var (_, userId, _) = await app.SignUpAsync();
        var to = $"m3-{Guid.NewGuid():N}@brimedor.test";
        using var scope = app.Services.CreateScope();
        var mailing = scope.ServiceProvider.GetRequiredService<IMailingService>();

        var mail = await mailing.InsertNewMail(new ScheduledMailCreateRequest { Subject = "Sujet", Content = "Corps", EmailReceivers = to, UserId = userId, SendingDate = DateTime.Now });
        Assert.Equal(userId, mail.User.Id);
        Assert.Equal(1, await MailCount("\"Id\" = @i and \"EmailReceivers\" = @m and not \"Sent\"", ("i", mail.Id), ("m", to)));

        // The anonymous object's values appear in the HTML: Title in an h1, subject in a p,
        // Content unescaped inside a div, and the year of SendDate.
        var content = mailing.CreateMailContent(new { Title = "Titre", subject = "Objet", Content = "<b>gras</b>", SendDate = new DateTime(2024, 5, 1) }, NotificationType.Publication);
        Assert.Equal(NotificationType.Publication, content.NotificationType);
        Assert.Contains("<h1>Titre</h1>", content.Content);
        Assert.Contains("<p>Objet</p>", content.Content);
        Assert.Contains("<div><b>gras</b></div>", content.Content);
        Assert.Contains("2024", content.Content);

        var notif = mailing.CreateNotifContent(new { Subject = "Commentaire reçu", Content = "Bravo" }, NotificationType.Commentaire);
        // The notification text is the subject and the content joined by " : ".
        Assert.Equal("Commentaire reçu : Bravo", notif.Content.Trim());
    }

    [Fact]
    public async Task InsertNewMail_WithoutReceivers_IsRefused()
    {
        using var scope = app.Services.CreateScope();
        var mailing = scope.ServiceProvider.GetRequiredService<IMailingService>();

        var refused = await Assert.ThrowsAnyAsync<Exception>(() => mailing.InsertNewMail(new ScheduledMailCreateRequest { Subject = "Sans destinataire", Content = "x" }));

        // The exception is matched by its type name, and no row with that subject may have been
        // written.
        Assert.Equal("BadRequest", refused.GetType().Name);
        Assert.Equal(0, await MailCount("\"Subject\" = 'Sans destinataire'"));
    }
}
