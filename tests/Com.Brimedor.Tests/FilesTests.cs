/*
 * Tests for article file uploads (whole, split into parts and joined afterwards), base64 documents
 * and the resources list, all run against the app over HTTP and then checked by querying its
 * database. Each test signs up fresh users through AppFixture and creates its own article with
 * Steps.Article, so rows and mail counts can be filtered by the new ids and addresses. Steps wraps
 * the response envelope: Data asserts success and returns the "data" token, Refused asserts a 400
 * and returns the body text, and Rows and Count run SQL through AppFixture.Query.
 * InteractionsTests also uses Steps, so changing its assertions or return shapes affects those
 * tests too.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Com.Brimedor.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Com.Brimedor.Tests;

/// <summary>Article uploads (also by parts), documents and resources.</summary>
[Collection("app")]
public class FilesTests(AppFixture app)
{
    /// <summary>
    /// Fixed upload payload; later asserts compare the stored blob with these exact bytes.
    /// </summary>
    private static readonly byte[] Png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3, 4, 5];

    /// <summary>
    /// Builds a multipart form with one text part per (name, value) pair, in the order given; files
    /// are added afterwards with AddFile.
    /// </summary>
    private static MultipartFormDataContent Form(params (string Name, string Value)[] fields)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
        return form;
    }

    private static void AddFile(MultipartFormDataContent form, string field, string fileName, byte[] bytes)
        => form.Add(new ByteArrayContent(bytes), field, fileName);

    [Fact]
    public async Task UploadTwoFiles_StoresThemAsTheArticlesDocuments()
    {
        var (owner, _, mail) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        var form = Form();
        AddFile(form, "Files", "cover.png", Png);
        AddFile(form, "Files", "notes.txt", Encoding.UTF8.GetBytes("des notes"));

        // Both files go in under the same "Files" field in a single PUT, and the envelope's data
        // must be true.
        Assert.True((bool)await Steps.Data(await owner.PutAsync($"/Articles/upload/{id}", form)));

        // concat_ws packs the three columns into one string per row, split on '|' here; ordering
        // by id keeps upload order, so rows[0] is cover.png and rows[i][2] is its Source URL.
        var rows = (await Steps.Rows("select concat_ws('|', \"Reference\", \"Type\", \"Source\") from brimedor.\"LH_SOURCE\" where \"IdArticle\" = @id order by id", ("id", id)))
            .Cast<string>().Select(r => r.Split('|')).ToList();
        Assert.Equal(["cover.png|png", "notes.txt|txt"], rows.Select(r => $"{r[0]}|{r[1]}"));
        // The Source URL is fetched through app.StandIns, and the bytes must match what was sent.
        Assert.Equal(Png, await app.StandIns.GetByteArrayAsync(rows[0][2]));
        Assert.Equal("des notes", await app.StandIns.GetStringAsync(rows[1][2]));
        var article = await Steps.Data(await owner.GetAsync($"/Articles/{id}"));
        Assert.Equal(2, article["documents"]!.Count());
        // The owner's address is new, so the two matching mails come from this upload, one for
        // each of the two files.
        Assert.Equal(2, await Steps.Count("select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m and \"Subject\" like '%Confirmation de publication%'", ("m", mail)));
    }

    [Fact]
    public async Task UploadForAContribution_MailsTheArticlesOwner()
    {
        var (owner, _, ownerMail) = await app.SignUpAsync();
        var (contributor, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        // UploadType CreateContribution, sent by a user who is not the owner, is expected to mail
        // the owner a contribution request rather than a publication confirmation.
        var form = Form(("UploadType", "CreateContribution"));
        AddFile(form, "Files", "apport.txt", Encoding.UTF8.GetBytes("mon apport"));

        Assert.True((bool)await Steps.Data(await contributor.PutAsync($"/Articles/upload/{id}", form)));

        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m and \"Subject\" like '%demande de contribution%'", ("m", ownerMail)));
    }

    [Fact]
    public async Task UploadWithoutFiles_IsRefused()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);

        // The form has a Title field but no file part, so the refusal text must contain "Aucun
        // fichier".
        var response = await owner.PutAsync($"/Articles/upload/{id}", Form(("Title", "rien")));

        Assert.Contains("Aucun fichier", await Steps.Refused(response));
    }

    [Fact]
    public async Task UploadInThreeParts_ConcatenatesThemIntoOneDocument_AndTellsTheFollowers()
    {
        var (owner, _, _) = await app.SignUpAsync();
        var (_, followerId, followerMail) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        var content = Encoding.UTF8.GetBytes("Un document envoyé en trois morceaux, puis recollé.");
        // Parts are cut from the base64 text, not from the raw bytes; the cuts at 8 and 16 are
        // multiples of 4, so every part before the last holds whole base64 groups.
        var base64 = Convert.ToBase64String(content);
        var key = "doc" + Guid.NewGuid().ToString("N");
        var parts = new[] { base64[..8], base64[8..16], base64[16..] };
        const string notifications = "select count(*) from brimedor.\"Notifications\" where \"UserId\" = @u";
        const string mails = "select count(*) from brimedor.\"ScheduledMails\" where \"EmailReceivers\" = @m";
        // The follower's counts are read before uploading, so anything sign-up created is not
        // mistaken for the delta checked at the end.
        var (notified, mailed) = (await Steps.Count(notifications, ("u", followerId)), await Steps.Count(mails, ("m", followerMail)));

        for (var n = 1; n <= 3; n++)
        {
            // All parts share one Key and TotalPart 3; Part counts from 1, and FollowerIds names
            // the user to be told.
            var form = Form(("FileInstanceDocument.Key", key), ("Part", n.ToString()), ("TotalPart", "3"), ("FollowerIds", followerId));
            AddFile(form, "File", $"part{n}", Encoding.ASCII.GetBytes(parts[n - 1]));
            Assert.True((bool)await Steps.Data(await owner.PutAsync($"/Articles/upload_by_part/{id}", form)));
        }

        // After the third part, exactly one LH_SOURCE row must exist with Reference equal to the
        // key, and its blob must decode back to the original bytes.
        var source = (string)(await Steps.Rows("select \"Source\" from brimedor.\"LH_SOURCE\" where \"IdArticle\" = @id and \"Reference\" = @k", ("id", id), ("k", key))).Single();
        Assert.Equal(content, await app.StandIns.GetByteArrayAsync(source));
        // Three notifications and three mails are expected, one per part sent.
        Assert.Equal(notified + 3, await Steps.Count(notifications, ("u", followerId)));
        Assert.Equal(mailed + 3, await Steps.Count(mails, ("m", followerMail)));
    }

    [Fact]
    public async Task ConcatFile_JoinsTheKeptParts_AndRefusesAMissingPart()
    {
        var (owner, ownerId, _) = await app.SignUpAsync();
        var id = await Steps.Article(owner);
        var key = "doc" + Guid.NewGuid().ToString("N");
        var base64 = Convert.ToBase64String(Png);
        for (var n = 1; n <= 2; n++)
        {
            // TotalPart is 5 but only two parts are sent, so the upload never completes by itself;
            // the join must come from concat_file.
            var form = Form(("FileInstanceDocument.Key", key), ("Part", n.ToString()), ("TotalPart", "5"), ("FollowerIds", ownerId));
            AddFile(form, "File", $"part{n}", Encoding.ASCII.GetBytes(n == 1 ? base64[..8] : base64[8..]));
            await Steps.Data(await owner.PutAsync($"/Articles/upload_by_part/{id}", form));
        }

        var missing = await owner.PostAsync($"/Articles/concat_file/{id}", Form(("BlobReference", key), ("FileReference", key), ("PartCount", "3")));
        Assert.False(missing.IsSuccessStatusCode);
        Assert.Equal(0, await Steps.Count("select count(*) from brimedor.\"LH_SOURCE\" where \"IdArticle\" = @id", ("id", id)));

        // BlobReference picks the stored parts and FileReference names the joined document; with
        // PartCount 2 the two base64 halves rejoin into the original bytes.
        Assert.True((bool)await Steps.Data(await owner.PostAsync($"/Articles/concat_file/{id}", Form(("BlobReference", key), ("FileReference", "joined"), ("PartCount", "2")))));
        var source = (string)(await Steps.Rows("select \"Source\" from brimedor.\"LH_SOURCE\" where \"IdArticle\" = @id and \"Reference\" = 'joined'", ("id", id))).Single();
        Assert.Equal(Png, await app.StandIns.GetByteArrayAsync(source));
    }

    [Fact]
    public async Task Base64Document_DownloadsBackByteForByte()
    {
        var (client, _, _) = await app.SignUpAsync();
        // 600 bytes from i * 7 cast to byte, which wraps modulo 256 (i = 37 gives 259, stored as
        // 3), so many byte values appear.
        var bytes = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();

        var answer = await AppFixture.Body(await client.PostAsJsonAsync("/document/upload", new { file = new { name = "bilan.bin", base64 = Convert.ToBase64String(bytes) } }));
        var fileName = (string)answer["fileName"];
        // The stored name must end in "_bilan.bin", so the server adds a prefix and an underscore
        // to the given name.
        Assert.EndsWith("_bilan.bin", fileName);
        // The answer's path is read straight from disk, which works because the app runs in the
        // test process's file system.
        Assert.Equal(bytes, await File.ReadAllBytesAsync((string)answer["path"]));

        var download = await client.GetAsync($"/document/{(long)answer["id"]}/download");
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        Assert.Equal(bytes, await download.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task UnknownDocumentAndBadBase64_AnswerBadRequest()
    {
        var (client, _, _) = await app.SignUpAsync();

        var unknown = await client.GetAsync("/document/987654321/download");
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        // The 400 message for a missing document must contain the requested id.
        Assert.Contains("987654321", (string)(await AppFixture.Body(unknown))["message"]);

        // Text that is not base64 must be refused with 400, not stored.
        var bad = await client.PostAsJsonAsync("/document/upload", new { file = new { name = "x.bin", base64 = "pas du base64 !" } });
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
    }

    [Fact]
    public async Task AddTwoResources_ListHoldsThem()
    {
        var (client, _, _) = await app.SignUpAsync();
        var first = "Ressource-" + Guid.NewGuid().ToString("N");
        var second = "Ressource-" + Guid.NewGuid().ToString("N");

        // Each POST returns the whole resource list, so the answer to the second call must already
        // hold both labels.
        await Steps.Data(await client.PostAsJsonAsync("/Resources", new { label = first }));
        var afterSecond = await Steps.Data(await client.PostAsJsonAsync("/Resources", new { label = second }));

        Assert.Contains(first, afterSecond.Values<string>());
        Assert.Contains(second, afterSecond.Values<string>());
        // An anonymous client lists the same labels in the same order as the second POST returned.
        var listed = (await Steps.Data(await app.CreateClient().GetAsync("/Resources"))).Values<string>().ToList();
        Assert.Equal(afterSecond.Values<string>(), listed);
        // The label must be stored only once in the Value column.
        Assert.Equal(1, await Steps.Count("select count(*) from brimedor.\"Resources\" where \"Value\" = @v", ("v", second)));
    }
}

/// <summary>Steps shared by FilesTests, InteractionsTests, SupportTests and MailTests.</summary>
internal static class Steps
{
    /// <summary>
    /// Creates a public article with the given title and returns its id from the envelope data;
    /// Data fails the test if creation is refused.
    /// </summary>
    public static async Task<long> Article(HttpClient owner, string title = "Un article")
        => (long)(await Data(await owner.PostAsJsonAsync("/Articles", new { title, description = "Sa description", regime = "Public", tags = new[] { "essai" } })))["id"];

    /// <summary>The data of a successful envelope.</summary>
    public static async Task<JToken> Data(HttpResponseMessage response)
    {
        // The body is read before the assert, so a failing message can show the status code, the
        // body's "info" field and the second line of error.stackTrace when there is one.
        var body = await AppFixture.Body(response);
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}: {body["info"]} {((string)body.SelectToken("error.stackTrace"))?.Split('\n').Skip(1).FirstOrDefault()}");
        // Returns only the "data" token; callers cast it to bool, long or read its fields as the
        // endpoint needs.
        return body["data"];
    }

    /// <summary>The message of a 400 answer.</summary>
    public static async Task<string> Refused(HttpResponseMessage response)
    {
        var body = await AppFixture.Body(response);
        // Fails unless the status is exactly 400; the whole body is put in the message to show
        // what came back instead.
        Assert.True(response.StatusCode == HttpStatusCode.BadRequest, $"{(int)response.StatusCode}: {body}");
        // Returns the whole body as text, so callers can look for a phrase anywhere in it with
        // Assert.Contains.
        return body.ToString();
    }

    public static Task<List<object>> Rows(string sql, params (string, object)[] args) => AppFixture.Query(sql, args);

    /// <summary>
    /// Requires exactly one row (Single throws otherwise) and converts its value to long, so it can
    /// also read one numeric column, not only count(*).
    /// </summary>
    public static async Task<long> Count(string sql, params (string, object)[] args) => Convert.ToInt64((await Rows(sql, args)).Single());
}
