/*
 * Lets each instance report through IsAutoAttach whether auto-attach applies to it.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public interface IConditionalAutoAttachExportable
    {
        bool IsAutoAttach();
    }
}
