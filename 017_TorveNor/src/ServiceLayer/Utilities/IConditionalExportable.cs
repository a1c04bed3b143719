/*
 * Lets each instance decide through IsExportable whether it can be exported.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public interface IConditionalExportable
    {
        bool IsExportable();
    }
}
