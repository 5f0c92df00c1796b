// Stand-in server for the outside services Brimedor calls: MPC one-time codes (MpcOtp.cs),
// RalriliaSMP (RalriliaSmp.cs), Cloudinary's upload API (Cloudinary.cs), Stripe's payment
// intents (Stripe.cs) and an SMTP sink (SmtpSink.cs). Listens on 127.0.0.1 only.
//
// Settings (command line --KEY=value or environment variable KEY):
//   --urls / ASPNETCORE_URLS   full HTTP address(es); else http://127.0.0.1:{HTTP_PORT}
//   HTTP_PORT                  HTTP port (default 5081)
//   SMTP_PORT                  SMTP sink port (default 2525)
//   DATA_DIR                   folder for uploads (default {temp}/brimedor-standins)
//   RALRILIA_EMAIL / RALRILIA_PASSWORD   RalriliaSMP login (default smp@brimedor.local / smp-password)
using Brimedor.StandIns;

var builder = WebApplication.CreateBuilder(args);

if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    var httpPort = builder.Configuration.GetValue("HTTP_PORT", 5081);
    builder.WebHost.UseUrls($"http://127.0.0.1:{httpPort}");
}

var dataDir = builder.Configuration["DATA_DIR"];
if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Path.GetTempPath(), "brimedor-standins");
Directory.CreateDirectory(dataDir);

builder.Services.AddSmtpSink(builder.Configuration.GetValue("SMTP_PORT", 2525));

var app = builder.Build();

app.MapGet("/health", () => Results.Ok(new { status = "ok", time = DateTimeOffset.UtcNow }));
app.MapMpcOtp();
app.MapRalriliaSmp(
    builder.Configuration["RALRILIA_EMAIL"] ?? "smp@brimedor.local",
    builder.Configuration["RALRILIA_PASSWORD"] ?? "smp-password");
app.MapCloudinary(Path.Combine(dataDir, "cloudinary"));
app.MapStripe();
app.MapSmtpSink();

app.Run();
