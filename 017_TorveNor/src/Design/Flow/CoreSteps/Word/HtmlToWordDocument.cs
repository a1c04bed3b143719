using System;
using System.Collections.Generic;
using System.IO;
using CyroTec.HtmlToOpenXml;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.StepImplementations;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	/// <summary>
	/// This step converts HTML into a .docx document
	/// </summary>
	[AutoRegisterStep("Html To Word Document", "Data", "MS Word")]
	[ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
	[Writable, ValidationRules]
	public class HtmlToWordDocument : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer, INotifyPropertyChanged
	{
		/// <summary>
		/// These names are the keys of the step's inputs and outputs; renaming one breaks mappings
		/// in saved flows.
		/// </summary>
		const string INPUT_HTML_FILE_NAME = "FileName";
		const string INPUT_HTML_FILE = "HTML File";
		const string INPUT_HTML = "HTML";
		const string OUTPUT_DOC_FILE = "Doc File";
		const string OUTPUT_ERROR_MESSAGE = "ErrorMessage";

		[WritableValue]
		bool getFromFile;

		[WritableValue]
		bool moveCssStylesInline;

		/// <summary>
		/// If true, then an HTML File will be passed in rather than the HTML.
		/// </summary>
		[PropertyClassification(new[] { "Configuration" }, "Get HTML From File", 0)]
		public bool GetFromFile
		{
			get { return getFromFile; }
			set
			{
				// InputData depends on this flag, so the designer is told to rebuild the input
				// list as well.
				getFromFile = value;
				OnPropertyChanged("GetFromFile");
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Move inline CSS Styles into Document Properties.
		/// </summary>
		[PropertyHidden]
		[PropertyClassification(new[] { "Configuration" }, "Apply CSS Styles", 0)]
		public bool MoveCssStylesInline
		{
			get { return moveCssStylesInline; }
			set { moveCssStylesInline = value; }
		}

		/// <summary>
		/// An array of input data.  
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				List<DataDescription> inputs = new List<DataDescription>
				{
					new DataDescription(typeof(string), INPUT_HTML_FILE_NAME, false, false, true)
				};
				// Exactly one HTML source input is exposed, a byte array or a string, chosen by
				// GetFromFile; the file name input is always present.
				if (GetFromFile)
				{
					inputs.Add(new DataDescription(typeof(byte[]), INPUT_HTML_FILE, false, false, true));
				}
				else
				{
					inputs.Add(new DataDescription(typeof(string), INPUT_HTML, false, false, true));
				}
				return inputs.ToArray();
			}
		}

		/// <summary>
		/// Does the main work of the step
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			try
			{
				//Get the HTML from the data
                string html = null;
                if (GetFromFile)
                {
                    // A null or non-byte[] input makes GetString throw, which ends in the "Failed"
                    // outcome.
                    byte[] data_byte = data.Data[INPUT_HTML_FILE] as byte[];
                    // Bytes are decoded with Encoding.Default, so HTML saved in another encoding
                    // may decode to different characters.
                    html = System.Text.Encoding.Default.GetString(data_byte);
                }
                else
                {
                    html = data.Data[INPUT_HTML] as string;
                }
				// Both null and empty HTML are rejected before conversion, giving a "Failed"
				// result with this message.
				if (string.IsNullOrEmpty(html))
					throw new LoggedException("HTML is not received from data");

				// The file name may be null; it is passed to FileData unchanged.
				string fileName = data.Data[INPUT_HTML_FILE_NAME] as string;

				//Now convert the HTML w/ styles to a .docx document
				byte[] docxData = Converter.ConvertHTMLToWordDocx(html);

				//Output the .docx data to the stream
				var outputData = new Dictionary<string, object>
				{
					{ OUTPUT_DOC_FILE , new FileData(fileName, docxData) }
				};
				return new ResultData("Done", outputData);
			}
			catch (Exception ex)
			{
				// Every failure, including conversion errors, is reported through the "Failed"
				// outcome rather than thrown to the flow.
				var outputData = new Dictionary<string, object> { { OUTPUT_ERROR_MESSAGE, ex.Message } };
				return new ResultData("Failed", outputData);
			}
		}

		/// <summary>
		/// An array of outcome scenarios that will occur
		/// </summary>
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new[]
				{
					new OutcomeScenarioData("Done", new[]
					{
						new DataDescription(typeof(FileData), OUTPUT_DOC_FILE, false, false, false)
					}),
					new OutcomeScenarioData("Failed", new[]
					{
						new DataDescription(typeof(string), OUTPUT_ERROR_MESSAGE, false, false, false)
					})
				};
			}
		}
	}
}
