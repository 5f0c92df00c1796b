using Xunit;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Com.Brimedor.Tests.Support;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Com.Brimedor.Tests.Support.AppFixture;

namespace Com.Brimedor.Tests;

/// <summary>Accounts through /Users, and the [Authorize] rule.</summary>
[Collection("app")]
public class AccountsTests(AppFixture app)
{
    private const string UserBy = "SELECT {0} FROM brimedor.\"Users\" WHERE \"Id\" = @id";

    private static string NewMail() => $"acc-{Guid.NewGuid():N}@brimedor.test";
    private static string Sha256(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLower();

    private static async Task<(int Status, JToken Data, string Info)> Send(HttpResponseMessage r)
    {
        var body = await Body(r);
        return ((int)r.StatusCode, body["data"], (string)body["info"]);
    }

    private HttpClient Client(string token = null)
    {
        var client = app.CreateClient();
        if (token != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    private static async Task<object> UserColumn(string column, string id)
        => (await Query(string.Format(UserBy, column), ("id", id))).SingleOrDefault() is var v and not DBNull ? v : null;

    /// <summary>Signs up by mail: the token, the new user's id and its mail.</summary>
    private async Task<(HttpClient Client, string Id, string Mail)> SignUp()
    {
        var mail = NewMail();
        var (status, data, _) = await Send(await Client().PostAsJsonAsync("/Users/create-by-mail", new { mail }));
        Assert.Equal(200, status);
        return (Client((string)data["accessToken"]), (string)data["user"]["userId"], mail);
    }

    [Fact]
    public async Task SignUp_SetPassword_LogIn_TokenAccepted()
    {
        var (client, id, mail) = await SignUp();
        Assert.Equal(mail, await UserColumn("\"Mail\"", id));
        Assert.Single(await Query("SELECT 1 FROM brimedor.\"ScheduledMails\" WHERE \"UserId\" = @id", ("id", id)));

        var set = await Send(await client.PostAsJsonAsync("/Users/set-password", new { mail, password = "S3cret!", token = "t" }));
        Assert.Equal(200, set.Status);
        Assert.Equal(Sha256("S3cret!"), await UserColumn("\"Password\"", id));

        var login = await Send(await Client().PostAsJsonAsync("/Users/login", new { email = mail, password = "S3cret!" }));
        Assert.Equal(200, login.Status);
        Assert.Equal(id, (string)login.Data["user"]["userId"]);
        var me = await Send(await Client((string)login.Data["accessToken"]).GetAsync($"/Users/{id}"));
        Assert.Equal(200, me.Status);
        Assert.Equal(mail, (string)me.Data["email"]);
    }

    [Fact]
    public async Task WrongPasswordAndUsedAddress_Refused()
    {
        var (client, id, mail) = await SignUp();
        await client.PostAsJsonAsync("/Users/set-password", new { mail, password = "right", token = "t" });

        Assert.Equal(400, (await Send(await Client().PostAsJsonAsync("/Users/login", new { email = mail, password = "wrong" }))).Status);
        var again = await Send(await Client().PostAsJsonAsync("/Users/create-by-mail", new { mail }));
        Assert.Equal(400, again.Status);
        Assert.Contains("already been used", again.Info);
        Assert.Single(await Query("SELECT 1 FROM brimedor.\"Users\" WHERE \"Mail\" = @m", ("m", mail)));

        // a token sets its own user's password, not the password of the mail it names
        var (intruder, _, _) = await SignUp();
        await intruder.PostAsJsonAsync("/Users/set-password", new { mail, password = "hijack", token = "t" });
        Assert.Equal(Sha256("right"), await UserColumn("\"Password\"", id));
    }

    private object Encrypt(object payload, byte[] key = null)
    {
        using var aes = Aes.Create();
        aes.Key = key ?? Convert.FromBase64String(app.Services.GetRequiredService<IConfiguration>()["OAuth:Key"]);
        var iv = RandomNumberGenerator.GetBytes(16);
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload)), iv, PaddingMode.PKCS7);
        return new { iv = Convert.ToBase64String(iv), token = Convert.ToBase64String(cipher) };
    }

    [Fact]
    public async Task OAuth_CreatesUserOnFirstSight_ThenFindsIt()
    {
        var mail = NewMail();
        var payload = new { address = "0x" + Guid.NewGuid().ToString("N"), email = mail, loginStep = 2, referralCode = "REF-7" };
        var first = await Send(await Client().PostAsJsonAsync("/Users/oauth", Encrypt(payload)));
        Assert.Equal(200, first.Status);
        var id = (string)first.Data["user"]["userId"];
        Assert.Equal(2, await UserColumn("\"LoginStep\"", id));
        Assert.Equal("REF-7", await UserColumn("\"ReferralCode\"", id));
        Assert.Equal(payload.address, await UserColumn("\"WalletID\"", id));
        Assert.Equal(HttpStatusCode.OK, (await Client((string)first.Data["accessToken"]).GetAsync($"/Users/{id}")).StatusCode);

        Assert.Equal("NEW_USER", (string)first.Data["type"]);
        var second = await Send(await Client().PostAsJsonAsync("/Users/oauth", Encrypt(payload)));
        Assert.Equal(id, (string)second.Data["user"]["userId"]);
        Assert.Equal("OLD_USER", (string)second.Data["type"]);
        Assert.Single(await Query("SELECT 1 FROM brimedor.\"Users\" WHERE \"Mail\" = @m", ("m", mail)));

        var forged = await Client().PostAsJsonAsync("/Users/oauth", Encrypt(payload, RandomNumberGenerator.GetBytes(32)));
        Assert.Equal(HttpStatusCode.BadRequest, forged.StatusCode);
    }

    [Fact]
    public async Task OAuth_AddressOnly_OneAccountPerAddress()
    {
        async Task<string> Login(string address)
        {
            var r = await Send(await Client().PostAsJsonAsync("/Users/oauth", Encrypt(new { address })));
            Assert.True(r.Status == 200, r.Info);
            return (string)r.Data["user"]["userId"];
        }
        var (a, b) = ("0xA" + Guid.NewGuid().ToString("N"), "0xB" + Guid.NewGuid().ToString("N"));
        var first = await Login(a);
        Assert.NotNull(first);
        Assert.Equal(first, await Login(a));
        Assert.NotEqual(first, await Login(b));
    }

    [Fact]
    public async Task Otp_MailedCode_CheckedAtMpc()
    {
        var mail = NewMail();
        var userId = Guid.NewGuid().ToString("N");
        var ask = await Send(await Client().PostAsJsonAsync("/Users/otp", new { seed = 4242, user_id = userId, email = mail, username = "Otto" }));
        Assert.Equal(200, ask.Status);
        var otp = (string)JToken.Parse(await app.StandIns.GetStringAsync($"/otp/last?user={userId}"))["otp"];
        var content = (string)(await Query("SELECT \"Content\" FROM brimedor.\"ScheduledMails\" WHERE \"EmailReceivers\" = @m", ("m", mail))).Single();
        Assert.Contains(otp, content);

        var check = new { seed = 4242, user_id = userId, otp };
        var ok = await Send(await Client().PostAsJsonAsync("/Users/otp-checking", check));
        Assert.Equal(200, ok.Status);
        Assert.Equal(Sha256(userId), (string)ok.Data["response"]["hashed_user_id"]);
        Assert.StartsWith("04", (string)ok.Data["response"]["public_key"]);
        // the code is used: the MPC gives no key for it again
        var reused = await Send(await Client().PostAsJsonAsync("/Users/otp-checking", check));
        Assert.Null((string)reused.Data?["response"]?["hashed_user_id"]);
    }

    [Fact]
    public async Task Otp_AddressInUse_Refused()
    {
        var (_, _, mail) = await SignUp();
        var userId = Guid.NewGuid().ToString("N");
        var r = await Send(await Client().PostAsJsonAsync("/Users/otp", new { seed = 1, user_id = userId, email = mail }));
        Assert.Equal(400, r.Status);
        Assert.Equal(HttpStatusCode.NotFound, (await app.StandIns.GetAsync($"/otp/last?user={userId}")).StatusCode);
        Assert.Empty(await Query("SELECT 1 FROM brimedor.\"ScheduledMails\" WHERE \"EmailReceivers\" = @m AND \"Subject\" LIKE '%code%'", ("m", mail)));
    }

    private async Task<string> RequestReset(string id, string mail)
    {
        var r = await Send(await Client().PostAsJsonAsync("/Users/request-reset-password", new { email = mail }));
        Assert.Equal(200, r.Status);
        var content = (string)(await Query("SELECT \"Content\" FROM brimedor.\"ScheduledMails\" WHERE \"UserId\" = @id AND \"Subject\" LIKE 'R%initialisation%' ORDER BY \"Id\" DESC", ("id", id))).First();
        return Regex.Match(content, "<strong>([^<]+)</strong>").Groups[1].Value;
    }

    private async Task<int> Reset(string mail, string token, string password)
        => (await Send(await Client().PostAsJsonAsync("/Users/reset-password", new { mail, token, password }))).Status;

    [Fact]
    public async Task ResetPassword_WithMailedToken()
    {
        var (_, id, mail) = await SignUp();
        var token = await RequestReset(id, mail);
        Assert.Single(await Query("SELECT 1 FROM brimedor.\"PasswordResetTokens\" WHERE \"UserId\" = @id AND \"Token\" = @t", ("id", id), ("t", token)));

        Assert.Equal(200, await Reset(mail, token, "N3w-pass"));
        Assert.Equal(Sha256("N3w-pass"), await UserColumn("\"Password\"", id));
        Assert.Equal(HttpStatusCode.OK, (await Client().PostAsJsonAsync("/Users/login", new { email = mail, password = "N3w-pass" })).StatusCode);
    }

    [Fact]
    public async Task WrongUsedOrExpiredToken_Refused()
    {
        var (_, id, mail) = await SignUp();
        Assert.Equal(400, (await Send(await Client().PostAsJsonAsync("/Users/request-reset-password", new { email = NewMail() }))).Status);

        var token = await RequestReset(id, mail);
        Assert.Equal(400, await Reset(mail, token + "x", "p1"));
        Assert.Equal(400, await Reset(NewMail(), token, "p1"));
        Assert.Equal(200, await Reset(mail, token, "p1"));
        Assert.Equal(400, await Reset(mail, token, "p2"));

        var late = await RequestReset(id, mail);
        await Query("UPDATE brimedor.\"PasswordResetTokens\" SET \"CreatedTime\" = now() - interval '31 minutes' WHERE \"Token\" = @t RETURNING 1", ("t", late));
        Assert.Equal(400, await Reset(mail, late, "p3"));
        Assert.Equal(0d, (await Query("SELECT \"ExpiredTime\" FROM brimedor.\"PasswordResetTokens\" WHERE \"Token\" = @t", ("t", late))).Single());
        Assert.Equal(Sha256("p1"), await UserColumn("\"Password\"", id));
    }

    [Fact]
    public async Task UserAdministration()
    {
        var (client, id, mail) = await SignUp();
        var (_, otherId, _) = await SignUp();
        var (_, thirdId, _) = await SignUp();
        var total = (long)(await Query("SELECT count(*) FROM brimedor.\"Users\"")).Single();

        var page = await Send(await client.GetAsync("/Users?page=1&pageSize=2"));
        Assert.Equal(2, page.Data["rows"].Count());
        Assert.Equal(total, (long)page.Data["totalRowCount"]);
        Assert.Equal(total, (long)(await Send(await client.GetAsync("/Users/count"))).Data);
        Assert.Equal(mail, (string)(await Send(await client.GetAsync($"/Users/{id}"))).Data["email"]);
        await Query("UPDATE brimedor.\"Users\" SET \"WalletID\" = @w WHERE \"Id\" = @id RETURNING 1", ("w", "0xW" + id), ("id", otherId));
        Assert.Equal(otherId, (string)(await Send(await client.GetAsync($"/Users/address/0xW{id}"))).Data["userId"]);

        Assert.Equal(200, (await Send(await client.PutAsJsonAsync($"/Users/{id}", new { username = "Ada", location = "7", referralCode = "R1", boughtAlpha = true }))).Status);
        Assert.Equal("Ada", await UserColumn("\"UserName\"", id));
        Assert.Equal("7", await UserColumn("\"Location\"", id));
        Assert.Equal(true, await UserColumn("\"BoughtAlpha\"", id));
        Assert.Equal(200, (await Send(await client.PutAsync($"/Users/{id}/step/3", null))).Status);
        Assert.Equal(3, await UserColumn("\"LoginStep\"", id));
        Assert.Equal(200, (await Send(await client.PutAsync($"/Users/{id}/toggle-voting", null))).Status);
        Assert.Equal(true, await UserColumn("\"Voted\"", id));

        var listed = NewMail();
        Assert.True((bool)(await Send(await client.PostAsJsonAsync("/Users/whitelist", new { email = listed }))).Data);
        Assert.Single(await Query("SELECT 1 FROM brimedor.\"ScheduledMails\" WHERE \"EmailReceivers\" = @m", ("m", listed)));

        Assert.Equal(200, (await Send(await client.DeleteAsync($"/Users/{thirdId}"))).Status);
        Assert.Null(await UserColumn("1", thirdId));
        Assert.Equal(200, (await Send(await client.DeleteAsync("/Users/me"))).Status);
        Assert.Null(await UserColumn("1", id));
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/Users/count")).StatusCode);
    }

    [Fact]
    public async Task Rules_LocationRange_Whitelist_Search_UnknownUser()
    {
        var (client, id, mail) = await SignUp();
        var (_, otherId, _) = await SignUp();

        var bad = await Send(await client.PutAsJsonAsync($"/Users/{id}", new { username = "Bad", location = "8" }));
        Assert.Equal(400, bad.Status);
        Assert.Equal(mail, await UserColumn("\"UserName\"", id));
        Assert.Null(await UserColumn("\"Location\"", id));
        // another user's profile is not the caller's to change
        Assert.Equal(400, (await Send(await client.PutAsJsonAsync($"/Users/{otherId}", new { username = "Hijack" }))).Status);
        Assert.NotEqual("Hijack", await UserColumn("\"UserName\"", otherId));

        Assert.False((bool)(await Send(await client.PostAsJsonAsync("/Users/whitelist", new { email = mail }))).Data);
        Assert.Single(await Query("SELECT 1 FROM brimedor.\"ScheduledMails\" WHERE \"EmailReceivers\" = @m", ("m", mail)));

        // search by name, sorted by it descending, second page of two
        var tag = Guid.NewGuid().ToString("N")[..8];
        foreach (var (n, user) in new[] { ("A", otherId), ("B", id), ("C", (await SignUp()).Id) })
            await Query("UPDATE brimedor.\"Users\" SET \"LastName\" = @n WHERE \"Id\" = @id RETURNING 1", ("n", $"Zed{tag}{n}"), ("id", user));
        var found = await Send(await client.GetAsync($"/Users?search={tag}&sorters=-LastName&page=2&pageSize=2"));
        Assert.Equal(3, (int)found.Data["totalRowCount"]);
        Assert.Equal(otherId, (string)found.Data["rows"].Single()["userId"]);

        Assert.Equal(400, (await Send(await client.GetAsync($"/Users/{Guid.NewGuid()}"))).Status);
        Assert.Equal(400, (await Send(await client.DeleteAsync($"/Users/{Guid.NewGuid()}"))).Status);
    }

    /// <summary>The actions the custom [Authorize] guards (on the action or its controller, no [AllowAnonymous]).</summary>
    private IEnumerable<(string Method, string Path)> GuardedEndpoints()
        => app.Services.GetRequiredService<EndpointDataSource>().Endpoints.OfType<RouteEndpoint>()
            .Where(e => e.Metadata.GetMetadata<ControllerActionDescriptor>() != null
                        && e.Metadata.Any(m => m.GetType().Name == "AuthorizeAttribute")
                        && e.Metadata.GetMetadata<IAllowAnonymous>() == null)
            .Select(e => (e.Metadata.GetMetadata<HttpMethodMetadata>()?.HttpMethods.First() ?? "GET",
                "/" + Regex.Replace(e.RoutePattern.RawText!, "{[^}]+}", "1")));

    [Fact]
    public async Task Authorize_EveryGuardedEndpoint_Answers401WithoutToken()
    {
        var endpoints = GuardedEndpoints().ToList();
        Assert.Contains(("GET", "/Users/count"), endpoints);
        Assert.Contains(("POST", "/Articles/1/annotation"), endpoints);
        Assert.True(endpoints.Count > 30, $"only {endpoints.Count} guarded endpoints");
        foreach (var (method, path) in endpoints)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            if (method is "POST" or "PUT") request.Content = JsonContent.Create(new { });
            var r = await Client().SendAsync(request);
            Assert.True(r.StatusCode == HttpStatusCode.Unauthorized, $"{method} {path}: {(int)r.StatusCode}");
        }
    }

    [Fact]
    public async Task Authorize_ForgedExpiredOrOrphanToken_Refused()
    {
        var (client, id, _) = await SignUp();
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Users/count")).StatusCode);

        string Jwt(string secret, string sub, DateTime expires) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            claims: [new("sub", sub)], notBefore: expires.AddDays(-8), expires: expires,
            signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(secret)), SecurityAlgorithms.HmacSha256)));
        var secret = app.Services.GetRequiredService<IConfiguration>()["Jwt:Secret"];
        foreach (var token in new[]
                 {
                     "not-a-jwt",
                     new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: [new("sub", id)], expires: DateTime.UtcNow.AddDays(1))),
                     Jwt(new string('k', 64), id, DateTime.UtcNow.AddDays(1)),
                     Jwt(secret, id, DateTime.UtcNow.AddHours(-1)),
                     Jwt(secret, Guid.NewGuid().ToString(), DateTime.UtcNow.AddDays(1)),
                 })
            Assert.Equal(HttpStatusCode.Unauthorized, (await Client(token).GetAsync("/Users/count")).StatusCode);
    }
}
