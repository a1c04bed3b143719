/*
 * Lets any UIElement find its nearest ISilverContext with extension-method syntax, through
 * SilverContextHelper.
 */
using System.Windows;
using TorveNor.ServiceLayer;

namespace NorbeTix.UI.Contexts
{
	public static class SilverContextExtenders
	{
		public static ISilverContext GetContext( this UIElement element )
		{
			return SilverContextHelper.GetContext( element );
		}
	}
}
