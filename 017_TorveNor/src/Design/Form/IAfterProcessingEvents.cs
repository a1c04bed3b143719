/*
 * A single-method hook that implementers expose for callers to invoke.
 */
namespace TorveNor.Design.Form
{
    public interface IAfterProcessingEvents
    {
        void AfterProcessingEvents();
    }
}
