/*
 * Adds a read-only flag saying whether a property generator supports multi-edit.
 */
namespace TorveNor.Design.Properties.Internal {
    public interface IMultiEditPropertyGenerator {
        bool SupportsMultiEdit { get; }
    }
}
