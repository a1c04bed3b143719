/*
 * An action whose constructors set no handler; they only pass the name, the description and,
 * optionally, the category and refresh scope to the base type.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions
{
	[DataContract]
	public class MvcAction : BaseActionType
	{
		public MvcAction(string name, string description)
			: base(name, description)
		{
		}

		public MvcAction(string name, string description, string category)
			: base(name, description, category)
		{
		}

		public MvcAction(string name, string description, string category, ActionRefreshScope refreshScope)
			: base(name, description, category, refreshScope)
		{
		}
	}
}
