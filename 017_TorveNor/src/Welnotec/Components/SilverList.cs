using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;

namespace Welnotec.Components
{
    #region Public Implementation


    /// <summary>
    /// Silver List is a simple list component that can enable showing list items to users.
    /// <seealso cref="Welnotec.Components.ListBase{T}" />
    /// </summary>
	public class SilverList: ListBase<object>
    {
        #region Fields

        private OutputSelectionType outputType;
        private bool useFormFont;
        private LabelAttributes labelAttributes;

        #endregion
        #region Properties

        /// <summary>
        /// Kept only so configurations saved under the old property name still bind. Both accessors
        /// forward to SelectedItemDataName, so the two names always hold the same value.
        /// </summary>
        [Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
        [PropertyHidden]
        public string SelectedItemsDataName
        {
            get => base.SelectedItemDataName;
            set => base.SelectedItemDataName = value;
        }


        /// <summary>
        /// Sets Output Type 
        /// </summary>
        [ClientOption, WritableValue, PropertyClassification(0, "Output Type", new [] { "Output Data" })]
        public OutputSelectionType OutputType
        {
            get => outputType;
            set
            {
                this.outputType = value;
                OnPropertyChanged("OutputType");
            }
        }

        

        /// <summary>
		/// Gets the option to multi-select
		/// </summary>
		[PropertyHidden, ClientOption]
        public bool IsMultiSelect => OutputType == OutputSelectionType.MultipleSelect;


        
        /// <summary>
        /// Gets and Sets the LabelAttributes in which it contains look of the list
        /// </summary>
        [ClientOption, WritableValue, PropertyClassification(20, "Label Attributes", new string[] { "View" }),
         PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The getter goes through GetLabelAttributes with the field passed by ref, so the
                // returned value depends on useFormFont and the helper may replace the stored
                // field.
                return GetLabelAttributes(useFormFont, ref labelAttributes );
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        /// <summary>
        /// Set or Gets weather the label is using Form Font
        /// </summary>
        [WritableValue, PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get => this.useFormFont;
            set
            {
                // Raises change notices for both names because LabelAttributes is hidden by
                // UseFormFont and its getter reads useFormFont.
                this.ChangeProperty(ref this.useFormFont, value, new string[] { "UseFormFont", "LabelAttributes" });
            }
        }
        #endregion
        #region Overrides


        
        /// <summary>
        /// Gets the output type.
        /// </summary>
        /// <returns>OutputSelectionType.</returns>
        public override OutputSelectionType GetOutputType()
        {
            return OutputType;
        }

        /// <summary>
        /// Gets the outcome scenarios, adding the list items data to each output.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>(base.OutcomeScenarios);
                // Without a type or a data name there is nothing to describe, so only the base
                // scenarios are returned.
                if (Type == null || string.IsNullOrWhiteSpace(DataName))
                {
                    return scenarios.ToArray();
                }

                // The set drops a path that appears in both the required and the optional lists,
                // so each outcome gets the list items data once. Either list may be null and is
                // then treated as empty.
                HashSet<string> outputs = new HashSet<string>((RequiredOnOutputs ?? new string[0]).Concat(OptionalOnOutputs ?? new string[0]));
                scenarios.AddRange(outputs
                    .Select(path => new OutcomeScenarioData(path, new DataDescription[] { new DataDescription(Type, DataName, true, true, false) }))
                    .ToArray());
                return scenarios.ToArray();
            }
        }

        /// <summary>
        /// Produces the data for the given outcome path.
        /// </summary>
        /// <param name="outcomePath">The outcome path.</param>
        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            // Copied into a new dictionary so the base result is not changed. Add throws if the
            // base already produced a key equal to DataName.
            Dictionary<string, object> result = new Dictionary<string, object>(base.ProduceData(outcomePath));
            if (!string.IsNullOrEmpty(DataName))
            {
                result.Add(DataName, GetItemsSource());
            }
            return result;
        }

        /// <summary>
        /// Gets or sets the server data.
        /// </summary>
        [PropertyHidden]
        public override IDictionary<string, object> ServerData
        {
            get
            {
                // Unlike ProduceData, this adds straight into the dictionary the base returns. Add
                // throws if DataName is already a key in it.
                IDictionary<string, object> result = base.ServerData;
                if (!string.IsNullOrEmpty(DataName))
                {
                    result.Add(DataName, GetItemsSource());
                }
                return result;
            }
            set
            {
                base.ServerData = value;
            }
        }

        /// <summary>
        /// Gets the validation issues.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());
            // Both names are output keys, so using the same one would make one value overwrite the
            // other.
            if (SelectedItemDataName == InputDataName)
            {
                issues.Add(new ValidationIssue(this, "'List Items Data Name' and 'Selected Item(s) Data Name' cannot be same", "", BreakLevel.Fatal, "SelectedItemDataName"));
            }
            return issues.ToArray();
        }


        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverList"/> class.
        /// </summary>
        public SilverList()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Each new instance gets a fresh id, so two lists on one form never share one.
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Simple List";
            RequestedWidth = 120;
            RequestedHeight = 80;
            
            this.labelAttributes = new LabelAttributes();
           
        }
        /// <summary>
        /// Read the settings from the Stream into the properties in this class
        /// </summary>
        /// <param name="stream">The stream of data</param>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            //Data Source part
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                
                SelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName");
                
            }
           
        }

        /// <summary>
        /// Gets the list items as a typed array.
        /// </summary>
        private Array GetItemsSource()
        {
            object[] items = null;
            // With no items the result stays null, and null is returned instead of an empty array.
            if (data.ItemsSource != null && data.ItemsSource.Count() > 0)
            {
                // Items are tuples, and only the third element, the item value, is output. Null
                // tuples are dropped.
                items = (data.ItemsSource.ToArray() ?? new Tuple<string, string, object>[0])
                    .Where(s => s != null)
                    .Select(s => s.Item3)
                    .ToArray();
            }

            if (items != null && items.Length != 0)
            {
                // The element type is the type shared by all non-null items. If the items differ
                // in type, or nulls sit among value-type items, an object[] is built instead.
                System.Type[] types = items.Where(i => i != null).Select(i => i.GetType()).Distinct().ToArray();
                System.Type elementType = types.Length == 1 && (!types[0].IsValueType || items.All(i => i != null)) ? types[0] : typeof(object);
                Array typed = Array.CreateInstance(elementType, items.Length);
                Array.Copy(items, typed, items.Length);
                return typed;
            }

            return null;
        }

    }







    #endregion


}
