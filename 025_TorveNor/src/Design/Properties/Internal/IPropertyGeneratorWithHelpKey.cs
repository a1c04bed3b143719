/*
 * Supplies a help key string for a property generator.
 */
namespace TorveNor.Design.Properties.Internal {
    public interface IPropertyGeneratorWithHelpKey {
        string HelpKey { get; }
    }
}
