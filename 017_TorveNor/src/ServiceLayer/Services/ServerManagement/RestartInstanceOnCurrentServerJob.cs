using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Restarts one instance on this server in the worker slot InstanceStartupController gave it,
    /// under the user context of the request, and gives the slot back when done.
    /// </summary>
    internal class RestartInstanceOnCurrentServerJob : IThreadJob
    {
        private readonly ServerInstance serverInstance;
        private readonly AbstractUserContext userContext;
        private readonly int threadNumber;

        public RestartInstanceOnCurrentServerJob(ServerInstance serverInstance, AbstractUserContext userContext, int threadNumber)
        {
            this.serverInstance = serverInstance;
            this.userContext = userContext;
            this.threadNumber = threadNumber;
        }

        public string Id
        {
            get { return "Restart instance " + serverInstance; }
        }

        public void Run()
        {
            try
            {
                using (UserContextHolder.Register(userContext ?? new SystemUserContext()))
                {
                    InstanceControl.Restart(serverInstance);
                }
            }
            finally
            {
                InstanceStartupController.ThreadComplete(threadNumber);
            }
        }
    }
}
