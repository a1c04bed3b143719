using System;
using Microsoft.Owin.Hosting;

namespace TorveNor.SignalR
{
    public static class SignalR
    {
        public static void Initialize()
        {
            try
            {
                string httpUrl = String.Format("http://{0}:{1}", ServiceLayer.Settings.GetSettings().LocallyAddressableIISWebsiteIPOrDNSName, ServiceLayer.Settings.GetSettings().SignalRPort);
                string httpsUrl = String.Format("https://{0}:{1}", ServiceLayer.Settings.GetSettings().LocallyAddressableIISWebsiteIPOrDNSName, ServiceLayer.Settings.GetSettings().SignalRPort + 1);
                WebApp.Start<Startup>(new StartOptions { Urls = { httpUrl, httpsUrl } });

                // Initializing the HeartBeat
                SignalRHelper.StartHeartBeat();
            }
            catch (Exception ex)
            {
                new Log("SignalRInitializer").LogError("Error while Starting the signalR hub", ex);
            }
        }
    }
}
