using AutoWrapper;
using Com.Brimedor.Config;
using Com.Brimedor.Domains.Mapping;
using Com.Brimedor.Entities;
using Com.Brimedor.Ffmpeg;
using Com.Brimedor.Infrastructure.Middleware;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories;
using Com.Brimedor.Repositories.Interfaces;
using Com.Brimedor.Services.Impls;
using Com.Brimedor.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Newtonsoft.Json;
using Stripe;

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;

// Web API: controllers read and write JSON with Newtonsoft (the requests' [JsonProperty] names).
builder.Services.AddControllers()
    .AddNewtonsoftJson(options => options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore);
builder.Services.AddSignalR();
builder.Services.AddHttpContextAccessor();

// One BrimedorContext per request.
builder.Services.AddDbContext<BrimedorContext>(options => options
    .UseNpgsql(configuration.GetConnectionString("Brimedor"))
    .ConfigureWarnings(warnings => warnings.Ignore(RelationalEventId.PendingModelChangesWarning)));

builder.Services.AddAutoMapper(mapper => mapper.AddProfile<BrimedorProfile>());

// Repositories: the unit of work and every repository work on the request's one context.
builder.Services.AddScoped<UnitOfWork>();
builder.Services.AddScoped<IUnitOfWork>(services => services.GetRequiredService<UnitOfWork>());
builder.Services.AddScoped(typeof(IRepository<>), typeof(RepositoryBase<>));

// Services.
builder.Services.AddScoped<AccountUtil>();
builder.Services.AddScoped<IArticleService, ArticleService>();
builder.Services.AddScoped<IAnnotationService, AnnotationService>();
builder.Services.AddScoped<ICommonService, CommonService>();
builder.Services.AddScoped<INotificationService, NotificationService>();
builder.Services.AddScoped<IMailingService, MailingService>();
builder.Services.AddScoped<IMailFactoryService, MailFactoryService>();
builder.Services.AddScoped<IRalriliaSMPService, com.Brimedor.Services.Impls.RalriliaSMPService>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<IFilesService, FilesService>();
builder.Services.AddScoped<IVotingSessionService, VotingSessionService>();
builder.Services.AddHostedService<ScheduleService>();

var app = builder.Build();

// Outside services, reached through the settings (read once the host is built, so that the
// settings given by a test host count too).
_Constant.Configuration = app.Configuration;
StripeConfiguration.StripeClient = new StripeClient(app.Configuration["Stripe:ApiKey"], apiBase: app.Configuration["Stripe:BaseUrl"]);
FFmpegConfigurator.Configure();
WorkContext.Configure(app.Services.GetRequiredService<IHttpContextAccessor>());

// The uploaded parts are kept under the web root.
if (string.IsNullOrEmpty(app.Environment.WebRootPath))
{
    app.Environment.WebRootPath = Path.Combine(app.Environment.ContentRootPath, "wwwroot");
}
Directory.CreateDirectory(app.Environment.WebRootPath);

using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<BrimedorContext>().Database.Migrate();
}

app.UseApiResponseAndExceptionWrapper<WrapperResponse>();
app.UseMiddleware<TokenMiddleware>();
app.MapControllers();
app.MapHub<SocketHub>("/socket");

app.Run();

/// <summary>
/// The entry point's class, public for WebApplicationFactory.
/// </summary>
public partial class Program { }
