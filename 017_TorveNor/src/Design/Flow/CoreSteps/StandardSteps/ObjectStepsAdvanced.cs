/*
 * Provides advanced Data steps that inspect objects: type names, ToString text, and
 * reflection-based reading and writing of properties by path. The three text steps return the
 * literal "null" for a null input. Property name listing is filtered through IsTypeAllowed, which
 * keeps only types known to DataPair.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[EmbeddedElement]
	[AutoRegisterMethodsOnClass(true, "Data", "Advanced")]
	public class ObjectStepsAdvanced
	{
		/// <summary>
		/// Because the field is ThreadStatic, each thread builds its own copy of the known type
		/// list on its first IsTypeAllowed call.
		/// </summary>
		[System.ThreadStatic]
		private static Type[] dpTypes;

		[ShapeImageAndColorProvider(null, "flow step images|get_type_full_name.svg")]
		public string GetTypeFullName(object value)
		{
			if (value == null)
				return "null";

			return value.GetType().FullName;
		}

		[ShapeImageAndColorProvider(null, "flow step images|get_type_name.svg")]
		public string GetTypeName(object value)
		{
			if (value == null)
				return "null";

			return value.GetType().Name;
		}

		[ShapeImageAndColorProvider(null, "flow step images|get_to_string_value.svg")]
		public string GetToStringValue(object value)
		{
			if (value == null)
				return "null";

			return value.ToString();
		}

		#region Reflection Nodes
		[ShapeImageAndColorProvider(null, "flow step images|get_property_on_object.svg")]
		public object GetPropertyOnObject(object target, string propertyPath)
		{
			return DataUtilities.GetValue(target, propertyPath, false, true);
		}

		[ExcludeMethodOnAutoRegister]
		internal static bool IsTypeAllowed(Type t)
		{
			if (dpTypes == null)
			{
				dpTypes = DataPair.GetKnownTypes().ToArray() ?? new Type[0];
			}
			// Have to use Inner Type because of Lists and Arrays.
			return dpTypes.Contains(t.GetInnerType());
		}

		[ShapeImageAndColorProvider(null, "flow step images|get_prop_name_object.svg")]
		public string[] GetPropertyNamesOnObject(object target)
		{
			// Only Gets Properties that are Allowed by the Datapair.
			return target.GetType().GetProperties().Where(xx => IsTypeAllowed(xx.PropertyType)).Select(x => x.Name).ToArray();
		}

		[ShapeImageAndColorProvider(null, "flow step images|set_property_on_object.svg")]
		public void SetPropertyOnObject(object target, string propertyPath, object value)
		{
			if (target == null)
			{
				throw new BusinessRuleException("Target Object was null and property could not be set.");
			}

			// IsPrimitive is true for types such as int, bool and double. Any other non-null
			// target is passed to DataUtilities.SetValue with the path unchanged.
			if (target.GetType().IsPrimitive)
			{
				throw new BusinessRuleException("You cannot set properties on a simple type.  Target Object was a simple type like string or int.");
			}
			DataUtilities.SetValue(target, propertyPath, value);
		}
		#endregion
	}
}
