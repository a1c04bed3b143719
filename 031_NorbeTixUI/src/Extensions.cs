using System.Windows;

namespace NorbeTix.UI
{
    /// <summary>
    /// Extensions
    /// </summary>
    public static class Extensions
    {
        public static bool AreHandlersSuspended(this DependencyObject obj)
        {
            return ExtensionProperties.GetAreHandlersSuspended(obj);
        }
    
        /// <summary>
        /// Sets value without triggering the PropertyChangedCallback
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        public static void SetValueNoCallback(this DependencyObject obj, DependencyProperty property, object value)
        {
            // The flag is set before the write so the callback fired synchronously by SetValue
            // sees it.
            ExtensionProperties.SetAreHandlersSuspended(obj, true);
            try
            {
                obj.SetValue(property, value);
            }
            finally
            {
                // Reset in finally so a throwing SetValue does not leave handlers suspended for
                // good.
                ExtensionProperties.SetAreHandlersSuspended(obj, false);
            }
        }
    }
}
