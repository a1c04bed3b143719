using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.ServiceProcess;

namespace RalroRel.Utils
{
    public class DelayedWebHostService : ServiceBase
    {
        private readonly Func<string, string[], IWebHost> _hostCreator;
        private IWebHost _host;
        private bool _stopRequestedByWindows;

        public DelayedWebHostService(Func<string, string[], IWebHost> hostCreator)
        {
            _hostCreator = hostCreator ?? throw new ArgumentNullException(nameof(hostCreator));
        }

        internal void Start() => OnStart(Array.Empty<string>());

        protected virtual string BaseUrl { get; }

        protected sealed override void OnStart(string[] args)
        {
            OnStarting(args);

            var host = _host ?? _hostCreator(BaseUrl, args) ?? throw new InvalidOperationException("Web host was not created!");

            _host = host;

            host.Start();

            OnStarted();

            host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping.Register(() =>
            {
                if (!_stopRequestedByWindows)
                {
                    Stop();
                }
            });
        }

        protected sealed override void OnStop()
        {
            if (_host == null)
            {
                return;
            }

            _stopRequestedByWindows = true;

            OnStopping();

            try
            {
                _host.StopAsync().GetAwaiter().GetResult();
            }
            finally
            {
                _host.Dispose();

                OnStopped();
            }
        }

        protected virtual void OnStarting(string[] args)
        {
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopping()
        {
        }

        protected virtual void OnStopped()
        {
        }
    }
}
