/*
 * Declares four attached properties that let any DependencyObject carry a collection of colour,
 * brush, style or double entries. Each has a static Get/Set pair named after its registered name,
 * as the attached-property pattern requires for markup to resolve it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Security.Permissions;
using System.Security;

namespace NorbeTix.UI.Themes
{
	public class ThemeProperties : DependencyObject
	{
				/// <summary>
				/// Registered with null metadata, so attaching a collection runs no callback and an
				/// unset property reads back as null; a consumer must check for null before reading
				/// the entries.
				/// </summary>
				public static DependencyProperty ColorsProperty = DependencyProperty.RegisterAttached("Colors", typeof(ColorsCollection), typeof(ThemeProperties), null);

		public static ColorsCollection GetColors(DependencyObject obj)
		{
			return (ColorsCollection)obj.GetValue(ColorsProperty);
		}

		public static void SetColors(DependencyObject obj, ColorsCollection value)
		{
			obj.SetValue(ColorsProperty, value);
		}


		public static readonly DependencyProperty BrushesProperty = DependencyProperty.RegisterAttached("Brushes", typeof(BrushesCollection), typeof(ThemeProperties), null);

		/// <summary>
		/// The method names must stay SetBrushes/GetBrushes to match the registered name "Brushes",
		/// or markup cannot find the property.
		/// </summary>
		public static void SetBrushes(DependencyObject obj, BrushesCollection value)
		{
			obj.SetValue(BrushesProperty, value);
		}

		public static BrushesCollection GetBrushes(DependencyObject obj)
		{
			return (BrushesCollection)obj.GetValue(BrushesProperty);
		}


		public static DependencyProperty StylesProperty = DependencyProperty.RegisterAttached("Styles", typeof(StylesCollection), typeof(ThemeProperties), null);

		public static StylesCollection GetStyles(DependencyObject obj)
		{
			return (StylesCollection)obj.GetValue(StylesProperty);
		}

		public static void SetStyles(DependencyObject obj, StylesCollection value)
		{
			obj.SetValue(StylesProperty, value);
		}


		/// <summary>
		/// The registered name is "DoubleCollection", unlike the DoublesCollection type, so markup
		/// uses that name and the accessors below follow it.
		/// </summary>
		public static DependencyProperty DoubleCollectionProperty = DependencyProperty.RegisterAttached("DoubleCollection", typeof(DoublesCollection), typeof(ThemeProperties), null);

		public static DoublesCollection GetDoubleCollection(DependencyObject obj)
		{
			return (DoublesCollection)obj.GetValue(DoubleCollectionProperty);
		}

		/// <summary>
		/// Setting replaces the whole collection reference; changes to its entries come through
		/// ObservableCollection notifications, not through this property.
		/// </summary>
		public static void SetDoubleCollection(DependencyObject obj, DoublesCollection value)
		{
			obj.SetValue(DoubleCollectionProperty, value);
		}


	}
}
