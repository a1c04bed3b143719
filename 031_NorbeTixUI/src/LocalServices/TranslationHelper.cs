namespace NorbeTix.UI.LocalServices
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using NorbeTix.UI.Controls;

    /// <summary>
    /// A helper class for Automatic Translations. This component will provide the client side transaltion to any Translation Key that is associated to elements. 
    /// </summary>
    public class TranslationHelper : DependencyObject
    {
        /// <summary>
        /// Dependency propery for the Translation key.
        /// </summary>
        public static readonly DependencyProperty TranslationKey =
            DependencyProperty.RegisterAttached("TranslationKey", typeof(string), typeof(UIElement), new PropertyMetadata(null, OnTranslationKeyChanged));

        /// <summary>
        /// Gets the Translation Key
        /// </summary>
        /// <param name="element">The UIElement to get the property from.</param>
        /// <returns>The value of the Translation Key for the given element, if there is one.</returns>
        public static string GetTranslationKey(UIElement element)
        {
            // A null element reads as no key rather than throwing.
            if (element == null)
            {
                return null;
            }

            return element.GetValue(TranslationKey) as string;
        }

        /// <summary>
        /// Sets the Translation Key
        /// </summary>
        /// <param name="element">The UIElement to set the translation key on.</param>
        /// <param name="value">The translation key string</param>
        public static void SetTranslationKey(UIElement element, string value)
        {
            if (element == null)
            {
                return;
            }

            if (value == null)
            {
                // Clearing rather than setting null removes the local value, so the default of
                // null applies and the change handler sees a null new value.
                element.ClearValue(TranslationKey);
            }
            else
            {
                element.SetValue(TranslationKey, value);
            }
        }

        private static void OnTranslationKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Validate the value
            var value = args.NewValue as string;
            // Null, empty or whitespace keys are ignored, so clearing a key leaves the last
            // translated text in place instead of blanking it.
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            // This dereferences TranslationService without a null check, so setting a key while no
            // ISilverApplication is present throws here.
            value = LocalServicesHelper.TranslationService.GetTranslation(value);

            // Set the value
            if (sender is ButtonBase)
            {
                ((ButtonBase)sender).Content = value;
            }

            // The checks are separate ifs, not else-ifs, so an element matching several types gets
            // every matching property set.
            if (sender is TextBlock)
            {
                ((TextBlock)sender).Text = value;
            }

            if (sender is TabItem)
            {
                ((TabItem)sender).Header = value;
            }

            if (sender is ScrollViewer)
            {
                ((ScrollViewer)sender).Content = value;
            }

            if (sender is ToolTip)
            {
                ((ToolTip)sender).Content = value;
            }

            // SilverDecorator gets its Title set; any other element type keeps its key but shows
            // no translated text.
            if (sender is SilverDecorator)
            {
                ((SilverDecorator)sender).Title = value;
            }
        }
    }
}
