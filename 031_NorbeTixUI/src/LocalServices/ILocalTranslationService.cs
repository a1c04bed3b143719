/*
 * Maps a text to its translation.
 */
namespace NorbeTix.UI.LocalServices
{
    public interface ILocalTranslationService
    {
        string GetTranslation(string text);
    }
}
