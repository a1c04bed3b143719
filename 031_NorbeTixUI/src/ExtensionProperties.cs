using System.Windows;

namespace NorbeTix.UI
{
    /// <summary>
    /// ExtentionProperties
    /// </summary>
    public class ExtensionProperties : DependencyObject
    {
        /// <summary>
        /// Attached flag read by property-changed callbacks to skip their handling while it is
        /// true.
        /// </summary>
        public static readonly DependencyProperty AreHandlersSuspended = DependencyProperty.RegisterAttached("AreHandlersSuspended", typeof(bool), typeof(ExtensionProperties), new PropertyMetadata(false));

        /// <summary>
        /// Sets the are handlers suspended.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetAreHandlersSuspended(DependencyObject obj, bool value)
        {
            obj.SetValue(AreHandlersSuspended, value);
        }

        /// <summary>
        /// Gets the are handlers suspended.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static bool GetAreHandlersSuspended(DependencyObject obj)
        {
            return (bool)obj.GetValue(AreHandlersSuspended);
        }
    } 
}
