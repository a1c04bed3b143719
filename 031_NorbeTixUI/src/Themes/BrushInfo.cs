/*
 * Pairs a string key with a Brush as dependency properties, so one brush entry can be declared in
 * markup and gathered into a BrushesCollection.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Themes
{
	public class BrushInfo : DependencyObject
	{
		/// <summary>
		/// Null metadata means no default beyond null and no change callback.
		/// </summary>
		public static DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(String), typeof(BrushInfo), null);
		public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Brush), typeof(BrushInfo), null);


		public String Key
		{
			get { return (String)GetValue(KeyProperty); }
			set { SetValue(KeyProperty, value); }
		}

		public Brush Value
		{
			get { return (Brush)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
	}
}
