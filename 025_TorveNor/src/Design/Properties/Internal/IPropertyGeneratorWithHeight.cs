/*
 * Optional height for a generator; a null Height means no height is given.
 */
namespace TorveNor.Design.Properties.Internal {
    public interface IPropertyGeneratorWithHeight {
        System.Nullable<double> Height { get; }
    }
}
