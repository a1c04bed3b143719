using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// Helpers for the input data a debug or test run starts with: leaving out inputs by name, and
	/// reading the values the user entered in an inputs editing context.
	/// </summary>
	public static class DebugParametersUtil
	{
		/// <summary>
		/// The descriptions whose names are not among the excluded names.
		/// </summary>
		public static IEnumerable<DataDescription> Exclude(IEnumerable<DataDescription> dataDescriptions, string[] excludedNames)
		{
			excludedNames = excludedNames ?? new string[0];
			return (dataDescriptions ?? new DataDescription[0]).Where(dd => dd != null && !excludedNames.Contains(dd.Name));
		}

		/// <summary>
		/// The values whose names are not among the excluded names.
		/// </summary>
		public static IEnumerable<DataPair> Exclude(IEnumerable<DataPair> data, string[] excludedNames)
		{
			excludedNames = excludedNames ?? new string[0];
			return (data ?? new DataPair[0]).Where(dp => dp != null && !excludedNames.Contains(dp.Name));
		}

		/// <summary>
		/// Copies of the values entered in an inputs editing context, without the excluded ones, so
		/// a new context can start from them without changing the old one. An unknown context gives
		/// no values.
		/// </summary>
		public static IEnumerable<DataPair> GetCloneInputDataFromEditingContext(string editingContextId, string[] excludedParameters)
		{
			DynamicObjectContextProvider provider = ContextProviderRegistration.Get(editingContextId, false) as DynamicObjectContextProvider;
			if (provider?.Target == null)
			{
				return new DataPair[0];
			}
			return Exclude(provider.Target.Data.CloneData(), excludedParameters).ToArray();
		}

		/// <summary>
		/// Sets into the inputs the values entered in an inputs editing context for each of the
		/// given input descriptions; inputs the context has no value for are left as they are.
		/// </summary>
		public static void ProcessInputDataFromContext(Dictionary<string, object> inputs, string contextId, DataDescription[] inputDescriptions)
		{
			DynamicObjectContextProvider provider = ContextProviderRegistration.Get(contextId, true) as DynamicObjectContextProvider;
			DataPair[] contextData = provider?.Target?.Data ?? new DataPair[0];
			foreach (DataDescription input in inputDescriptions ?? new DataDescription[0])
			{
				DataPair value = contextData.FirstOrDefault(dp => dp != null && dp.Name == input.Name);
				if (value != null)
				{
					inputs[input.Name] = value.OutputValue;
				}
			}
		}
	}
}
