/*
 * Flow step that writes an object of the chosen type as an XML string. Here the chosen type shapes
 * the input rather than the output, so the Type setter reports a change to InputData. The output
 * is always a string named XML on the Done path. Run builds an XmlSerializer for the type and
 * writes through an XmlTextWriterFull into a StringWriter, honouring IndentOutput, then returns
 * the collected text.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps.XML
{
	/// <summary>
	/// Serializes an object of the chosen type to XML text with the .NET XmlSerializer.
	/// </summary>
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
	[AutoRegisterStep("XML Serialize", "Object to Serialize", typeof(object), false, "Data", "XML")]
	public class XMLSerializeStep : BaseFlowAwareStep, IDataConsumer, IDataProducer, ISyncStep
	{
		private const string DONE_PATH = "Done";
		private const string OBJECT_TO_SERIALIZE_DATA_NAME = "Object to Serialize";
		private const string OUTPUT_DATA_NAME = "XML";

		[WritableValue]
		private DecisionsType _type;

		[WritableValue]
		private bool _indentOutput;

		public XMLSerializeStep() { }

		/// <summary>
		/// Sets the field directly, so no change events are raised.
		/// </summary>
		public XMLSerializeStep(DecisionsType type)
		{
			_type = type;
		}

		[NullRule]
		[PropertyClassification(new[] { "Parameters" }, "Type", 0)]
		public DecisionsType Type
		{
			get { return _type; }
			set
			{
				_type = value;
				OnPropertyChanged("Type");
				// The input's declared type follows Type, so the input list has to be refreshed
				// whenever Type changes.
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Writes each element on its own line, indented by nesting level.
		/// </summary>
		[PropertyClassification(new[] { "Parameters" }, "Indent Output", 1)]
		public bool IndentOutput
		{
			get { return _indentOutput; }
			set
			{
				_indentOutput = value;
				OnPropertyChanged("IndentOutput");
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new[]
				{
					new OutcomeScenarioData(DONE_PATH, new DataDescription(new QuameVex(typeof(string)), OUTPUT_DATA_NAME)),
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			// The object is expected to be of the chosen type; XmlSerializer throws an
			// InvalidOperationException for an object it cannot write.
			object objectToSerialize = data.Data[OBJECT_TO_SERIALIZE_DATA_NAME];
			// Type must be set at run time; a new serializer is built for its native type on every
			// run.
			XmlSerializer serializer = new XmlSerializer(Type.GetNativeType());
			using (StringWriter stringWriter = new StringWriter())
			{
				// ToString is called only after this writer has been disposed, so any output the
				// writer flushes on dispose is already in the text.
				using (XmlTextWriterFull writer = new XmlTextWriterFull(stringWriter, IndentOutput))
				{
					serializer.Serialize(writer, objectToSerialize);
				}
				return new ResultData(DONE_PATH, new Dictionary<string, object> { { OUTPUT_DATA_NAME, stringWriter.ToString() } });
			}
		}

		public DataDescription[] InputData
		{
			get
			{
				if (Type == null)
				{
					// No input is declared until a type is picked.
					return new DataDescription[0];
				}
				return new[] { new DataDescription(Type, OBJECT_TO_SERIALIZE_DATA_NAME) };
			}
		}
	}
}
