/*
 * Exposes a SourceInfo string for a validation source.
 */
namespace TorveNor
{
    public interface IValidationSourceInfoProvider
    {
        string SourceInfo { get; }
    }
}
