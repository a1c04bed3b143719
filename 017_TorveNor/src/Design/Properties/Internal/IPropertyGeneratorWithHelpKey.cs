/*
 * Optional generator extension supplying a help key string.
 */
namespace TorveNor.Design.Properties.Internal
{
    public interface IPropertyGeneratorWithHelpKey
    {
        string HelpKey { get; }
    }
}
