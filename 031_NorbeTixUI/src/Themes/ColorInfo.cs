using System;
using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// Holds one named Color entry for a ColorsCollection; both Key and Value are dependency
	/// properties so markup can set them.
	/// </summary>
	public class ColorInfo : DependencyObject
	{
		public static DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(String), typeof(ColorInfo), null);
		/// <summary>
		/// With null metadata, an unset Value reads back as the default Color struct rather than
		/// null.
		/// </summary>
		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Color), typeof(ColorInfo), null);


		public String Key
		{
			get { return (String)GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}

		public Color Value
		{
			get { return (Color)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
	}
}
