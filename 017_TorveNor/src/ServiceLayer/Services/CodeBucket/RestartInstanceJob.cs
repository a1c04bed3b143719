/*
 * Implements IThreadJob with an Id held in a private field; Run and the internal static restart
 * method take no action when called.
 */
namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    using TorveNor.ServiceLayer.Utilities;

    public class RestartInstanceJob : IThreadJob
    {
        private string id;

        static Log log = new Log(typeof(RestartInstanceJob));

        public string Id
        {
            get => this.id;
            set => this.id = value;
        }

        public void Run()
        {
        }

        internal static void RestartInstanceOnCurrentServer(InstanceType instanceType, string instanceId)
        {
        }
    }
}
