/*
 * A step that takes a Word file from the "Input File" input and passes it, with the ClearExisting
 * setting, to WordUtility.RemoveHeadersFooters. It returns the resulting bytes under "Output
 * File", keeping the input's file name. Any exception turns into the "Failed" outcome with its
 * message under "Error".
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	[AutoRegisterStep("Remove Headers and Footers From Word Document", "Data", "MS Word")]
	[ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
	[Writable]
	public class RemoveHeadersFootersWord : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer
	{
		/// <summary>
		/// Input and output names must match between InputData, OutcomeScenarios and Run.
		/// </summary>
		const string INPUT_DOC_FILE = "Input File";
		const string OUTPUT_DOC_FILE = "Output File";

		/// <summary>
		/// This setting is passed unchanged to WordUtility.RemoveHeadersFooters on every run.
		/// </summary>
		[WritableValue]
		WordUtility.ExistingHeaderFooterHandling clearExisting;

		[PropertyClassification(new[] { "Inputs" }, "Existing Headers/Footers", 2)]
		public WordUtility.ExistingHeaderFooterHandling ClearExisting 
		{ 
			get { return clearExisting; }
			set { clearExisting = value; }
		}

		public override OutcomeScenarioData[] OutcomeScenarios => new List<OutcomeScenarioData>
		{
			new OutcomeScenarioData("Done", new []
			{
				new DataDescription(typeof(FileData), OUTPUT_DOC_FILE, false, false, false)
			}),
			new OutcomeScenarioData("Failed", new []
			{
				new DataDescription(typeof(string), "Error", false, false, false)
			}),
		}.ToArray();

		public ResultData Run(StepStartData data)
		{
			try
			{
				// A value that is not a FileData becomes null through the as cast.
				FileData stream = data[INPUT_DOC_FILE] as FileData;
				byte[] result = WordUtility.RemoveHeadersFooters(stream, ClearExisting);
				
				string fileName = stream.FileName;

				var outputData = new Dictionary<string, object>
				{
					{ OUTPUT_DOC_FILE , new FileData(fileName, result) }
				};

				return new ResultData("Done", outputData);
			}
			catch (Exception ex)
			{
				// The "Error" key matches the name declared for the Failed outcome.
				var outputData = new Dictionary<string, object> { { "Error", ex.Message } };
				return new ResultData("Failed", outputData);
			}
		}

		public DataDescription[] InputData
		{
			get
			{
				List<DataDescription> inputs = new List<DataDescription>
				{
					new DataDescription(new QuameVex(typeof(FileData)), INPUT_DOC_FILE)
					{
						// SortIndex 0 places the file first among the step's inputs.
						SortIndex = 0
					}
				};
				return inputs.ToArray();
			}
		}
	}
}
