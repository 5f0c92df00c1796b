/*
 * Tests for comments, annotations with their items, likes and reports, driven over HTTP and
 * checked through database rows, scheduled mails and notifications. Each test signs up its own
 * users and creates an article through Steps, then looks up generated ids with SQL filtered by
 * that article, so tests do not need to share state. Comment lookups go by text, so each comment
 * in a test needs distinct content. Report tests read the owner's mail count before acting and
 * compare it with the count after each step, so mails from earlier steps do not upset the check.
 */
using System.Net.Http.Json;
using Com.Brimedor.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Com.Brimedor.Tests;

/// <summary>Comments, annotations and reports.</summary>
[Collection("app")]
public class InteractionsTests(AppFixture app)
{
    private static readonly string Pdf = Convert.ToBase64String("%PDF-1.4 une pièce jointe"u8.ToArray());

    private static async Task<long> CommentAsync(HttpClient client, long articleId, string content, long? parentId = null, object[] documents = null)
    {
        // The endpoint's data must be true; it does not return the new id, hence the query on the
        // next line.
        Assert.True((bool)await Steps.Data(await client.PostAsJsonAsync($"/Articles/{articleId}/comment", new { comment = content, parentId, sources = documents, isStatique = true })));
        // The id is found by article and exact text, so Single fails if two comments on the
        // article share the same content.
        return (long)(await Steps.Rows("select id from brimedor.\"LH_COMMENTAIRE\" where \"ArticleId\" = @a and \"Content\" = @c", ("a", articleId), ("c", content))).Single();
    }

    private static Task<HttpResponseMessage> Like(HttpClient client, long articleId, long commentId, bool isLike)
        => client.PostAsJsonAsync($"/Articles/{commentId}/like-dislike-comment", new { isLike });

    private static async Task<JToken> CommentOf(HttpClient client, long articleId, long commentId)
        => (await Steps.Data(await client.GetAsync($"/Articles/{articleId}")))["comments"]!.Single(c => (long)c["id"] == commentId);

    [Fact]
    public async Task CommentReplyListLikeDislikeDelete()
    {
        var (owner, ownerId, _) = await app.SignUpAsync();
        var (other, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);

        // The first comment carries one pdf attachment; a second user then replies to it by
        // passing its id as parentId.
        var commentId = await CommentAsync(owner, id, "Premier commentaire", documents: [new { contentBase64 = Pdf, reference = "piece", type = "pdf" }]);
        var replyId = await CommentAsync(other, id, "Une réponse", commentId);

        var listed = await Steps.Data(await other.GetAsync($"/Articles/{id}/comment"));
        var comment = listed.Single(c => (long)c["id"] == commentId);
        Assert.Equal("piece", (string)comment["sources"]!.Single()["champsReference"]);
        Assert.Equal("%PDF-1.4 une pièce jointe", await app.StandIns.GetStringAsync((string)comment["sources"]!.Single()["source"]));
        // The reply is nested under its parent's replies, and the listing is read by a user who is
        // not the owner.
        Assert.Equal(replyId, (long)comment["replies"]!.Single()["id"]);

        await Steps.Data(await Like(owner, id, commentId, true));
        await Steps.Data(await Like(other, id, commentId, false));
        var counted = (await Steps.Data(await other.GetAsync($"/Articles/{id}/comment"))).Single(c => (long)c["id"] == commentId);
        // A like from one user and a dislike from another give one of each, and user.userId is the
        // comment's author.
        Assert.Equal((1, 1, ownerId), ((int)counted["nbLike"], (int)counted["nbDislike"], (string)counted["user"]!["userId"]));

        Assert.True((bool)await Steps.Data(await owner.DeleteAsync($"/Articles/{id}/comment/{commentId}")));
        // Deleting the parent also removes its reply and its like rows.
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_COMMENTAIRE\" where id in (@c, @r)", ("c", commentId), ("r", replyId)));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_LIKE_COMMENTAIRE\" where idcommentaire = @c", ("c", commentId)));
    }

    [Fact]
    public async Task SecondLikeTakesItBack_DislikeTurnsALikeOver()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        var commentId = await CommentAsync(owner, id, "À aimer");

        await Steps.Data(await Like(owner, id, commentId, true));
        // A second like by the same user takes the first back and deletes the row, rather than
        // adding a second one.
        await Steps.Data(await Like(owner, id, commentId, true));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_LIKE_COMMENTAIRE\" where idcommentaire = @c", ("c", commentId)));

        await Steps.Data(await Like(owner, id, commentId, true));
        await Steps.Data(await Like(owner, id, commentId, false));
        var row = await Steps.Rows("select concat_ws('|', \"AddMyLike\", \"AddMyDisLike\") from brimedor.\"LH_LIKE_COMMENTAIRE\" where idcommentaire = @c", ("c", commentId));
        // Postgres prints booleans as t and f in concat_ws, so "f|t" means the like was turned
        // into a dislike on the same row, not stored as a second row.
        Assert.Equal("f|t", row.Single());
        var counted = await CommentOf(owner, id, commentId);
        Assert.Equal((0, 1), ((int)counted["nbLike"], (int)counted["nbDislike"]));
    }

    [Fact]
    public async Task ReplyToUnknownParent_AndLikeOfUnknownComment_AreRefused()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);

        await Steps.Refused(await owner.PostAsJsonAsync($"/Articles/{id}/comment", new { comment = "orphelin", parentId = 987654321 }));
        await Steps.Refused(await Like(owner, id, 987654321, true));
        // Both refusals must leave the article with no comments.
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_COMMENTAIRE\" where \"ArticleId\" = @a", ("a", id)));
    }

    private static object Card(params string[] items) => new
    {
        annotationText = "Le passage annoté",
        cardObject = "objet", cardCharm = "charme", cardType = "note", cardPosition = "Top", cardTop = 12.5,
        sources = items.Select(name => new { name, description = "desc " + name, commentary = "com " + name, statusType = "On", sourceUrl = "http://exemple.test/" + name }).ToArray()
    };

    /// <summary>
    /// Ordered by id, so items come back in creation order.
    /// </summary>
    private static Task<List<object>> Items(long annotationId)
        => Steps.Rows("select id from brimedor.\"LH_ANNOTATION_ITEM\" where id_annotation = @a order by id", ("a", annotationId));

    [Fact]
    public async Task AnnotationsCreateAddGetListUpdateLikeDelete()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);

        Assert.True((bool)await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{id}/annotation", Card("un", "deux"))));
        Assert.True((bool)await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{id}/annotation", Card("trois"))));
        var annotationId = (long)(await Steps.Rows("select id from brimedor.\"LH_ANNOTATION\" where \"ArticleId\" = @a", ("a", id))).Single();
        var items = (await Items(annotationId)).Cast<long>().ToList();
        Assert.Equal(3, items.Count);
        Assert.Equal("trois|desc trois|com trois", (await Steps.Rows("select concat_ws('|', \"Name\", \"Description\", \"Commentary\") from brimedor.\"LH_ANNOTATION_ITEM\" where id = @i", ("i", items[2]))).Single());

        var byId = await Steps.Data(await owner.GetAsync($"/Articles/{id}/annotation/{annotationId}"));
        Assert.Equal(3, byId["annotationItems"]!.Count());
        var slug = (string)(await Steps.Rows("select \"Slug\" from brimedor.\"LH_ANNOTATION\" where id = @a", ("a", annotationId))).Single();
        Assert.Equal(annotationId, (long)(await Steps.Data(await owner.GetAsync($"/Articles/{id}/annotation?slug={slug}")))["id"]);
        // The passage text is escaped because it holds spaces and an accented letter.
        Assert.Equal(annotationId, (long)(await Steps.Data(await owner.GetAsync($"/Articles/{id}/annotation?text={Uri.EscapeDataString("Le passage annoté")}")))["id"]);
        var list = await Steps.Data(await owner.GetAsync($"/Articles/{id}/annotation/all?page=1&pageSize=10"));
        Assert.Equal(annotationId, (long)list["rows"]!.Single()["id"]);

        await Steps.Data(await owner.PutAsJsonAsync($"/Articles/{id}/annotation/{items[0]}", new { content = "contenu revu" }));
        await Steps.Data(await owner.PutAsJsonAsync($"/Articles/{id}/annotation/{items[0]}/update-status", new { status = "activer" }));
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{items[0]}/like-dislike-annotationitem", new { isLike = true }));
        var item = (await Steps.Data(await owner.GetAsync($"/Articles/{id}/annotation/{annotationId}")))["annotationItems"]!.First();
        // First() must be items[0], so the item order in the response is taken to follow creation
        // order.
        Assert.Equal(("contenu revu", "Activer", 1), ((string)item["content"], (string)item["status"], (int)item["nbLike"]));

        await Steps.Data(await owner.DeleteAsync($"/Articles/{id}/annotation/item/{items[1]}"));
        Assert.Equal(2, (await Items(annotationId)).Count);
        await Steps.Data(await owner.DeleteAsync($"/Articles/{id}/annotation/{annotationId}"));
        // Deleting the annotation removes its remaining items as well.
        Assert.Empty(await Items(annotationId));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_ANNOTATION\" where id = @a", ("a", annotationId)));
    }

    [Fact]
    public async Task UnknownStatus_UnknownItem_AndDislike_Rules()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{id}/annotation", Card("seul")));
        var itemId = (long)(await Steps.Rows("select i.id from brimedor.\"LH_ANNOTATION_ITEM\" i join brimedor.\"LH_ANNOTATION\" a on a.id = i.id_annotation where a.\"ArticleId\" = @a", ("a", id))).Single();

        await Steps.Refused(await owner.PutAsJsonAsync($"/Articles/{id}/annotation/{itemId}/update-status", new { status = "Inconnu" }));
        // Count reads the Status column itself here; 0 means the refused status changed nothing.
        Assert.Equal(0, await Steps.Count("select \"Status\" from brimedor.\"LH_ANNOTATION_ITEM\" where id = @i", ("i", itemId)));
        await Steps.Refused(await owner.PutAsJsonAsync($"/Articles/{id}/annotation/987654321", new { content = "x" }));
        await Steps.Refused(await owner.DeleteAsync($"/Articles/{id}/annotation/item/987654321"));

        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{itemId}/like-dislike-annotationitem", new { isLike = true }));
        // Unlike comment likes, a second like on an item leaves a single row, and a dislike then
        // removes it.
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{itemId}/like-dislike-annotationitem", new { isLike = true }));
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"LikeAnnotationItems\" where \"AnnotationItemId\" = @i", ("i", itemId)));
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{itemId}/like-dislike-annotationitem", new { isLike = false }));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LikeAnnotationItems\" where \"AnnotationItemId\" = @i", ("i", itemId)));
    }

    [Fact]
    public async Task List_ShowsACreatorsAnnotationsToThemAndToAnonymous_NotToAStranger()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var (stranger, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{id}/annotation", Card("a")));

        // The creator's annotation shows to an anonymous client but not to another signed-in user.
        Assert.Single((await Steps.Data(await app.CreateClient().GetAsync($"/Articles/{id}/annotation/all")))["rows"]!);
        Assert.Empty((await Steps.Data(await stranger.GetAsync($"/Articles/{id}/annotation/all")))["rows"]!);
    }

    private static Task<HttpResponseMessage> Report(HttpClient client, long articleId, string what, long itemId, string motif = "Contenu déplacé")
        => client.PostAsJsonAsync($"/Articles/{articleId}/{what}/{itemId}/signal", new { motif, raison = "Spam", annotationContent = what });

    private static async Task<long> ReportId(string column, long itemId)
        => (long)(await Steps.Rows($"select min(\"Id\") from brimedor.\"Signalements\" where \"{column}\" = @i", ("i", itemId))).Single();

    private static Task<long> MailsTo(string mail) => Steps.Count("select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m", ("m", mail));

    [Fact]
    public async Task ReportCommentAndAnnotation_RefuseSecond_ApproveRejectDelete()
    {
        var (owner, _, ownerMail) = await app.SignUpAsync();
        var (reporter, _, _) = await app.SignUpAsync();
        var (secondReporter, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        var commentId = await CommentAsync(owner, id, "Un commentaire signalé");
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{id}/annotation", Card("signalée")));
        var itemId = (long)(await Steps.Rows("select i.id from brimedor.\"LH_ANNOTATION_ITEM\" i join brimedor.\"LH_ANNOTATION\" a on a.id = i.id_annotation where a.\"ArticleId\" = @a", ("a", id))).Single();
        var mails = await MailsTo(ownerMail);

        Assert.True((bool)await Steps.Data(await Report(reporter, id, "comment", commentId)));
        Assert.True((bool)await Steps.Data(await Report(reporter, id, "annotation", itemId)));
        Assert.Contains("déjà signalé", await Steps.Refused(await Report(reporter, id, "comment", commentId)));
        Assert.True((bool)await Steps.Data(await Report(secondReporter, id, "comment", commentId)));
        // Three accepted reports give three mails to the owner; the refused one sends none.
        Assert.Equal(mails + 3, await MailsTo(ownerMail));
        var commentReport = await ReportId("CommentId", commentId);
        var annotationReport = await ReportId("AnnotationId", itemId);

        await Steps.Data(await owner.PutAsync($"/Articles/signal/{commentReport}/approve", null));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_COMMENTAIRE\" where id = @c", ("c", commentId)));
        // Approval deletes the comment, sets State to 1 and keeps its text in Contenu.
        Assert.Equal("1|Un commentaire signalé", (await Steps.Rows("select concat_ws('|', \"State\", \"Contenu\") from brimedor.\"Signalements\" where \"Id\" = @s", ("s", commentReport))).Single());
        Assert.Equal(mails + 4, await MailsTo(ownerMail));

        await Steps.Data(await owner.PutAsync($"/Articles/signal/{annotationReport}/reject", null));
        // Rejection sets State to 2, leaves the item in place and sends one more mail to the
        // owner.
        Assert.Equal(2, await Steps.Count("select \"State\" from brimedor.\"Signalements\" where \"Id\" = @s", ("s", annotationReport)));
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"LH_ANNOTATION_ITEM\" where id = @i", ("i", itemId)));
        Assert.Equal(mails + 5, await MailsTo(ownerMail));

        await Steps.Data(await owner.DeleteAsync($"/Articles/signal/{annotationReport}"));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"Signalements\" where \"Id\" = @s", ("s", annotationReport)));

        // an approved report on another user's comment tells that comment's author, not the article's owner
        var (author, authorId, authorMail) = await app.SignUpAsync();
        var othersComment = await CommentAsync(author, id, "Le commentaire d'un autre");
        await Steps.Data(await Report(reporter, id, "comment", othersComment));
        var (authorMails, ownerMails) = (await MailsTo(authorMail), await MailsTo(ownerMail));
        await Steps.Data(await owner.PutAsync($"/Articles/signal/{await ReportId("CommentId", othersComment)}/approve", null));
        // The comment's author gets the mail and a "supprimé" notification, and the owner's count
        // does not move.
        Assert.Equal((authorMails + 1, ownerMails), (await MailsTo(authorMail), await MailsTo(ownerMail)));
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"Notifications\" where \"UserId\" = @u and \"Content\" like '%supprimé%'", ("u", authorId)));
    }

    [Fact]
    public async Task ApprovedAnnotationReport_RemovesTheItem_AndDeletingItTellsTheReporter()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var (reporter, reporterId, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        await Steps.Data(await owner.PostAsJsonAsync($"/Articles/{id}/annotation", Card("retirée")));
        var itemId = (long)(await Steps.Rows("select i.id from brimedor.\"LH_ANNOTATION_ITEM\" i join brimedor.\"LH_ANNOTATION\" a on a.id = i.id_annotation where a.\"ArticleId\" = @a", ("a", id))).Single();
        await Steps.Data(await Report(reporter, id, "annotation", itemId));
        var reportId = await ReportId("AnnotationId", itemId);

        await Steps.Data(await owner.PutAsync($"/Articles/signal/{reportId}/approve", null));
        // Approving an annotation report removes the reported item.
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_ANNOTATION_ITEM\" where id = @i", ("i", itemId)));

        await Steps.Data(await owner.DeleteAsync($"/Articles/signal/{reportId}"));
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"Signalements\" where \"Id\" = @s", ("s", reportId)));
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"Notifications\" where \"UserId\" = @u and \"Content\" like '%signalement%'", ("u", reporterId)));
        // Once the report is deleted, approving it again is refused.
        await Steps.Refused(await owner.PutAsync($"/Articles/signal/{reportId}/approve", null));
    }

    [Fact]
    public async Task DeletingAReportedComment_KeepsTheReportWithItsText()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var (reporter, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        var commentId = await CommentAsync(owner, id, "Texte gardé");
        await Steps.Data(await Report(reporter, id, "comment", commentId));
        var reportId = await ReportId("CommentId", commentId);

        await Steps.Data(await owner.DeleteAsync($"/Articles/{id}/comment/{commentId}"));

        // coalesce turns the nulled CommentId into an empty string, so "|Texte gardé" means the
        // link is cleared while the text stays in the report.
        Assert.Equal("|Texte gardé", (await Steps.Rows("select concat_ws('|', coalesce(\"CommentId\"::text, ''), \"Contenu\") from brimedor.\"Signalements\" where \"Id\" = @s", ("s", reportId))).Single());
    }
}
