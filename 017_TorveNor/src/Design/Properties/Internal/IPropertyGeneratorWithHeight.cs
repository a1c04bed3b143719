/*
 * Optional generator extension giving a nullable height value.
 */
namespace TorveNor.Design.Properties.Internal
{
    public interface IPropertyGeneratorWithHeight
    {
        double? Height { get; }
    }
}
