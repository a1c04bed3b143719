/*
 * Provides service calls that do no real work: one returns at once and one blocks the calling
 * thread for a given number of seconds, so a caller can time a plain round trip or a slow reply.
 */
using System.Net.Cache;
using System.Threading;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;



namespace TorveNor.ServiceLayer.Services.Ping
{
    /// <summary>
    /// Summary description for PingService.
    /// </summary>
	[ExcludeFromFlowStepFactory]
	[AutoRegisterService("PingService", typeof(IPingService))]
	[LogBeforeMethod]
	[LogAfterMethod]
	[RecordReplay]
    [HoldEvents]
    public class PingService : AuthenticatedService, IPingService
	{

		public void TestConnection()
		{
			
		}

		public void TestCall(int sleepSeconds)
		{
			// Converts seconds to milliseconds, e.g. 3 blocks the thread for 3000 ms, while 0
			// returns almost at once.
			Thread.Sleep(sleepSeconds * 1000);
		}

        private void SleepCallBack(AbstractUserContext userContext, string id, int seconds)
        {
            TestCall(seconds);
        }
		public void Initialize()
		{
		}
    }
}
