/*
 * Adds a read-only Focused flag to a property generator.
 */
namespace TorveNor.Design.Properties.Internal {
    public interface IPropertyGeneratorWithFocus {
        bool Focused { get; }
    }
}
