/*
 * Provides abstract bases for list controls that take an item list and a selection from the flow
 * data and hand the selection back on outcomes. ListDataContentBase describes its inputs through
 * InputData and reads them in ConsumeData, where items go to SetValue and the selection to the
 * abstract SetSelectedValues. For each matching required or optional outcome it writes the value
 * from GetValue under the selected-items key. ListSingleOutputDataContentBase keeps that flow but
 * reports and produces only the first element of the value. Both translate their two data names to
 * the form-rule names Value and Item Source and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
    /// <summary>
    /// DT is the value type; when it is an array, its element type is what InputData and
    /// OutcomeScenarios describe.
    /// </summary>
    [Writable()]
    public abstract class ListDataContentBase<CT, DT> : DataContentBase<CT, DT>
    {
        bool staticListItems = false;
        bool staticDefaultItem = false;

        /// <summary>
        /// Backs Items; unlike the two flags above, setting it raises no property change.
        /// </summary>
        DT items;
        /// <summary>
        /// Overridden only to carry PropertyHidden; reads and writes go straight to the base.
        /// </summary>
        [PropertyHidden()]
        public override bool StaticInput
        {
            get { return base.StaticInput; }
            set { base.StaticInput = value; }
        }

        /// <summary>
        /// When true, InputData asks for no items, ConsumeData leaves the items untouched, and
        /// IsDataNameRequired turns false.
        /// </summary>
        [PropertyClassification(5, "Static List Items", new string[] { "List Data" })]
        [WritableValue]
        public bool StaticListItems
        {
            get
            {
                return this.staticListItems;
            }
            set
            {
                this.staticListItems = value;
                this.OnPropertyChanged("StaticListItems");
            }
        }

        /// <summary>
        /// When true, InputData asks for no selection input; ConsumeData still reads a selection if
        /// the incoming data holds one.
        /// </summary>
        [PropertyClassification(7, "Static Default Item", new string[] { "List Data" })]
        [WritableValue]
        public virtual bool StaticDefaultItem
        {
            get
            {
                return this.staticDefaultItem;
            }
            set
            {
                this.staticDefaultItem = value;
                this.OnPropertyChanged("StaticDefaultItem");
            }
        }

        [WritableValue]
        public virtual DT Items
        {
            get
            {
                return this.items;
            }
            set
            {
                this.items = value;
            }
        }

        /// <summary>
        /// Null or empty here makes the SelectedItemsDataName getter fall back to a name built from
        /// DataName.
        /// </summary>
        string selectedItemsDataName;

        /// <summary>
        /// Hides the base DataName to attach its own designer attributes, which tie its visibility
        /// in the editor to StaticListItems; the value itself is stored in the base.
        /// </summary>
        [ClientOption()]
        [WritableValue]
        [PropertyClassification(6, "List Items Data Name", new string[] { "List Data" })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public new string DataName
        {
            get
            {
                return base.DataName;
            }
            set
            {
                base.DataName = value;
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Selected Items Data Name", new string[] { "List Data" })]
        public string SelectedItemsDataName
        {
            get
            {
                // Example: DataName "Colors" gives "selected Colors". Because the fallback always
                // adds text, the getter never returns null or empty, even when DataName is null.
                if (String.IsNullOrEmpty(this.selectedItemsDataName))
                {
                    return "selected " + this.DataName; //backwards compatible to keep this behavior as a default 
                }
                return this.selectedItemsDataName;
            }
            set
            {
                this.selectedItemsDataName = value;
                this.OnPropertyChanged("SelectedItemsDataName");
            }
        }


        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataNeeded = new List<DataDescription>();

                // Only array value types declare inputs; for any other DT the result is an empty
                // array. Both entries use the element type, e.g. string for string[].
                if (typeof(DT).IsArray)
                {
                    Type itemType = typeof(DT).GetElementType();
                    if ((!this.StaticListItems) & !String.IsNullOrEmpty(this.DataName))
                    {
                        dataNeeded.Add(new DataDescription(itemType, this.DataName, true, false, true));
                    }
                    if (!this.StaticDefaultItem && !OutputOnly && !String.IsNullOrEmpty(this.SelectedItemsDataName))
                    {
                        dataNeeded.Add(new DataDescription(itemType, this.SelectedItemsDataName, true, false, true));
                    }
                }
                return dataNeeded.ToArray();
            }
        }

        /// <summary>
        /// The keys of the values the control expects in its server data: the items and the
        /// selection.
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        public override string[] ServerDataKeys
        {
            get { return new[] { this.DataName, this.SelectedItemsDataName }; }
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // Items come from the data when their key is present and the list is not static;
            // otherwise DefaultValue is used, again only when not static, so static items are not
            // overwritten here.
            if (!String.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName) && !this.StaticListItems)
            {
                SetValue((DT)data[this.DataName]);
            }
            else if (DefaultValue != null && !this.StaticListItems)
            {
                SetValue(DefaultValue);
            }

            if (!String.IsNullOrEmpty(this.SelectedItemsDataName) && data.ContainsKey(this.SelectedItemsDataName))
            {
                object newDataObj = data[this.SelectedItemsDataName];
                // Stays default(DT) when the incoming value fits neither branch, e.g. an int
                // arriving for a string[] control, and that default is still passed on to
                // SetSelectedValues.
                DT newData = default(DT);

                if (newDataObj is DT)
                {
                    //an array of multi selected values is coming in during run time so we are good
                    newData = (DT)newDataObj;
                }
                else if (typeof(DT).IsArray && newDataObj != null)
                {
                    //an array of multi selected values is expected but a single value is coming in
                    //so we use a temporary array of just one object to cast the item into the DT type
                    Type singleItemType = typeof(DT).GetElementType();
                    if (singleItemType.IsAssignableFrom(newDataObj.GetType()))
                    {
                        // Example: DT is string[] and "Red" arrives; it becomes a one-element
                        // string[] holding "Red".
                        System.Array newSelectedArray = System.Array.CreateInstance(singleItemType, 1);
                        newSelectedArray.SetValue(newDataObj, 0);

                        //seems we have to recast this check to see that the temp array can be cast into the DT then it is assigned as the selected array
                        if (typeof(DT).IsAssignableFrom(newSelectedArray.GetType()))
                        {
                            newData = (DT)(object)newSelectedArray;
                        }
                    }
                }

                SetSelectedValues(newData);
            }
        }
        protected abstract void SetSelectedValues(DT value);


        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var selectedItemsDataName = this.SelectedItemsDataName;

                List<string> outcomes = new List<string>();

                if (RequiredOnOutputs != null && RequiredOnOutputs.Length > 0)
                    outcomes.AddRange(RequiredOnOutputs);

                if (OptionalOnOutputs != null && OptionalOnOutputs.Length > 0)
                    outcomes.AddRange(OptionalOnOutputs);

                var allOutcomes = outcomes.ToArray();

                // No scenarios without a selection name or any outcome. Otherwise each outcome
                // path, required or optional, gets one scenario describing the selection under its
                // data name, using the element type for an array DT.
                if (String.IsNullOrEmpty(selectedItemsDataName) || allOutcomes.Length == 0)
                    return new OutcomeScenarioData[0];

                Type returnType = typeof(DT);
                bool isList = false;

                if (typeof(DT).IsArray)
                {
                    returnType = typeof(DT).GetElementType();
                    isList = true;
                }

                return allOutcomes.Select(path => new OutcomeScenarioData(path, new[] { new DataDescription(returnType, selectedItemsDataName,
                                                                                           isList, false, false) }))
                                  .ToArray();
            }
        }

        public override System.Collections.Generic.Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> outputs = new Dictionary<string, object>();

            // The value goes out only for a path listed as required or optional, and only if it is
            // not null; any other path yields an empty dictionary.
            if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
            {
                if ((this.GetValue() != null) && !string.IsNullOrEmpty(this.SelectedItemsDataName))
                {
                    outputs.Add(this.SelectedItemsDataName, this.GetValue());
                }
            }
            return outputs;
        }

        public override Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths)
        {
            Dictionary<string, Dictionary<string, object>> outputs = new Dictionary<string, Dictionary<string, object>>();

            if (!string.IsNullOrWhiteSpace(this.SelectedItemsDataName))
            {
                var value = this.GetValue();

                // Unlike the single-path overload, each valid path gets an entry even when the
                // value is null; paths absent from both lists get no entry at all.
                var validPaths = (outcomePaths ?? new string[0])
                                    .Where(p => (RequiredOnOutputs ?? new string[0]).Contains(p) ||
                                                (OptionalOnOutputs ?? new string[0]).Contains(p))
                                    .ToArray();

                foreach (var path in outcomePaths)
                {
                    if (validPaths.Contains(path))
                    {
                        outputs[path] = new Dictionary<string, object>();

                        outputs[path][this.SelectedItemsDataName] = value;
                    }
                }
            }

            return outputs;
        }

        public override bool IsDataNameRequired
        {
            get { return !this.StaticListItems; }
        }

        public override string ToFormRuleDataName(string dataName)
        {
            // The selection name is checked first, so if both names are equal the result is
            // "Value". Example: with DataName "Colors", "selected Colors" maps to "Value" and
            // "Colors" to "Item Source"; other names pass through.
            if (dataName == this.SelectedItemsDataName)
            {
                return "Value";
            }

            if(dataName == this.DataName)
            {
                return "Item Source";
            }

            return dataName;
        }

        public override string FromFormRuleDataName(string dataName)
        {
            // Reverses ToFormRuleDataName; any other name comes back unchanged.
            if (dataName == "Value")
            {
                return this.SelectedItemsDataName;
            }

            if (dataName == "Item Source")
            {
                return this.DataName;
            }

            return dataName;
        }
    }

    /// <summary>
    /// Same inputs and outputs as the base, except that the selection is described and produced as
    /// a single item rather than the whole value.
    /// </summary>
    public abstract class ListSingleOutputDataContentBase<CT, DT> : ListDataContentBase<CT, DT>
    {
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataNeeded = new List<DataDescription>();

                // Unlike the base, a non-array DT also declares inputs, with DT itself as the item
                // type.
                Type itemType = typeof(DT);

                if (typeof(DT).IsArray)
                {
                    itemType = typeof(DT).GetElementType();
                }

                if ((!this.StaticListItems) & !String.IsNullOrEmpty(this.DataName))
                {
                    dataNeeded.Add(new DataDescription(itemType, this.DataName, true, false, true));
                }
                if (!this.StaticDefaultItem && !OutputOnly && !String.IsNullOrEmpty(this.SelectedItemsDataName))
                {
                    // The selection entry passes false as the third argument where the items entry
                    // passes true, in line with the single-item output.
                    dataNeeded.Add(new DataDescription(itemType, this.SelectedItemsDataName, false, false, true));
                }

                // Returns null rather than an empty array when nothing is needed.
                if (dataNeeded.Count > 0)
                    return dataNeeded.ToArray();

                return null;
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var selectedItemsDataName = this.SelectedItemsDataName;

                List<string> outcomes = new List<string>();

                if (RequiredOnOutputs != null && RequiredOnOutputs.Length > 0)
                    outcomes.AddRange(RequiredOnOutputs);

                if (OptionalOnOutputs != null && OptionalOnOutputs.Length > 0)
                    outcomes.AddRange(OptionalOnOutputs);

                var allOutcomes = outcomes.ToArray();

                if (String.IsNullOrEmpty(selectedItemsDataName) || allOutcomes.Length == 0)
                    return new OutcomeScenarioData[0];

                Type returnType = typeof(DT);

                if (typeof(DT).IsArray)
                {
                    returnType = typeof(DT).GetElementType();
                }

                // The fourth argument is true for paths found only in OptionalOnOutputs and false
                // for required ones.
                return allOutcomes.Select(path => new OutcomeScenarioData(path, new[] { new DataDescription(returnType, selectedItemsDataName,
                                                                                           false, !(RequiredOnOutputs ?? new string[0]).Contains(path), false) }))
                                  .ToArray();
            }
        }

        public override System.Collections.Generic.Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> outputs = new Dictionary<string, object>();

            if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
            {
                // Single-path output carries only the first element from GetSingleValue, and
                // nothing when that element is null.
                if ((this.GetSingleValue() != null) && !string.IsNullOrEmpty(this.SelectedItemsDataName))
                {
                    outputs.Add(this.SelectedItemsDataName, this.GetSingleValue());
                }
            }
            return outputs;
        }

        public override Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths)
        {
            Dictionary<string, Dictionary<string, object>> outputs = new Dictionary<string, Dictionary<string, object>>();

            if (!string.IsNullOrWhiteSpace(this.SelectedItemsDataName))
            {
                var value = this.GetSingleValue();

                var validPaths = (outcomePaths ?? new string[0])
                                    .Where(p => (RequiredOnOutputs ?? new string[0]).Contains(p) ||
                                                (OptionalOnOutputs ?? new string[0]).Contains(p))
                                    .ToArray();

                foreach (var path in outcomePaths)
                {
                    if (validPaths.Contains(path))
                    {
                        outputs[path] = new Dictionary<string, object>();

                        outputs[path][this.SelectedItemsDataName] = value;
                    }
                }
            }

            return outputs;
        }


        /// <summary>
        /// Returns the first element of an enumerable value, or null. Strings are excluded so that
        /// a text value is not split into characters. Example: {"a","b"} gives "a"; "abc", an empty
        /// array or a non-enumerable value give null.
        /// </summary>
        protected object GetSingleValue()
        {
            var array = this.GetValue() as IEnumerable;

            if(array is string == false && array != null)
            {
                return array.OfType<object>().FirstOrDefault();
            }

            return null;
        }
    }

}
