/*
 * Flow step that saves the current flow's latest state as a named sample entity and returns that
 * sample as its only outcome. Run reads its inputs by the static key names that InputData and
 * DefaultInputs also declare. It builds a FlowSample from the flow tracking data and passes it to
 * DynamicORM for insertion.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace TorveNor.Design.Flow.Service.Debugging.Samples.Entity
{
	/// <summary>
	/// Add sample step which will add flow sample
	/// It stores the sample as a DB Entity
	/// </summary>
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|flow_data.svg")]
	[AutoRegisterStep("Save Sample Data", "Process")]
	public class AddSampleStep : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, IDefaultInputMappingStep
	{
		/// <summary>
		/// These keys tie together the declared inputs, the default mappings and the lookups in
		/// Run; renaming one changes all three.
		/// </summary>
		public static string NAME = "Sample Name";
		public static string DESCRIPTION = "Sample Description";
		public static string FOLDER = "Folder";
		public static string CATEGORY = "Category";
		public static string INCLUDE_IN_SAMPLE_TREE = "Include In Tree";

		private DynamicORM orm = new DynamicORM();

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", new DataDescription(typeof(FlowSample), "SampleData")),
				};
			}
		}

		/// <summary>
		/// This is the main method of the step.
		/// It will be called everytime the step is executed.
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			FlowSample sample = new FlowSample();
			sample.EntityName = data[NAME] as string;

			// A null, empty or non-string name stops the step with a LoggedException before
			// anything is stored.
			if (string.IsNullOrEmpty(sample.EntityName))
				throw new LoggedException("Name not specified");

			sample.EntityDescription = data[DESCRIPTION] as string;
			// The sample's data is the flow's last recorded state, turned into DataPairs.
			sample.Data = FlowEngine.CurrentEngine.GetTrackingDataForFlowID(data.FlowTrackingID)
															.LastFlowStateData
															.ToDataPairs();

			// Without a value, ShowInTree is left unchanged; a value that is not a bool makes the
			// cast throw.
			if (data[INCLUDE_IN_SAMPLE_TREE] != null)
			{
				sample.ShowInTree = (bool)data[INCLUDE_IN_SAMPLE_TREE];
			}

			sample.CategoryName = data[CATEGORY] as string;
			sample.EntityFolderID = data[FOLDER] as string;
			sample.ForFlows = new string[] { FlowEngine.CurrentEngine.GetTrackingDataForFlowID(data.FlowTrackingID)
																							 .FlowId };
			// Insertion goes through AutoBatchInsert with a 0.5 second TimeSpan, and the returned
			// ResultData carries the same sample object.
			this.orm.AutoBatchInsert(sample, TimeSpan.FromSeconds(0.500));
			return new ResultData("Done", new DataPair[] { new DataPair("SampleData", sample) });
		}

		public DataDescription[] InputData
		{
			get
			{
				return new DataDescription[]
				{
					new DataDescription(typeof(string) , AddSampleStep.NAME ),
					new DataDescription(typeof(string) , AddSampleStep.CATEGORY ),
					new DataDescription(typeof(string) , AddSampleStep.DESCRIPTION ),
					new DataDescription(typeof(string) , AddSampleStep.FOLDER),
					new DataDescription(typeof(bool) , AddSampleStep.INCLUDE_IN_SAMPLE_TREE),
				};
			}
		}

		public IInputMapping[] DefaultInputs
		{
			get
			{
				// Name gets a constant mapping with no value set, and Include In Tree defaults to
				// false.
				return new IInputMapping[]
				{
					new ConstantInputMapping()
					{
						InputDataName = AddSampleStep.NAME ,
					},
					new ConstantInputMapping()
					{
						InputDataName = AddSampleStep.INCLUDE_IN_SAMPLE_TREE,
						Value = false
					}
				};
			}
		}
	}
}
