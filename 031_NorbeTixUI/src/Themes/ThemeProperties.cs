/*
 * Gives each entry type its own non-generic ObservableCollection subclass, so markup can create
 * them directly and listeners see added or removed entries.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Permissions;
using System.Security;
using System.Collections.ObjectModel;

namespace NorbeTix.UI.Themes
{
	public class ColorsCollection : ObservableCollection<ColorInfo>
	{
	}


	public class BrushesCollection : ObservableCollection<BrushInfo>
	{
	}


	public class StylesCollection : ObservableCollection<StyleInfo>
	{
	}


	public class DoublesCollection : ObservableCollection<DoubleInfo>
	{
	}
}
