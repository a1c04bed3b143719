/*
 * Boot step with ordinal 900 that runs pending install scripts inside an Initialization Mode
 * session. It asks for new scripts and returns at once if there are none. Otherwise it turns the
 * mode on to get a session id, then runs and stores each script in order, and finally turns the
 * mode off with the same id. Each failure is logged and rethrown wrapped in an exception naming
 * the step, and the script number where one applies.
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace RenroNix
{
    public class RunInitialization : IBootInitializable
    {
        private Log log = new Log("BootInitialization");

        public void Initialize()
        {
            log.Debug("looking for new scripts");

            InstallScript[] newScripts;
            try
            {
                newScripts = InitializationHelper.GetNewScripts();
            }
            catch (Exception ex)
            {
                log.Error(ex, "error looking for new scripts");
                throw new Exception("error looking for new scripts", ex);
            }

            // With nothing to run, Initialization Mode is never turned on.
            if (newScripts == null || newScripts.Length == 0)
            {
                return;
            }

            log.Debug("turning Initialization Mode on");
            string sessionId;
            try
            {
                sessionId = InitializationHelper.TurnOn();
            }
            catch (Exception ex)
            {
                log.Error(ex, "error turning Initialization Mode on");
                throw new Exception("error turning Initialization Mode on", ex);
            }

            // A null session id is treated as a failure because every script run and the final
            // TurnOff need it.
            if(sessionId == null)
            {
                log.Error("sessionId returned by InitializationHelper.TurnOn is null");
                throw new Exception("null sessionId gotten when turning on initialization");
            }

            log.Debug("Initialization session id = '{0}'", sessionId);

            // One ORM instance is reused to store every script.
            ORM<InstallScript> orm = new ORM<InstallScript>();

            foreach (InstallScript newScript in newScripts)
            {
                log.Debug("installing script #{0}", newScript.Order);
                try
                {
                    // Scripts run in array order, each with the same session id.
                    InitializationHelper.ExecuteScript(newScript, sessionId);
                }
                catch(Exception ex)
                {
                    log.Error(ex, String.Format("error running install script #{0} with sessionid = '{1}'", newScript.Order, sessionId));
                    throw new Exception(String.Format("error running install script #{0} with sessionid = '{1}'", newScript.Order, sessionId), ex);
                }

                log.Debug("script #{0} was successfully installed. saving it down...", newScript.Order);
                try
                {
                    // A script is stored only after it ran without exception, so a failing script
                    // is never saved; scripts stored before it stay stored.
                    orm.Store(newScript);
                }
                catch (Exception ex)
                {
                    log.Error(ex, String.Format("error saving script #{0} down",newScript.Order));
                    throw new Exception(String.Format("error saving script #{0} down", newScript.Order), ex);
                }
            }

            log.Debug("turning Initialization Mode off");
            try
            {
                // Uses the session id from TurnOn, so the same session is closed.
                InitializationHelper.TurnOff(sessionId);
            }
            catch (Exception ex)
            {
                log.Error(ex, "error turning Initialization Mode off");
                throw new Exception("error turning Initialization Mode off", ex);
            }

        }

        public int Ordinal
        {
            get { return 900; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.Unmanaged,
                    InitializableHost.User,

                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Run Initialization"; }
        }
    }
}
