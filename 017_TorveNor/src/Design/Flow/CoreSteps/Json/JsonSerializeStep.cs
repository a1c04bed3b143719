/*
 * Turns an object, or a list of objects, of the chosen Type into compact JSON text. Type and
 * InputIsList shape the one input that InputData describes, so their setters raise a change notice
 * for InputData. IgnoreNullValues only affects how Run writes. Run reads the input by name, builds
 * serializer settings from the current flags, and returns the string on Done. Done's JSON output
 * is a string whatever Type is.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps.Json
{
	/// <summary>
	/// Serializes an object of the chosen type, or a list of them, to JSON text with Json.NET.
	/// </summary>
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|type_json.svg")]
	public class JsonSerializeStep : BaseFlowAwareStep, IDataConsumer, IDataProducer, ISyncStep
	{
		private const string DONE_PATH = "Done";
		private const string OBJECT_TO_SERIALIZE_DATA_NAME = "Object to Serialize";
		private const string OUTPUT_DATA_NAME = "JSON";

		[WritableValue]
		private DecisionsType _type;

		[WritableValue]
		private bool _inputIsList;

		[WritableValue]
		private bool _ignoreNullValues;

		public JsonSerializeStep() { }

		public JsonSerializeStep(DecisionsType type)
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
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Takes a list of the type and writes a JSON array.
		/// </summary>
		[PropertyClassification(new[] { "Parameters" }, "Input Is List", 1)]
		public bool InputIsList
		{
			get { return _inputIsList; }
			set
			{
				_inputIsList = value;
				OnPropertyChanged("InputIsList");
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Leaves out properties whose value is null instead of writing them as null.
		/// </summary>
		[PropertyClassification(new[] { "Parameters" }, "Ignore Null Values", 2)]
		public bool IgnoreNullValues
		{
			get { return _ignoreNullValues; }
			set
			{
				_ignoreNullValues = value;
				OnPropertyChanged("IgnoreNullValues");
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// The output does not depend on Type, so this list never changes and no setter
				// raises a notice for it.
				return new[]
				{
					new OutcomeScenarioData(DONE_PATH, new DataDescription(new QuameVex(typeof(string)), OUTPUT_DATA_NAME)),
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			object objectToSerialize = data.Data[OBJECT_TO_SERIALIZE_DATA_NAME];
			// The settings are built on every run, so a changed IgnoreNullValues applies to the
			// next run. With ReferenceLoopHandling.Ignore, a graph that points back at itself
			// still serializes, with the looping member left out instead of failing.
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				NullValueHandling = IgnoreNullValues ? NullValueHandling.Ignore : NullValueHandling.Include,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			};
			// Formatting.None writes no line breaks or indentation. A null input is written as the
			// text null.
			string json = JsonConvert.SerializeObject(objectToSerialize, Formatting.None, settings);
			return new ResultData(DONE_PATH, new Dictionary<string, object> { { OUTPUT_DATA_NAME, json } });
		}

		public DataDescription[] InputData
		{
			get
			{
				// With no type, the step has no input at all, so nothing can be mapped to it until
				// Type is set.
				if (Type == null)
				{
					return new DataDescription[0];
				}
				// InputIsList is handed to the description along with Type, so the same Type
				// stands for either one item or a list of items.
				return new[] { new DataDescription(Type, OBJECT_TO_SERIALIZE_DATA_NAME, InputIsList) };
			}
		}
	}
}
