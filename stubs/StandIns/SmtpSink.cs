// Stand-in for the SMTP server Brimedor sends its mails through: an SmtpServer listener on
// 127.0.0.1 that accepts any login and keeps every mail in memory, readable as JSON at GET /mails.
using System.Buffers;
using System.Collections.Concurrent;
using System.Net;
using MimeKit;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Brimedor.StandIns;

public sealed record ReceivedMail(string[] To, string Subject);

/// <summary>Keeps each mail the sink receives.</summary>
public sealed class MailBox : MessageStore
{
    private readonly ConcurrentQueue<ReceivedMail> _mails = new();

    public IEnumerable<ReceivedMail> Mails => _mails;

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
        ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        var message = await MimeMessage.LoadAsync(new MemoryStream(buffer.ToArray()), cancellationToken);

        _mails.Enqueue(new ReceivedMail(
            transaction.To.Select(t => t.AsAddress()).ToArray(),
            message.Subject ?? ""));
        return SmtpResponse.Ok;
    }
}

public sealed class SmtpSinkService(MailBox mailBox, int port, ILogger<SmtpSinkService> logger) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var options = new SmtpServerOptionsBuilder()
            .ServerName("localhost")
            .Endpoint(endpoint => endpoint
                .Endpoint(new IPEndPoint(IPAddress.Loopback, port))
                .AuthenticationRequired(false)
                .AllowUnsecureAuthentication(true))
            .Build();

        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(mailBox);
        // Any user name and password is accepted.
        services.Add(new DelegatingUserAuthenticator((user, password) => !string.IsNullOrEmpty(user)));

        logger.LogInformation("SMTP sink listening on 127.0.0.1:{Port}", port);
        await new SmtpServer.SmtpServer(options, services).StartAsync(stoppingToken);
    }
}

public static class SmtpSink
{
    public static IServiceCollection AddSmtpSink(this IServiceCollection services, int port)
    {
        var mailBox = new MailBox();
        services.AddSingleton(mailBox);
        services.AddHostedService(sp => new SmtpSinkService(mailBox, port, sp.GetRequiredService<ILogger<SmtpSinkService>>()));
        return services;
    }

    public static void MapSmtpSink(this WebApplication app)
    {
        // For tests: the mails received, oldest first; ?to=address keeps those sent to that address.
        app.MapGet("/mails", (MailBox mailBox, string? to) =>
            Results.Json(mailBox.Mails
                .Where(m => to == null || m.To.Any(t => t.Equals(to, StringComparison.OrdinalIgnoreCase)))
                .ToArray()));
    }
}
