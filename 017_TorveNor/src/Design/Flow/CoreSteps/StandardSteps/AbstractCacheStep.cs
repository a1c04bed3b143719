using System;
using System.Collections.Generic;
using TorveNor.Data.Caching;
using TorveNor.Data.Caching.Interface;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Base for the caching steps: the cache is picked by the value type, cache configuration name
	/// and instance name of the step, and the entry by the "Key" input.
	/// </summary>
	[Writable]
	public abstract class AbstractCacheStep : ISyncStep, IDataConsumer
	{
		private const string KEY_INPUT_NAME = "Key";

		[WritableValue]
		string typeName = typeof(string).FullName;

		[WritableValue]
		string cacheConfigName;

		[WritableValue]
		string cacheInstanceName;

		public abstract ResultData Run(StepStartData data);

		public abstract OutcomeScenarioData[] OutcomeScenarios { get; }

		[TypePickerEditor]
		[PropertyClassification("Cache Setup")]
		public string TypeName
		{
			get => typeName;
			set => typeName = value;
		}

		[PropertyClassification("Cache Setup")]
		public string CacheConfigName
		{
			get => cacheConfigName;
			set => cacheConfigName = value;
		}

		[PropertyClassification("Cache Setup")]
		public string CacheInstanceName
		{
			get => cacheInstanceName;
			set => cacheInstanceName = value;
		}

		public virtual DataDescription[] InputData
		{
			get
			{
				return new DataDescription[]
				{
					new DataDescription(new QuameVex(typeof(string)), KEY_INPUT_NAME)
				};
			}
		}

		/// <summary>
		/// Throws when the type name is empty, so a step without a type fails at run time.
		/// </summary>
		protected ICache<object> GetCache(StepStartData data)
		{
			Type type = TypeUtilities.FindTypeByFullName(typeName, throwExceptionOnNullTypeName: true);
			return CacheFactory.Get(type, cacheConfigName, cacheInstanceName);
		}

		protected string GetKey(StepStartData data)
		{
			return data.Data[KEY_INPUT_NAME] as string;
		}
	}
}
