/*
 * Two internal message shapes, each carrying only a client session id.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    internal class ClientSessionMessage
    {
        public string SessionId { get; set; }
    }

    internal class ClientSessionVisibleFolderChangedMessage
    {
        public string SessionId { get; set; }
    }
}
