/*
 * Runs the server as a Windows service on top of DelayedWebHostService, supplying the portal base
 * URL from settings through BaseUrl. At service start it can first sleep for a delay given on the
 * command line. It then boots the environment through DranoFen and only afterwards lets the base
 * class continue the start.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using RalroRel.Security;
using RalroRel.Utils;
using System;
using System.Linq;
using System.Threading;

namespace RalroRel
{
    public class DranoFenService : DelayedWebHostService
    {
        static readonly Log log = new Log("DranoFen");

        protected override string BaseUrl
        {
            get
            {
                return Settings.GetSettings().PortalBaseUrl;
            }
        }

        public DranoFenService(Func<string, string[], Microsoft.AspNetCore.Hosting.IWebHost> hostCreator) : base(hostCreator)
        {
        }
        protected override void OnStarting(string[] args)
        {
            try
            {
                // Asks the service controller for 20 minutes (1,200,000 ms), since the boot wait
                // in DranoFen can be long.
                RequestAdditionalTime(20 * 60 * 1000);

                // The delay needs the switch and its value as the first two arguments; for
                // example, "/DELAY 30000" waits 30 seconds. The switch is matched
                // case-insensitively, and any other first argument means no delay.
                if (args != null && args.Length >= 2)
                {
                    log.Debug("command line '{0}'", string.Join(" ", args));

                    if (args[0].ToLower() == "/delay")
                    {
                        int delayTimeInMS = 0;

                        try
                        {
                            // A non-numeric or overflowing value becomes a generic exception,
                            // which the outer catch logs and rethrows.
                            delayTimeInMS = int.Parse(args[1]);
                        }
                        catch
                        {
                            throw new Exception("error parsing delay from command line");
                        }

                        Thread.Sleep(delayTimeInMS);
                    }
                }
                
                DranoFen ds = new DranoFen();
                ds.Start();

                // The base class is called only after DranoFen.Start has returned without
                // throwing, that is, after the instance has left Starting without failing.
                base.OnStarting(args);
            }
            catch(Exception xe)
            {
                log.Error(xe);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
