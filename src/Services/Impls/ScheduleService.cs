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
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Delay(60000, stoppingToken);
        }
    }
}
