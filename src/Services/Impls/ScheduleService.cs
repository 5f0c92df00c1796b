/*
 * Hosted background loop that, once a minute, runs three jobs one after another: sending due
 * mails, updating article project statuses, and creating voting reminder notifications. Each job
 * gets its service from a new DI scope, so scoped services get fresh instances on every run. A job
 * that throws is logged and does not stop the others or the loop.
 */
#pragma warning disable

using Com.Brimedor.Entities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NCrontab;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Transactions;
using Com.Brimedor.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Brimedor.Services.Impls
{
    public class ScheduleService : BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<ScheduleService> _logger;

        public ScheduleService(IServiceScopeFactory scopeFactory, ILogger<ScheduleService> logger)
        {
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // The delay comes first, so the first run happens one minute after start.
                // Cancelling the token makes Task.Delay throw OperationCanceledException, which
                // ends the loop.
                await Task.Delay(60000, stoppingToken);

                // The jobs are awaited in order, so the real interval is 60 seconds plus the time
                // the three jobs take.
                await RunAsync<IMailFactoryService>(service => service.BulkSendMails());
                await RunAsync<IArticleService>(service => service.UpdateProjectStatusAfter7Days());
                await RunAsync<IArticleService>(service => service.CreateVotingReminderNotification());
            }
        }

        /// <summary>
        /// Runs one task in its own DI scope; a failure is logged and does not stop the next runs.
        /// </summary>
        private async Task RunAsync<TService>(Func<TService, Task> task)
        {
            try
            {
                // The scope, and every scoped service taken from it, is disposed after the job
                // completes or fails.
                using var scope = _scopeFactory.CreateScope();
                await task(scope.ServiceProvider.GetRequiredService<TService>());
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Scheduled task of {Service} failed", typeof(TService).Name);
            }
        }
    }
}
