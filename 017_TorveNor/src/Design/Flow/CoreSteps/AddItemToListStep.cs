/*
 * Builds a new list from "Original List" plus "New Item" and outputs it as "New List" on the
 * single "Done" path. ListType sets the declared type of both inputs and the output.
 * AddToListPosition decides whether the item goes first or last. The original array is copied, so
 * the caller's list is never changed.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Flow step that puts "New Item" at the beginning or the end of "Original List" and outputs
    /// the result as "New List". A missing list counts as empty.
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Add Item to List", "Original List", typeof(object), true, "Data", "List")]
    public class AddItemToListStep : BaseFlowAwareStep, ISyncStep, IDataProducer, IDataConsumer
    {
        /// <summary>
        /// Starts as a string type, so a new step describes string lists until a type is chosen.
        /// </summary>
        [WritableValue]
        private DecisionsType _listType = new QuameVex(typeof(String));
        [NullRule]
        [PropertyClassification("Data")]
        public DecisionsType ListType
        {
            get { return _listType; }
            set
            {
                _listType = value;
                OnPropertyChanged("ListType");
                // InputData and OutcomeScenarios are built from ListType on every read, so the
                // editor is told to refresh both.
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        private AddListPositioningType addToListPosition = AddListPositioningType.AddToEnd;
        [PropertyClassification(new string[] { "Data" }, "Add To", 1)]
        public AddListPositioningType AddToListPosition
        {
            get { return addToListPosition; }
            set { addToListPosition = value; OnPropertyChanged("AddToListPosition"); }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription(ListType, "New List", true, false, false))
                };
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] {
                    new DataDescription(ListType, "Original List", true, false, false),
                    new DataDescription(ListType, "New Item", false, false, false)
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            List<object> list = new List<object>();
            object original;
            // Anything that is not an array, including a missing value, leaves the list empty. The
            // result then holds only the new item.
            if (data.Data.TryGetValue("Original List", out original) && original is Array)
            {
                foreach (object item in (Array)original)
                    list.Add(item);
            }
            object newItem;
            // If "New Item" is missing, newItem stays null and a null element is still added.
            data.Data.TryGetValue("New Item", out newItem);
            // Example: original [a, b] with item x gives [x, a, b] at the beginning, or [a, b, x]
            // otherwise.
            if (AddToListPosition == AddListPositioningType.AddToBegining)
                list.Insert(0, newItem);
            else
                list.Add(newItem);

            ResultData result = new ResultData("Done");
            // The output is always an object[] whatever ListType declares.
            result["New List"] = list.ToArray();
            return result;
        }
    }
}
