/*
 * Platform event that checks CanSquash on another squashable event before Squash.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public interface ISquashableEvent : IPlatformEvent
    {
        bool CanSquash(ISquashableEvent ev);
        void Squash(ISquashableEvent ev);
    }
}
