/*
 * Hosts the program under test and its outside services for every test class in the "app"
 * collection. InitializeAsync must run first. It drops the test database, starts the StandIns
 * process, waits for it to answer /health, and only then builds the host, whose start applies
 * migrations. ConfigureWebHost points the connection string, the HTTP base URLs and SMTP at local
 * services, using the same SMTP port that is passed to StandIns. The helpers sign up users with a
 * bearer token and run direct SQL on the test database.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Com.Brimedor.Tests.Support;

/// <summary>
/// The program as Program.cs joins it, over a fresh PostgreSQL database, with the stand-in
/// server (stubs/StandIns) started as its own process.
/// </summary>
public class AppFixture : WebApplicationFactory<Program>, IAsyncLifetime
{
    public const string StandInUrl = "http://127.0.0.1:5181";
    public const int SmtpPort = 2625;
    public static readonly string Database = "brimedor_tests";
    public static string ConnectionString =>
        $"Host=127.0.0.1;Port=5432;Database={Database};Username=postgres;Password=postgres";

    private Process _standIns;
    public HttpClient StandIns { get; } = new() { BaseAddress = new Uri(StandInUrl) };

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Brimedor", ConnectionString);
        foreach (var key in new[] { "Cloudinary:BaseUrl", "Stripe:BaseUrl", "Mpc:BaseUrl" })
            builder.UseSetting(key, StandInUrl);
        // RalriliaSMP is served under its own path on StandIns, while the other services share the
        // server's root.
        builder.UseSetting("RalriliaSMP:BaseUrl", StandInUrl + "/ralriliasmp");
        builder.UseSetting("appSettings:TargetCloudinaryUpload", StandInUrl + "/brimedor/raw/upload/");
        builder.UseSetting("Smtp:Host", "127.0.0.1");
        // This port must match the SMTP_PORT given to StandIns, or the mails would not reach the
        // sink.
        builder.UseSetting("Smtp:Port", SmtpPort.ToString());
    }

    public async Task InitializeAsync()
    {
        // Replacing the database name connects to the postgres maintenance database, since a
        // database cannot be dropped while connected to it.
        await using (var admin = new NpgsqlConnection(ConnectionString.Replace(Database, "postgres")))
        {
            await admin.OpenAsync();
            // FORCE ends any open sessions, so sessions left over from an earlier run cannot block
            // the drop.
            await using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {Database} WITH (FORCE)", admin);
            await drop.ExecuteNonQueryAsync();
        }
        StartStandIns();
        // StandIns must already be answering before the host builds, since the host's base URLs
        // point at it.
        _ = Server; // builds the host: migrations apply on start
    }

    private void StartStandIns()
    {
        var dir = AppContext.BaseDirectory;
        // The repository root is the part of the path before "/tests/"; if that segment is absent,
        // IndexOf returns -1 and the range throws.
        var root = dir[..dir.IndexOf("/tests/", StringComparison.Ordinal)];
        var config = dir.Contains("/Release/") ? "Release" : "Debug";
        var dll = Path.Combine(root, "stubs/StandIns/bin", config, "net10.0/StandIns.dll");
        _standIns = Process.Start(new ProcessStartInfo("dotnet", $"{dll} --urls {StandInUrl}")
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = Path.GetTempPath(),
            Environment = { ["SMTP_PORT"] = SmtpPort.ToString(), ["DATA_DIR"] = Path.Combine(Path.GetTempPath(), "brimedor-standins") }
        });
        // Standard output is read and discarded so the pipe keeps draining while the process runs.
        _standIns.OutputDataReceived += (_, _) => { };
        _standIns.BeginOutputReadLine();
        // Polls /health up to 100 times, 200 ms apart, so StandIns has about 20 seconds to start.
        for (var i = 0; i < 100; i++)
        {
            try { if (StandIns.GetAsync("/health").Result.IsSuccessStatusCode) return; }
            catch (HttpRequestException) { }
            Thread.Sleep(200);
        }
        throw new InvalidOperationException("the stand-in server did not start");
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        // The host is disposed first, then the whole StandIns process tree is killed if it is
        // still running.
        if (_standIns is { HasExited: false }) _standIns.Kill(true);
    }

    /// <summary>Signs up by mail, sets a password and answers an authorised client.</summary>
    public async Task<(HttpClient Client, string UserId, string Mail)> SignUpAsync(string name = null)
    {
        // A GUID in the address makes each sign-up unique in the shared database.
        var mail = $"{name ?? "user"}-{Guid.NewGuid():N}@brimedor.test";
        var client = CreateClient();
        var json = await Body(await client.PostAsJsonAsync("/Users/create-by-mail", new { mail }));
        // The recursive "$.." path finds the token and user id wherever they sit in the response
        // body.
        var token = (string)json.SelectToken("$..accessToken");
        var userId = (string)json.SelectToken("$..user.userId");
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return (client, userId, mail);
    }

    public static async Task<JToken> Body(HttpResponseMessage response)
    {
        var text = await response.Content.ReadAsStringAsync();
        // An empty or blank body becomes a JSON null token rather than a parse error.
        return string.IsNullOrWhiteSpace(text) ? JValue.CreateNull() : JToken.Parse(text);
    }

    /// <summary>Runs a query on the test database and answers the first column of each row.</summary>
    public static async Task<List<object>> Query(string sql, params (string, object)[] args)
    {
        // Each call opens its own connection and returns only the first column of each row; an
        // empty result gives an empty list.
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
        var rows = new List<object>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync()) rows.Add(reader.GetValue(0));
        return rows;
    }
}

/// <summary>
/// Every class marked [Collection("app")] shares this one fixture, and so one database and one
/// StandIns process. xUnit does not run tests in the same collection in parallel.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
