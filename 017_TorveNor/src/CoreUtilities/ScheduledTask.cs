using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace TorveNor.CoreUtilities
{
    /// <summary>
    /// Repeats DoWork every TaskDelay until the host stops the service.
    /// </summary>
    public abstract class ScheduledTask : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // HandleStop runs as soon as the host signals cancellation, without waiting for work
            // that is still running.
            stoppingToken.Register(async () => await HandleStop());
            while(!stoppingToken.IsCancellationRequested)
            {
                #pragma warning disable CS4014
                // This shouldn't be awaited.
                //Otherwise it could take a long time depending on the amount of time the task does.
                //Delaying by another 15 sec could cause the process to restart. 
                Task.Run(DoWork, stoppingToken);
                #pragma warning restore CS4014
                // Cancelling during the delay makes Task.Delay throw, and that exception is what
                // ends the loop when the service stops.
                await Task.Delay(TaskDelay, stoppingToken);
            }
        }

        /// <summary>
        /// Runs start on a fixed period, not after the previous run ends. Runs that take longer
        /// than this period will overlap.
        /// </summary>
        protected virtual TimeSpan TaskDelay => TimeSpan.FromSeconds(15);

        protected abstract Task DoWork();

        protected virtual async Task HandleStop()
        {

        }
    }

    public static class ScheduledTaskExtensions
    {
        /// <summary>
        /// Registers the instance as a singleton IHostedService, so the host starts it and stops
        /// it.
        /// </summary>
        public static void AddSchedule<T>(this IServiceCollection services) where T : class, IHostedService, new()
        {
            services.AddSchedule(new T());
        }

        public static void AddSchedule<T>(this IServiceCollection services, T serviceInstance) where T : class, IHostedService
        {
            services.AddSingleton((IHostedService) serviceInstance);
        }
    }
}
