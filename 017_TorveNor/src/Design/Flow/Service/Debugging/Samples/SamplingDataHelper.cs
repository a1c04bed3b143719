/*
 * Resolves sample data for flows and rules and keeps a rule's declared inputs and its sample set
 * in step. GetSamplingData finds data pairs for an ID by trying registered samples first and then
 * flow, rule and matrix rule unit test data. ApplySampleData copies the result into an input
 * dictionary. The Validate, GetMissing and sync methods compare input and sample descriptions with
 * DataDescription.FullEqual, and the rule's SyncSampleDataPolicy decides which directions are
 * checked. SimpleSample is a plain ISample holder.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
	public static class SamplingDataHelper
	{
		public static void ApplySampleData( IDictionary<string, object> inputs , string sampleId , IInputDataProvider provider)
		{
			// With the default throwIfNotFound, an unknown ID throws here; a null or empty ID
			// gives null data, which ApplyData treats as nothing to apply.
			DataPair[] data = SamplingDataHelper.GetSamplingData(sampleId , provider);

			SamplingDataHelper.ApplyData(inputs , data);
		}

		public static void ApplyData(IDictionary<string , object> dict , IEnumerable<DataPair> data)
		{
			if (data != null)
			{
				// Existing keys are overwritten, and when names repeat the last pair wins.
				DataPair[] dataPairs  = UnitTestHelper.CloneUnitTestData(data.ToArray());

				foreach (var item in dataPairs)
				{
					dict[item.Name] = item.OutputValue;
				}
			}
		}

		/// <summary>
		/// Get the data pair for a given sample data id.
		/// If throwIfNotFound is false, returns null if the id doesn't exists.
		/// </summary>
		public static DataPair[] GetSamplingData( string id , IInputDataProvider contextObject , bool throwIfNotFound = true )
		{
			// A null or empty ID returns null even when throwIfNotFound is true.
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			DataPair[] dataPairs = null;

			// Sources are tried in order: registered sample data, then flow, rule and matrix rule
			// unit test data. The first non-null result is used, and later sources are not
			// queried.
			var sampleData = SampleDataRegistration.GetSampleData(contextObject , id);

			if(sampleData != null)
			{
				dataPairs = sampleData;
			}
			else
			{
				var flowUnitTestData   = UnitTestHelper.GetUnitTestExtensionData<FlowUnitTestData>(id , false);

				if(flowUnitTestData != null)
				{
					dataPairs = flowUnitTestData.GetInputs();
				}
				else
				{
					var ruleUnitTestData   = UnitTestHelper.GetUnitTestExtensionData<RuleUnitTestData>(id , false);

					if(ruleUnitTestData != null)
					{
						dataPairs = ruleUnitTestData.GetInputs();
					}
					else
					{
						var matrixUnitTestData = UnitTestHelper.GetUnitTestExtensionData<MatrixRuleUnitTestData>(id , false);

						if(matrixUnitTestData != null)
						{
							dataPairs = matrixUnitTestData.GetInputs();
						}
					}
				}
			}

			if ( dataPairs == null && throwIfNotFound )
				throw new LoggedException("No sampling data found with Id: " + id + ".");

			return dataPairs;
		}

		public static IEnumerable<ValidationIssue> Validate(object source , IEnumerable<DataDescription> inputData , IEnumerable<DataDescription> sampleData , SyncSampleDataPolicy policy)
		{
			// Runs lazily, so nothing is compared until the result is enumerated. AllMatch checks
			// both directions, InputDataRequired checks only the second, and any other policy
			// yields no issues; every issue is Fatal.
			if(policy == SyncSampleDataPolicy.AllMatch)
			{
				var dataDiff = ArrayUtilities.GetDifferences(sampleData , inputData , DataDescription.FullEqual);

				foreach(var diff in dataDiff)
				{
					if(diff.Type == DifferenceType.Removed)
					{
						yield return new ValidationIssue(source , $"Input Data has no corresponding sample data - {diff.First}" , null , BreakLevel.Fatal);
					}
				}
			}
			if(policy == SyncSampleDataPolicy.AllMatch || policy == SyncSampleDataPolicy.InputDataRequired)
			{
				var dataDiff = ArrayUtilities.GetDifferences(inputData , sampleData , DataDescription.FullEqual);

				foreach(var diff in dataDiff)
				{
					if(diff.Type == DifferenceType.Removed)
					{
						yield return new ValidationIssue(source , $"Sample Data has no corresponding input data - {diff.First}" , null , BreakLevel.Fatal);
					}
				}
			}
		}

		/// <summary>
		/// Will return the missing elements of `inputData` from `sampleData`
		/// </summary>
		public static IEnumerable<DataDescription> GetMissingInputData( IEnumerable<DataDescription> inputData , IEnumerable<DataDescription> sampleData )
		{
			// Uses the same argument order as the first check in Validate, keeps only Removed
			// differences and sanitizes their First descriptions.
			return FlowUtilities.SanitizeDataDescriptions(ArrayUtilities.GetDifferences(sampleData , inputData , DataDescription.FullEqual)
																									.Where(item => item.Type == DifferenceType.Removed)
																									.Select(diff => ( diff.First )));
		}

		/// <summary>
		/// Will return the missing elements of `sampleData` from `inputData`
		/// </summary>
		public static IEnumerable<DataDescription> GetMissingSampleData( IEnumerable<DataDescription> inputData , IEnumerable<DataDescription> sampleData )
		{
			// Mirrors GetMissingInputData with the arguments swapped, matching the second check in
			// Validate.
			return FlowUtilities.SanitizeDataDescriptions(ArrayUtilities.GetDifferences(inputData , sampleData , DataDescription.FullEqual)
																									.Where(item => item.Type == DifferenceType.Removed)
																									.Select(diff => ( diff.First )));
		}

		internal static bool NeedToSyncInputData( DataDescription[] inputData , DataDescription[] sampleData , SyncSampleDataPolicy policy)
		{
			// True only when the policy asks for input sync and the two arrays differ under
			// FullEqual; for example, AllMatch with equal arrays gives false.
			return (policy == SyncSampleDataPolicy.InputDataRequired || policy == SyncSampleDataPolicy.AllMatch) && 
				    !inputData.AreEqual(sampleData , DataDescription.FullEqual);
		}

		public static bool ShouldSyncInputData(ISampleSetConsumer rule)
		{
			// ShouldSyncInputData is true only for AllMatch, while ShouldSyncSampleData is true
			// for both AllMatch and InputDataRequired.
			return rule.SyncSamplePolicy == SyncSampleDataPolicy.AllMatch;
		}

		public static bool ShouldSyncSampleData( ISampleSetConsumer rule )
		{
			return rule.SyncSamplePolicy == SyncSampleDataPolicy.InputDataRequired || rule.SyncSamplePolicy == SyncSampleDataPolicy.AllMatch;
		}

		public static IEnumerable<DataDescription> GetMissingSampleData(IRule rule)
		{
			if(rule is not ISampleSetConsumer rule2)
				throw new ArgumentException("rule should implement ISampleSetConsumer interface", nameof(rule));

			// A policy that needs no sync, or a rule with no default provider, gives an empty
			// result; null description arrays from either side are treated as empty.
			if(!ShouldSyncSampleData(rule2))
				return Array.Empty<DataDescription>();

			var provider = SampleSetHelper.GetDefaultProvider(rule2);

			if(provider is not null)
			{
				var sample = provider.GetDataDescriptions() ?? Array.Empty<DataDescription>();
				return GetMissingSampleData(rule.GetProcessedDeclaredInputData() ?? Array.Empty<DataDescription>(), sample);
			}
						
			return Array.Empty<DataDescription>();
		}
		public static IEnumerable<DataDescription> GetMissingInputData(IRule rule)
		{
			// Follows the same steps as GetMissingSampleData(IRule) but is gated by
			// ShouldSyncInputData, so only AllMatch can yield items.
			if(rule is not ISampleSetConsumer rule2)
				throw new ArgumentException("rule should implement ISampleSetConsumer interface", nameof(rule));

			if(!ShouldSyncInputData(rule2))
				return Array.Empty<DataDescription>();

			var provider = SampleSetHelper.GetDefaultProvider(rule2);
			if(provider is not null)
			{
				var sample = provider.GetDataDescriptions() ?? Array.Empty<DataDescription>();
				return GetMissingInputData(rule.GetProcessedDeclaredInputData() ?? Array.Empty<DataDescription>(), sample);
			}

			return Array.Empty<DataDescription>();
		}
	}

	public class SimpleSample : ISample
	{
		public SimpleSample(string id , string name , string category = null)
		{
			this.Id = id;

			this.Name = name;

			// Category is always wrapped in a SampleCategory, even when the category name is null.
			this.Category = new SampleCategory(category);
		}

		public string Id { get => id; set => id = value; }

		public string Name { get => name; set => name = value; }

		public SampleCategory Category { get => category; set => category = value; }

		public DateTime? CreatedOnDate { get => createdOnDate; set => createdOnDate = value; }
		public DataPair[] Data { get; set; }

		private DateTime? createdOnDate;
		private string id;
		private string name;
		private SampleCategory category;

	}
}
