/*
 * Handler signature taking the SocketClient and the DataPacket.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public delegate void MessageHandlerDelegate(SocketClient socket, DataPacket packet);
}
