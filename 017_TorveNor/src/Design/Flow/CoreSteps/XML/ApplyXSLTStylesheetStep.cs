/*
 * Applies an XSLT stylesheet to an XML document as a flow step and returns the transformed text on
 * its single "Done" outcome. The TakeFilesAsInput setting switches both inputs between strings and
 * file contents, and InputData reports whichever pair is active. Run checks the inputs, wraps them
 * in TextReaders and hands them to ApplyXslt, which compiles the stylesheet and writes the
 * transform result into a string. Stylesheet, document and output errors are turned into
 * BusinessRuleExceptions with distinct messages.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Xsl;
using System.IO;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.XML
{
	[Writable]
	[AutoRegisterStep("Apply XSLT Stylesheet", "Data", "XML")]
	[ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
	public class ApplyXSLTStylesheetStep : ISyncStep, IDataConsumer, INotifyPropertyChanged
	{
		[WritableValue]
		bool takeFilesAsInput = false;

		[PropertyClassification(0, "Take Files As Input", "Settings")]
		public bool TakeFilesAsInput
		{
			get { return takeFilesAsInput; }
			// InputData is also raised because its getter depends on this flag, so listeners
			// re-read the input types when it changes.
			set { takeFilesAsInput = value; OnPropertyChanged("TakeFilesAsInput"); OnPropertyChanged("InputData"); }
		}

		[WritableValue]
		bool outputMustBeValidXml = true;

		[PropertyClassification(10, "Output Must Be Valid XML", "Settings")]
		public bool OutputMustBeValidXml
		{
			get { return outputMustBeValidXml; }
			set { outputMustBeValidXml = value; OnPropertyChanged("OutputMustBeValidXml"); }
		}

		const string PATH_DONE = "Done";
		const string XML_DOC_TO_MODIFY_INPUT = "XML Doc To Modify";
		const string XSLT_STYLESHEET_INPUT = "XSLT Stylesheet";
		const string RESULT_OUTPUT = "Output";

		/// <summary>
		/// Both inputs always share one type, chosen by TakeFilesAsInput, and their names are the
		/// keys Run reads from the step data.
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				if (TakeFilesAsInput)
				{
					return new DataDescription[]
					{
						new DataDescription(new QuameVex(typeof(FileData)), XML_DOC_TO_MODIFY_INPUT),
						new DataDescription(new QuameVex(typeof(FileData)), XSLT_STYLESHEET_INPUT),
					};
				}
				else
				{
					return new DataDescription[]
					{
						new DataDescription(new QuameVex(typeof(string)), XML_DOC_TO_MODIFY_INPUT),
						new DataDescription(new QuameVex(typeof(string)), XSLT_STYLESHEET_INPUT),
					};
				}
			}
		}

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]{
					new OutcomeScenarioData(
						PATH_DONE,
						new DataDescription(new QuameVex(typeof(string)), RESULT_OUTPUT)
					)};
			}
		}

		/// <summary>
		/// Inputs must match the current TakeFilesAsInput; a value of the other type makes the "as"
		/// cast yield null, so it fails the checks below.
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			string transformed;
			if (TakeFilesAsInput)
			{
				FileData xmlDoc = data.Data[XML_DOC_TO_MODIFY_INPUT] as FileData;
				FileData xsltStylesheet = data.Data[XSLT_STYLESHEET_INPUT] as FileData;
				if (xmlDoc == null)
				{
					throw new BusinessRuleException("XML Doc To Modify is null");
				}
				if (xsltStylesheet == null)
				{
					throw new BusinessRuleException("XSLT Stylesheet is null");
				}
				// The byte contents are decoded by StreamReader, which reads UTF-8 unless a byte
				// order mark says otherwise.
				using (StreamReader xmlDocReader = new StreamReader(new MemoryStream(xmlDoc.Contents)))
				using (StreamReader xsltReader = new StreamReader(new MemoryStream(xsltStylesheet.Contents)))
				{
					transformed = ApplyXslt(xmlDocReader, xsltReader);
				}
			}
			else
			{
				string xmlDoc = data.Data[XML_DOC_TO_MODIFY_INPUT] as string;
				string xsltStylesheet = data.Data[XSLT_STYLESHEET_INPUT] as string;
				// String mode also rejects whitespace-only input, while file mode only checks for
				// null.
				if (String.IsNullOrWhiteSpace(xmlDoc))
				{
					throw new BusinessRuleException("XML Doc To Modify is null or empty");
				}
				if (String.IsNullOrWhiteSpace(xsltStylesheet))
				{
					throw new BusinessRuleException("XSLT Stylesheet is null or empty");
				}
				using (StringReader xmlDocReader = new StringReader(xmlDoc))
				using (StringReader xsltReader = new StringReader(xsltStylesheet))
				{
					transformed = ApplyXslt(xmlDocReader, xsltReader);
				}
			}

			return new ResultData(PATH_DONE, new KeyValuePair<string, object>(RESULT_OUTPUT, transformed));
		}

		/// <summary>
		/// The stylesheet is compiled before the document is read, so a bad stylesheet gets its own
		/// message rather than a transform error.
		/// </summary>
		string ApplyXslt(TextReader xmlDocReader, TextReader xsltReader)
		{
			XslCompiledTransform transform = new XslCompiledTransform();
			try
			{
				using (XmlReader xsltAsXml = XmlReader.Create(xsltReader))
				{
					transform.Load(xsltAsXml);
				}
			}
			catch (XsltException)
			{
				throw new BusinessRuleException("XSLT stylesheet format is invalid");
			}

			try
			{
				XmlWriterSettings writerSettings = new XmlWriterSettings();
				// Document conformance demands one root element, while Fragment also accepts bare
				// text or several top-level elements; for example, a stylesheet that emits only
				// text fails under Document and ends up in the InvalidOperationException handler.
				writerSettings.ConformanceLevel = OutputMustBeValidXml ? ConformanceLevel.Document : ConformanceLevel.Fragment;

				using (XmlReader xmlDoc = XmlReader.Create(xmlDocReader))
				using (StringWriter writer = new StringWriter())
				using (XmlWriter xw = XmlWriter.Create(writer, writerSettings))
				{

					transform.Transform(xmlDoc, xw);
					return writer.ToString();

				}
			}
			catch (XsltException)
			{
				throw new BusinessRuleException("XSLT transform could not be applied");
			}
			catch (XmlException)
			{
				throw new BusinessRuleException("XML doc contains errors");
			}
			catch (InvalidOperationException e)
			{
				// This matches the writer's message for text written at document start; any other
				// InvalidOperationException is rethrown unchanged.
				if (e.Message.StartsWith("Token Text in state Start would result in an invalid XML document"))
				{
					throw new BusinessRuleException("Output is not valid XML");
				}
				throw;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers, PropertyChanged is null and nothing is raised.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
