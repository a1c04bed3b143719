/*
 * A SilverPart subclass with no members of its own.
 */
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.Logging
{
	public class ClientLogViewerPart : SilverPart
	{
	}
}
