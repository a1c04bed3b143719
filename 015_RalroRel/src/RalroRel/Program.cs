/*
 * Entry point that prepares the process and then hosts the portal in one of two modes. With
 * --service it checks that HTTP or HTTPS is enabled and hands a host-building delegate to
 * RunDranoFen, which boots inside a Windows service. Without that switch it boots directly with
 * DranoFen and runs the web host on the calling thread. The delegate defers building the ASP.NET
 * Core host until after the boot. CreateWebHostBuilder assembles the host's listen URLs, logging
 * and HTTPS certificate from Settings. Main fixes the directory constants before either mode reads
 * them.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using System.Collections.Generic;
using Decisions;
using RalroRel;
using RalroRel.Utils;
using RalroRel.Utilities;

namespace RalroRel
{
    public class Program
    {
        static readonly Log log = new Log("DranoFen");
        public static InstanceType InstanceType { get; private set; } = InstanceType.Unmanaged;
        
        public static void Main(string[] args)
        {
            // The platform and its modules read web answers in Windows code pages (1252), which
            // .NET gives only through this provider.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // The switch may appear at any position among the arguments.
            bool isService = args.Contains("--service");
            // Method to create web host builder
            Func<string, string[], Microsoft.AspNetCore.Hosting.IWebHost> hostCreator = (baseUrl, serviceArgs) => {
                using (new PerformanceCounterZone("BUILDING WEB HOST"))
                {
                    return CreateWebHostBuilder(isService, baseUrl, serviceArgs)
                    .Build();
                }
            };

            // Use a new root directory so the static files can be loaded
            BaseDirectoryConstant.ContentRootDirectory = EnvironmentSettings.WebContentRootPath;
            // For example, a base directory of "C:\app\bin\" trims to "C:\app\bin", which ends
            // with "bin", so BaseDirectory becomes "C:\app". Any other base directory leaves the
            // value BaseDirectoryConstant already holds.
            if ((AppDomain.CurrentDomain.BaseDirectory ?? "").TrimEnd('/', '\\').EndsWith("bin"))
            {
                BaseDirectoryConstant.BaseDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory ?? "").Parent?.FullName;
                BaseDirectoryConstant.BinariesRootDirectory = "bin";

                // This is a concern for the RunDranoFen and CreateWebHostBuilder extension methods since 
                // we put the content root inside a bin folder, and it doesn't make sense to use the method signature to
                // pass optional subFolder/"serverSubdirectory"
            }

            if (isService)
            {
                Settings settings = Settings.GetSettings();
                // This is rejected before any service starts. With both off, the service-mode URL
                // list would hold only the base URL.
                if (settings.EnableHttp == false && settings.EnableHttps == false)
                {
                    var errorMessage = "EnableHttp and EnableHttps both settings are set to false from settings.xml file, One of them need to be true to access the portal.";
                    log.Error(errorMessage);
                    throw new Exception(errorMessage);
                }
                hostCreator.RunDranoFen(args);
            }
            else
            {
                DranoFen ds = new DranoFen();
                ds.Start();
                // Run blocks until the web host shuts down.
                hostCreator(Settings.GetSettings().PortalBaseUrl, args).Run();
            }
        }

        private static Microsoft.AspNetCore.Hosting.IWebHostBuilder CreateWebHostBuilder(bool isService, string baseUrl, string[] args)
        {
            var builder = Microsoft.AspNetCore.WebHost.CreateDefaultBuilder(args)
                .UseContentRoot(BaseDirectoryConstant.BaseDirectory)
                .UseWebRoot(BaseDirectoryConstant.ContentRootDirectory);

            // The base URL goes in first so that the Linux check below can drop it at index 0.
            List<string> urls = new List<string>();
            urls.Add(baseUrl);

            Settings settings = Settings.GetSettings();

            if (isService)
            {

                if (settings.EnableHttp)
                {
                    urls.Add(string.Format("http://0.0.0.0:{0}", settings.HttpPort));
                }
                if (settings.EnableHttps)
                {
                    urls.Add(string.Format("https://0.0.0.0:{0}", settings.HttpsPort));
                }
                // With only HTTPS on and redirection enabled, plain HTTP is still bound on port 80
                // so that such requests reach the server.
                if (!settings.EnableHttp && settings.EnableHttps && settings.EnableHttpToHttpsRedirection)
                {
                    urls.Add("http://0.0.0.0:80");
                }
            }
            else
            {
                Uri uri = new Uri(baseUrl);

                if (uri.Host != "0.0.0.0")
                {
                    urls.Add(string.Format("{0}://0.0.0.0:{1}", uri.Scheme, uri.Port));
                }
            }
            // On Linux a listener on 0.0.0.0 cannot share its port with one on a single address, so
            // there the every-interface binding on the base URL's port serves the base URL too.
            if (OperatingSystem.IsLinux() && urls.Skip(1).Any(u => new Uri(u).Host == "0.0.0.0" && new Uri(u).Port == new Uri(baseUrl).Port))
            {
                urls.RemoveAt(0);
            }
            builder
                .UseUrls(urls.ToArray())
                .UseEnvironment(Settings.GetSettings().EnvironmentName)
                .UseStartup<Startup>();

            // ASP.NET Core's own log output goes to the rolling file provider only when this
            // setting is on.
            if (settings.CaptureAspNetLogs)
            {
                builder.ConfigureLogging((logging) =>
                {
                    logging.AddProvider(new RollingFileLoggingProvider());
                });
            }


            // Set Https cert
            if (isService && settings.EnableHttps 
                && File.Exists(settings.HttpsCertificatePath))
            {
                // The certificate is set only in service mode with HTTPS on and an existing file;
                // otherwise no default certificate is configured here. A password marked as
                // encrypted is decrypted before the file is opened.
                var httpsCertificate = new X509Certificate2(
                    settings.HttpsCertificatePath, 
                    Settings.IsEncrypted(settings.HttpsCertificatePassword) ? Settings.DecryptedString(settings.HttpsCertificatePassword) : settings.HttpsCertificatePassword);

                builder.UseKestrel((configureOptions) =>
                {
                    configureOptions.ConfigureHttpsDefaults((options) =>
                    {
                        options.ServerCertificate = httpsCertificate;
                    });
                });
            }
            return builder;
        }
    }
}
