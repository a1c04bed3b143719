/*
 * Flow step that reads an XML string into an object of the chosen type. The chosen DecisionsType
 * decides both the declared output and the XmlSerializer that Run uses, so the Type setter also
 * reports a change to the outcomes. Run reads the string input, deserializes it and returns the
 * object as Result on the Done path.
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
	/// Reads XML text into an object of the chosen type with the .NET XmlSerializer.
	/// </summary>
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
	[AutoRegisterStep("XML Deserialize", "String to Deserialize", typeof(string), false, "Data", "XML")]
	public class XMLDeserializeStep : BaseFlowAwareStep, IDataConsumer, IDataProducer, ISyncStep
	{
		private const string DONE_PATH = "Done";
		private const string STRING_TO_DESERIALIZE_DATA_NAME = "String to Deserialize";
		private const string OUTPUT_DATA_NAME = "Result";

		[WritableValue]
		private DecisionsType _type;

		public XMLDeserializeStep() { }

		/// <summary>
		/// Sets the field directly, so no change events are raised.
		/// </summary>
		public XMLDeserializeStep(DecisionsType type)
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
				// The output is of the chosen type, so the outcomes change with it.
				_type = value;
				OnPropertyChanged("Type");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// With no type chosen, the Done path carries no data, because the output's type is
				// unknown.
				if (Type == null)
				{
					return new[] { new OutcomeScenarioData(DONE_PATH) };
				}
				return new[]
				{
					new OutcomeScenarioData(DONE_PATH, new DataDescription(Type, OUTPUT_DATA_NAME)),
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			// A missing or non-string input gives null here, and the StringReader constructor
			// throws on null.
			string xml = data.Data[STRING_TO_DESERIALIZE_DATA_NAME] as string;
			// Type must be set at run time; a new serializer is built for its native type on every
			// run.
			XmlSerializer serializer = new XmlSerializer(Type.GetNativeType());
			object result;
			using (StringReader reader = new StringReader(xml))
			{
				// XML that is malformed or whose root does not match the type makes Deserialize
				// throw an InvalidOperationException, and the step then returns no result.
				result = serializer.Deserialize(reader);
			}
			return new ResultData(DONE_PATH, new Dictionary<string, object> { { OUTPUT_DATA_NAME, result } });
		}

		public DataDescription[] InputData
		{
			get
			{
				return new[] { new DataDescription(new QuameVex(typeof(string)), STRING_TO_DESERIALIZE_DATA_NAME) };
			}
		}
	}
}
