/*
 * Declares a BeforeStore method for client event objects.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public interface IBeforeEventStore
    {
        void BeforeStore();
    }
}
