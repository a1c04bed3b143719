/*
 * Reports, through SupportsMultiEdit, whether multi-edit is allowed for this generator.
 */
namespace TorveNor.Design.Properties.Internal
{
    public interface IMultiEditPropertyGenerator
    {
        bool SupportsMultiEdit { get; }
    }
}
