// SetTranslationKey in the extension form its callers use (element.SetTranslationKey(key)): TranslationHelper,
// a DependencyObject, cannot hold extension methods itself
namespace NorbeTix.UI.LocalServices
{
    using System.Windows;

    public static class TranslationExtenders
    {
        public static void SetTranslationKey(this UIElement element, string value)
        {
            TranslationHelper.SetTranslationKey(element, value);
        }
    }
}
