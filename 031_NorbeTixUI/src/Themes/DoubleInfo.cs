/*
 * Holds one named Double constant for a DoublesCollection, with Key and Value stored as dependency
 * properties.
 */
using System;
using System.Windows;

namespace NorbeTix.UI.Themes
{
	public class DoubleInfo : DependencyObject
	{
		public static DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(String), typeof(DoubleInfo), null);
		/// <summary>
		/// No metadata is given, so an unset Value reads back as 0.0 and setting it triggers no
		/// callback.
		/// </summary>
		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Double), typeof(DoubleInfo), null);


		public String Key
		{
			get { return (String)GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}

		public Double Value
		{
			get { return (Double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
	}
}
