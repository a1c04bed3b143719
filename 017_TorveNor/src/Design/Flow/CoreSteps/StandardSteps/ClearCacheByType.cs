/*
 * A synchronous step that clears the entity caches for a type chosen by its full name, notifies
 * the cluster of the clear, and returns "Done".
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[ShapeImageAndColorProvider(null, "flow step images|system.svg")]
	[AutoRegisterStep("Clear Cache By Type", "System", "Caching")]
	[Writable]
	public class ClearCacheByType : ISyncStep
	{
		/// <summary>
		/// Defaults to the full name of System.String, so an unconfigured step still names a real
		/// type.
		/// </summary>
		[WritableValue]
		string typeName = typeof(string).FullName;

		public ResultData Run(StepStartData data)
		{
			Type type = TypeUtilities.FindTypeByFullName(typeName, throwExceptionOnNullTypeName: true);
			// A name that resolves to no type skips the clear, yet the step still returns "Done".
			if (type != null)
				EntityCacheHelper.ClearCaches(type, notifyCluster: true);
			return new ResultData("Done");
		}

		public OutcomeScenarioData[] OutcomeScenarios
			=> new OutcomeScenarioData[] {
				new OutcomeScenarioData("Done")
			};

		[TypePickerEditor]
		[PropertyClassification("Cache Setup")]
		public string TypeName
		{
			get => typeName;
			set => typeName = value;
		}
	}
}
