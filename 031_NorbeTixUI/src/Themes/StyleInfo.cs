/*
 * Holds one named Style entry for a StylesCollection, with Key and Value as dependency properties
 * settable from markup.
 */
using System;
using System.Windows;

namespace NorbeTix.UI.Themes
{
	public class StyleInfo : DependencyObject
	{
		public static DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(String), typeof(StyleInfo), null);
		/// <summary>
		/// Registered without metadata: Value starts null and changes raise no callback.
		/// </summary>
		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Style), typeof(StyleInfo), null);


		public String Key
		{
			get { return (String)GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}

		public Style Value
		{
			get { return (Style)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
	}
}
