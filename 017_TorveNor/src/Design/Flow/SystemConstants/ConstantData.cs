using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.SystemConstants
{
	/// <summary>
	/// The flow data that holds one list of flow constants ("System Constants" for the constants
	/// without a list name): each constant of the list is a value under it, named after the
	/// constant.
	/// </summary>
	[Writable]
	public class ConstantData : IDataProviderObject
	{
		[WritableValue]
		internal string categoryName;

		public void SetTag(string tag)
		{
		}

		/// <summary>
		/// The path is the list name, which is the name the data was declared under.
		/// </summary>
		public void SetPath(string path)
		{
			this.categoryName = path;
		}

		/// <summary>
		/// The constants of the list, each with the type of its value.
		/// </summary>
		public DataDescription[] GetSubItems()
		{
			return GetConstants().Select(c => new DataDescription(c.GetConstantType(), c.EntityName)).ToArray();
		}

		public object GetValue(String name)
		{
			return GetConstants().FirstOrDefault(c => c.EntityName == name)?.GetConstantValue();
		}

		/// <summary>
		/// Flow constants are read only in flows; they are changed where they are defined.
		/// </summary>
		public void SetValue(String name, object value)
		{
		}

		private FlowConstant[] GetConstants()
		{
			return (FlowConstant.GetAllConstants() ?? new FlowConstant[0]).Where(c => c.ConstantListName == this.categoryName).ToArray();
		}
	}
}
