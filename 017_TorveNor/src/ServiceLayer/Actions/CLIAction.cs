/*
 * An action run by a CLI handler built from the given class name; the shorter constructor passes a
 * null category.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions
{
	[DataContract]
	public class CLIAction : BaseActionType
	{
		public CLIAction(string name, string description, string className)
			: this(name, description, null, className)
		{
		}
		public CLIAction(string name, string description, string category, string className)
			: base(name, description, category)
		{
			CLIActionHandler = new CLIActionHandler (className);
		}
	}
}
