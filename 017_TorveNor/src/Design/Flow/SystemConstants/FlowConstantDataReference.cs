/*
 * Holds a named flow constant and fetches its value from the constants list on the first read when
 * none was given, then caches it.
 */
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.SystemConstants
{
	[Writable]
	public class FlowConstantDataReference : AbstractDataReference
	{
		[WritableValue]
		private string name;
		private ConstantData value;

		public FlowConstantDataReference(string name, ConstantData value)
		{
			this.name = name;
			this.value = value;
		}

		public FlowConstantDataReference()
		{
		}
		
		public override object GetValue()
		{
			if (value == null)
			{
				var constants = FlowConstant.GetConstantsObject(true); 
				if (constants != null)
				{
					// If no tuple's Item1 matches the name, value stays null, so each later call
					// searches again.
					value = constants.FirstOrDefault(c => c.Item1 == this.name)?.Item2;
				}
			}

			return value;
		}
	}
}
