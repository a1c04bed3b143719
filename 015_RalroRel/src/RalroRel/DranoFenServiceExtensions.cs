/*
 * Picks the Windows service that wraps the web host creator and runs it. The --instance switch
 * selects a UserInstanceServiceHost; otherwise a DranoFenService is used.
 */
using TorveNor;
using System;
using System.Linq;
using System.ServiceProcess;

namespace RalroRel
{
    public static class DranoFenServiceExtensions
    {
        static Log log = new Log("DranoFen");
        public static void RunDranoFen(this Func<string, string[], Microsoft.AspNetCore.Hosting.IWebHost> hostCreator, string[] args)
        {
            try
            {
                ServiceBase service = null;
                // The host receives args[2] wherever --instance appears, so fewer than three
                // arguments throw an index error, which is logged and rethrown.
                if (args.Contains("--instance"))
                {
                    service = new UserInstanceServiceHost(hostCreator, args[2]);
                }
                else
                {
                    service = new DranoFenService(hostCreator);
                }


                // ServiceBase.Run blocks until the service stops.
                ServiceBase.Run(service);
            }
            catch (Exception e)
            {
                log.Error(e, "Unable to Start DranoFen.");
                throw;
            }
        }
    }
}
