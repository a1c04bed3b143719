using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components.Page.Activity
{
	/// <summary>
	/// Uses all settings of AbstractActivityPanel unchanged.
	/// </summary>
	public class FolderTimelineSilverPart : AbstractActivityPanel
	{
        
	}
}
