/*
 * Designer-configurable step that sorts an input list by one comparable field, ascending or
 * descending, and outputs a typed array. ArrayType drives the rest: it sets the field choices, the
 * Input description and the Sorted Array output, and changing it clears the input mapping. At run
 * time the items are copied, sorted with ArrayComparer on SortField, and copied into an array of
 * the element type. MappingAdded lets the type follow a select-value mapping on Input.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|sort.svg")]
	[AutoRegisterStep("Sort Array", "Input", typeof(object), true, new string[]{"Data", "List" })]
	public class ArraySortStep : BaseFlowAwareStep, IDataConsumer, ISyncStep, IDataProducer, IFlowAwareStep, IFlowAwareInputMappingChanged
	{
		readonly Log log = new Log("FlowStep");
		private const string OUTCOME_PATH = "Done";

		// This is the persisted element type, and it defaults to FileData through QuameVex.
		[WritableValue]
		private DecisionsType arrayType = new QuameVex(typeof(FileData));

		[WritableValue]
		string sortField;

		[WritableValue]
		SortOrder sortOrder;

		public ArraySortStep()
		{
		}

		[PropertyClassification(100, "ListType", new string[]{"Step Information"})]
		[ReadonlyEditor]
		public string ListStepName
		{
			get
			{
				// Shows the chosen type name read-only, and the setter ignores writes.
				return this.ArrayType?.GetTypeName() ?? "[no type specified]";
			}
			set
			{ }

		}

		[NullRule]
		[PropertyClassification(new string[]{"Sort Parameters"}, "Type", 0)]
		public DecisionsType ArrayType
		{
			get { return arrayType; }
			set
			{
				// A different type makes any existing mapping invalid, so the mapping is cleared
				// first. Change events are then raised for SortField, InputData and
				// OutcomeScenarios, which all depend on the type.
				if (!object.Equals(arrayType, value))
				{
					this.FlowStep.InputMapping = null;
				}
				ChangeProperty(ref this.arrayType, value, "ArrayType", "SortField", "InputData", "OutcomeScenarios");
			}
		}

		[PropertyHidden(true)]
		public string[] Fields
		{
			get
			{
				return GetFieldsForType(ArrayType);
			}
		}

		// Lists the readable fields whose QuameVex native type implements IComparable and skips
		// fields of other type kinds. A null type, or a type with no descriptions, gives an empty
		// array.
		private string[] GetFieldsForType(TorveNor.Design.Flow.Mapping.DecisionsType type)
		{
			if(type == null)
			{
				return new string[0];
			}

			log.Debug("Retrieving field names for {0}", type.Name);
			DataDescription[] dataProperties = DataUtilities.GetDataDescriptionsForType(type, DataDescriptionType.Read);

			List<string> fieldNames = new List<string>();

			if (dataProperties == null)
			{
				dataProperties = new DataDescription[0];
			}

			foreach (DataDescription dataProperty in dataProperties)
			{
				if (dataProperty.Type is QuameVex)
				{
					Type nativeType = ((QuameVex)dataProperty.Type).ToNativeType();
					if (type == null || typeof(IComparable).IsAssignableFrom(nativeType))
					{
						fieldNames.Add(dataProperty.Name);
					}
				}
			}

			return fieldNames.ToArray();
		}

		[PropertyClassification(new string[]{"Sort Parameters"}, "Field", 1)]
		[SelectStringEditor("Fields", SelectStringEditorType.DropdownList, true)]
		public string SortField
		{
			get
			{
				// A stored name counts only while Fields still offers it. For example, with fields
				// Name and Size, a stored Date reads back as empty, and ArrayComparer then
				// compares the items themselves.
				string[] fields = this.Fields;
				if(fields==null||fields.Length==0)
				{
					return string.Empty;
				}
				else if(!fields.Contains(this.sortField))
				{
					return string.Empty;
				}
				else
				{
					return sortField;
				}
			}
			set
			{
				// The check compares against the filtered getter. Setting empty over a stale
				// stored name is therefore a no-op, with no change event.
				if (value == SortField)
				{
					return;
				}
				this.sortField = value;
				this.OnPropertyChanged("SortField");
			}
		}

		[PropertyClassification(new string[] {"Sort Parameters"}, "Order", 2)]
		public SortOrder Order
		{
			get { return sortOrder; }
			set { ChangeProperty(ref this.sortOrder, value, "Order"); }
		}

		public DataDescription[] InputData
		{
			get
			{
				if (ArrayType == null)
				{
					return new DataDescription[0];
				}
				return new DataDescription[] { new DataDescription(ArrayType, "Input", true) };
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] { new OutcomeScenarioData(OUTCOME_PATH,
					this.ArrayType != null ? new DataDescription[] { new DataDescription(this.ArrayType, "Sorted Array", true) } : new DataDescription[0]) };
			}
		}

		public ResultData Run(StepStartData data)
		{
			// Null items are kept here, and ArrayComparer orders them first when sorting
			// ascending.
			IEnumerable enumerable = data.Data["Input"] as IEnumerable;
			Array sorted = null;
			if (enumerable != null)
			{
				sorted = enumerable.OfType<object>().ToArray();
				// Array.Sort is not stable, so items with equal keys may change their relative
				// order.
				Array.Sort(sorted, new ArrayComparer(data, this.Order, SortField));
			}

			Dictionary<string, object> dict = new Dictionary<string, object>();

			Array newArray = null;

			// Empty or missing input yields a null Sorted Array, not an empty array.
			if(sorted!=null && sorted.Length > 0)
			{
				Type t;
				// Dynamic types produce a DynamicObject array. Otherwise t is the type that
				// IsDynamicType returned through its out parameter.
				if (SelveNo.IsDynamicType(this.ArrayType, out t))
				{
					t = typeof(DynamicObject);
				}
				newArray = Array.CreateInstance(t, sorted.Length);
				sorted.CopyTo(newArray, 0);
			}
			dict.Add("Sorted Array", newArray);

			return new ResultData(OUTCOME_PATH, dict);
		}

		public void MappingAdded(IInputMapping mapping)
		{
			SelectValueInputMapping selectValueInputMapping = mapping as SelectValueInputMapping;

			// Only select-value mappings on Input are followed. The selected data's type is
			// assigned to arrayType directly, bypassing the setter, so the mapping is kept and no
			// change events are raised. The mapping's own type name is then reset.
			if (selectValueInputMapping != null && mapping.InputDataName == "Input")
			{
				DataDescription[] using_data = FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true);

				if (using_data != null)
				{
					DataDescription dataDescription = selectValueInputMapping.GetDataDescription(using_data);
					if(dataDescription != null)
					{
						this.arrayType = dataDescription.Type;
						mapping.InputDataTypeName = null;
					}
				}
			}
		}

		public void MappingRemoved(IInputMapping mapping)
		{

		}
	}

	/// <summary>
	/// Compares items directly, or by the value read at sortPath through DataUtilities.GetValue.
	/// Null against null gives 0 and null against a value gives -1, so nulls come first when
	/// ascending and last when descending.
	/// </summary>
	internal class ArrayComparer : IComparer
	{
		SortOrder direction;
		string sortPath;
		bool hasSortPath;

		public ArrayComparer(StepStartData sortComponent, SortOrder direction, string sortPath)
		{
			this.direction = direction;
			this.sortPath = sortPath;
			this.hasSortPath = !string.IsNullOrWhiteSpace(this.sortPath);
		}

		public int Compare(object x, object y)
		{
			object xVal = x == null ? null : hasSortPath ? DataUtilities.GetValue(x, this.sortPath) : x;
			object yVal = y == null ? null : hasSortPath ? DataUtilities.GetValue(y, this.sortPath) : y;

			int comparison;
			if (xVal == null && yVal == null)
			{
				comparison = 0;
			}
			else if (xVal == null)
			{
				comparison = -1;
			}
			else if (yVal == null)
			{
				comparison = 1;
			}
			else
			{
				if (!(xVal is IComparable))
				{
					throw new InvalidOperationException("Cannot sort objects that don't implement IComparable.");
				}

				// Only xVal has to be IComparable; yVal is handed to CompareTo unchanged.
				comparison = ((IComparable)xVal).CompareTo(yVal);
			}

			// Descending simply negates the result. For example, comparing 3 with 5 is negative,
			// so descending returns a positive result and puts 5 first.
			if (direction == SortOrder.Descending)
			{
				return -comparison;
			}
			return comparison;
		}
	}
}
