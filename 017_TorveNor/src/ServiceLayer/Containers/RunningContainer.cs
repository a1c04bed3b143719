/*
 * Holds what a container reports about itself at check-in. ContainerHealthUpdate copies these
 * values onto its stored ActiveContainers row, except Settings, which it does not read.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Containers
{
    public class RunningContainer
    {
        public string Id { get; set; }
        public string Manager { get; set; }
        public string SecondaryManager { get; set; }
        public string Host { get; set; }
        public string Url { get; set; }
        public int Port { get; set; }
        public DataPair Settings { get; set; }
        public string[] MessageQueues { get; set; }
        public bool TakeRequests { get; set; }
    }
}
