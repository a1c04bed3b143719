/*
 * Configuration part with no settings of its own beyond what SilverPart provides.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
	public class FolderTreePart : SilverPart
	{
		
	}
}
