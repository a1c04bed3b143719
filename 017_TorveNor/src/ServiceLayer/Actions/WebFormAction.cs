/*
 * An action with a web-form handler built from the given size, chrome and virtual-window settings
 * and its last string argument; the shorter constructor passes a null category.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Actions
{
	// This should only be used client-side
	[DataContract]
	public class WebFormAction : BaseActionType
	{
		public WebFormAction(string name, string description, UISize size, bool showChrome, bool virtualWindow, string url)
			: this(name, description, null, size, showChrome, virtualWindow, url)
		{			
		}
		public WebFormAction(string name, string description, string category, UISize size, bool showChrome, bool virtualWindow, string url)
			: base(name, description, category)
		{
			WebFormActionHandler = new WebFormActionHandler (size, showChrome, virtualWindow, url); 
		}
	}
}
