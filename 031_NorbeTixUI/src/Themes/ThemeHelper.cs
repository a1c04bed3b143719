using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Permissions;
using System.Security;


namespace NorbeTix.UI.Themes
{
    public static class ThemeHelper
    {
        /// <summary>
        /// Applies default Ocean style to standard silverlight controls  
        /// </summary>
        /// <param name="control">
        /// <para>Control object</para>
        /// </param>
        /// <returns>
        /// <para>Value indicating if values can be applied on this object</para>
        /// </returns>
		public static Boolean ApplyDefaultThemeStyle(
					FrameworkElement control)
        {
            String styleKey = null;

			if (control is TextBox)
			{
				styleKey = "TextBox";
			}

			if (control is TextBlock)
			{
				styleKey = "TextBlock";
			}

			if (control is CheckBox)
			{
				styleKey = "CheckBox";
			}

			// The checks are not exclusive, so the last matching type wins: a RadioButton is also
			// a CheckBox-derived ToggleButton in some frameworks, and here RadioButton is tested
			// after CheckBox so its key takes precedence.
			if (control is RadioButton)
			{
				styleKey = "RadioButton";
			}
		  
			// Setting StyleKey triggers the theme lookup through ThemeManager's change callback;
			// false means the control type has no default key and nothing was changed.
			if(!String.IsNullOrEmpty(styleKey))
			{
				control.SetValue(ThemeManager.StyleKeyProperty, styleKey);

				return true;
			}

			return false;
		}
}
}
