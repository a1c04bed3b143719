using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Actions
{
	/// <summary>
	/// This class is used to find all derived types of BaseActionType
	/// </summary>
	public static class BaseActionTypeKnownTypes
	{
		/// <summary>
		/// Static switch read by GetKnownTypesBAT to skip type discovery.
		/// </summary>
		public static bool DisableDynamicKnownTypes;
		/// <summary>
		/// This method is used by WCF to retrieve the list of BaseActionType derived classes
		/// </summary>
		/// <returns>list of encountered derected classes</returns>
		public static IEnumerable<Type> FindKnownTypes<T>()
		{
			List<Type> derivedTypes = new List<Type>();
			// Generic type definitions are skipped because a known-type list cannot hold open
			// generics.
			foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(T), true, false))
			{
				// Only added "constructed" type because this list is used as KnownTypeAttributes 
				// and thus can't be applied to generic types even if those types have serializable type arguments
				if (!type.IsGenericTypeDefinition) 
					derivedTypes.Add(type);
			}
			return derivedTypes.AsReadOnly();
		}
	}
}
