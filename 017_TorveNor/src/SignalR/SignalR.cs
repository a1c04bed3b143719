/*
 * Starts a self-hosted Kestrel web host that serves the SignalR hub on the address and port from
 * the service settings. An https listener is added on the next port only when the configured
 * certificate file exists. After the host starts, its hub context is handed to SignalRHelper and
 * the heartbeat begins, so Initialize must run before any wake-up can reach clients. Any failure
 * is logged and swallowed. HubContext then stays null, and later sends do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace TorveNor.SignalR
{
    public static class SignalR
    {
        public static void Initialize()
        {
            try
            {
                ServiceLayer.Settings settings = ServiceLayer.Settings.GetSettings();
                string httpUrl = String.Format("http://{0}:{1}", settings.LocallyAddressableIISWebsiteIPOrDNSName, settings.SignalRPort);
                // The https listener takes the port after the http one: SignalRPort 8080 gives
                // http on 8080 and https on 8081.
                string httpsUrl = String.Format("https://{0}:{1}", settings.LocallyAddressableIISWebsiteIPOrDNSName, settings.SignalRPort + 1);

                // Kestrel needs the server's certificate to listen on https; without one the
                // listener serves http only.
                List<string> urls = new List<string> { httpUrl };
                X509Certificate2 certificate = null;
                if (!String.IsNullOrEmpty(settings.HttpsCertificatePath) && File.Exists(settings.HttpsCertificatePath))
                {
                    // The stored password is decrypted only when IsEncrypted reports it as
                    // encrypted; otherwise it is passed as stored.
                    certificate = new X509Certificate2(settings.HttpsCertificatePath,
                        ServiceLayer.Settings.IsEncrypted(settings.HttpsCertificatePassword) ? ServiceLayer.Settings.DecryptedString(settings.HttpsCertificatePassword) : settings.HttpsCertificatePassword);
                    urls.Add(httpsUrl);
                }

                IHost host = Host.CreateDefaultBuilder()
                    .ConfigureWebHostDefaults(webBuilder => webBuilder
                        .UseUrls(urls.ToArray())
                        .UseKestrel(kestrel =>
                        {
                            // Without a certificate the https defaults are left alone, which
                            // matches the urls list holding only the http address.
                            if (certificate != null)
                                kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate);
                        })
                        .UseStartup<Startup>())
                    .Build();
                // Start returns once the server is listening rather than blocking until shutdown,
                // so Initialize can go on to publish the context.
                host.Start();
                // The hub context is taken from this host's own container and is set only after
                // Start succeeds.
                SignalRHelper.HubContext = host.Services.GetRequiredService<IHubContext<DecisionsSignalRHub>>();

                // Initializing the HeartBeat
                SignalRHelper.StartHeartBeat();
            }
            catch (Exception ex)
            {
                // Settings, certificate and binding errors all end here, before the context is set
                // or the heartbeat is started.
                new Log("SignalRInitializer").LogError("Error while Starting the signalR hub", ex);
            }
        }
    }
}
