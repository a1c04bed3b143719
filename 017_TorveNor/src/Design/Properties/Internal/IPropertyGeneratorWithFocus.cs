/*
 * Optional generator extension reporting whether it currently has focus.
 */
namespace TorveNor.Design.Properties.Internal
{
    public interface IPropertyGeneratorWithFocus
    {
        bool Focused { get; }
    }
}
