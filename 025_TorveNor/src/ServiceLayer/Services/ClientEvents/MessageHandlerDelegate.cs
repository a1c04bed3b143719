/*
 * Handler signature that takes a SocketClient and a DataPacket.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public delegate void MessageHandlerDelegate(SocketClient socket, DataPacket packet);
}
