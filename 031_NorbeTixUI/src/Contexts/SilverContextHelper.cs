/*
 * Finds the nearest ISilverContext by checking the element itself, then each visual parent in
 * turn. It returns null when nothing matches or the element is null.
 */
using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Contexts
{
	public static class SilverContextHelper
	{
		public static ISilverContext GetContext( UIElement element )
		{
			DependencyObject dependencyObject = element;

			while( dependencyObject != null )
			{
				if( dependencyObject is ISilverContext )
					break;

				dependencyObject = VisualTreeHelper.GetParent( dependencyObject );
			}

			return dependencyObject as ISilverContext;
		}
	}
}
