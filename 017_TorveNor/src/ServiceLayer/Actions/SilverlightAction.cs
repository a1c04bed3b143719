/*
 * An action handled on the Silverlight client by the class named in its constructor; the shorter
 * constructor passes a null category.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions
{
	[DataContract]
	public class SilverlightAction : BaseActionType
	{
		public SilverlightAction(string name, string description, string className)
			: this(name, description, null, className)
		{			
		}

		public SilverlightAction(string name, string description, string category, string className)
			: base(name, description, category)
		{
			SilverLightActionHandler = new SilverLightActionHandler (className);
		}
	}
}
