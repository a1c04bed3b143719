namespace TorveNor.Design.Text
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using TorveNor.Data.DataTypes;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;

    /// <summary>
    /// Abstract class represents a text merge engine.
    /// </summary>
    [Writable]
    public abstract class AbstractTextMerge : INotifyPropertyChanged
    {
        /// <summary>
        /// A unique ID for the text merge instance.
        /// </summary>
        [WritableValue] private string id = Guid.NewGuid().ToString();

        /// <summary>
        /// A friendly name to describe the merge. 
        /// </summary>
        [WritableValue] private string name;

        /// <summary>
        /// Input data descriptions of the text merge.
        /// </summary>
        [WritableValue] private DataDescription[] input = new DataDescription[0];

        /// <summary>
        /// The full name of the text merge behavior type.
        /// </summary>
        [WritableValue] private string textMergeBehaviorType;

        /// <summary>
        /// The behavior class instance.
        /// </summary>
        private ITextMergeBehavior behavior;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractTextMerge"/> class.
        /// </summary>
        protected AbstractTextMerge() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractTextMerge"/> class.
        /// </summary>
        /// <param name="behaviorType">
        /// The behavior type of the text merge.
        /// </param>
        protected AbstractTextMerge(Type behaviorType)
        {
            // A null type leaves the behavior unset, so GetTextMergeBehavior later falls back to
            // DefaultTextMergeBehavior.
            if (behaviorType != null)
            {
                this.SetBehaviorType(behaviorType);
            }
        }

        /// <summary>
        /// Gets the unique ID for the text merge instance.
        /// </summary>
        [PropertyHidden]
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                // Assigning the same id raises no PropertyChanged event.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the friendly name of the text merge.
        /// </summary>
        [PropertyHidden]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                if (this.name == value)
                {
                    return;
                }

                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets array of data inputs to use in the output string merge
        /// </summary>
        [PropertyClassification(new[] { "Input" }, "Input Data", 0)]
        [LinkArrayEditor(ArraySortOrder.None)]
        [PropertyHiddenByValue("CanEditInputData", true)]
        public FlowInputDataDescription[] Input
        {
            get
            {
                // Stored descriptions are wrapped into flow descriptions on each read, so every
                // get returns a new array; null entries are dropped and a null field reads as
                // empty.
                return
                    (from dd in (this.input ?? (new DataDescription[0]))
                     where dd != null
                     select FlowInputDataDescription.Create(dd))
                    .ToArray();
            }
            set
            {
                // A null array is treated as empty and null items are skipped before comparing
                // with the stored descriptions.
                DataDescription[] res =
                    (
                     from fidd in (value ?? new FlowInputDataDescription[0])
                     where fidd != null
                     select fidd.ToDataDescription())
                    .ToArray();

                // No event is raised when the converted array equals the stored one.
                if (ArrayUtilities.AreEqual(this.input, res))
                {
                    return;
                }

                this.input = res;
                this.OnPropertyChanged("Input");
            }
        }

        /// <summary>
        /// Gets the input data descriptions of the text merge.
        /// </summary>
        [PropertyHidden]
        public DataDescription[] InputData
        {
            get { return this.input; }
        }

        /// <summary>
        /// List of output scenarios
        /// </summary>
        [PropertyHidden]
        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // A single "Done" outcome carrying one string output named "Result".
                return new[] { new OutcomeScenarioData("Done", new[] { new DataDescription((QuameVex)typeof(string), "Result", false, false, false) }) };
            }
        }

        /// <summary>
        /// Is used in the text generation flow shapes to tell the shape to allow editing of the input values. <see cref="Input"/>
        /// </summary>
        [PropertyHidden]
        public bool CanEditInputData
        {
            get
            {
                // With no resolvable behavior, inputs stay editable.
                var behavior = this.GetTextMergeBehavior();
                if (behavior == null)
                {
                    return true;
                }

                return behavior.ShowInputs();
            }
        }

        [WritableValue]
        internal bool IsCells { get; set; }

        /// <summary>
        /// Sets <see cref="TextMergeBehavior"/>.
        /// </summary>
        /// <param name="behaviorType">
        /// Type of the behavior.
        /// It must implement <see cref="ITextMergeBehavior"/>.
        /// </param>
        public void SetBehaviorType(Type behaviorType)
        {
            if (behaviorType == null)
            {
                throw new ArgumentNullException("behaviorType");
            }

            // Only the full type name is stored; the instance is rebuilt from it on demand.
            this.textMergeBehaviorType = behaviorType.FullName;

            // A cached instance of a different type is dropped so the next lookup creates the new
            // type.
            if ((this.behavior != null) && (this.behavior.GetType().FullName != this.textMergeBehaviorType))
            {
                this.behavior = null;
            }
            
             // OnCreate runs on every call, including when the same type is set again on a cached
             // behavior.
             if (this.GetTextMergeBehavior() != null)
             {
                 this.GetTextMergeBehavior().OnCreate(this);
             }

            // CanEditInputData depends on the behavior, so bindings are told to re-read it.
            this.OnPropertyChanged("CanEditInputData");
        }

        /// <summary>
        /// Gets the behavior.
        /// </summary>
        /// <returns>The instance of <see cref="ITextMergeBehavior"/> </returns>
        public ITextMergeBehavior GetTextMergeBehavior()
        {
            if (this.behavior != null)
            {
                return this.behavior;
            }

            // An empty type name means the default behavior, which is then cached.
            if (string.IsNullOrEmpty(this.textMergeBehaviorType))
            {
                this.behavior = new DefaultTextMergeBehavior();
                return this.behavior;
            }

            // Throws rather than returning null when the stored name no longer resolves, for
            // example after a type was renamed.
            var type = TypeUtilities.FindTypeByFullName(this.textMergeBehaviorType, true);
            if (type == null)
            {
                throw new LoggedException(string.Format("Cannot find text merge behavior type '{0}'.", this.textMergeBehaviorType));
            }

            // The behavior type needs a public parameterless constructor; the instance is cached
            // until the type changes.
            this.behavior = (ITextMergeBehavior)Activator.CreateInstance(type);
            return this.behavior;
        }

        /// <summary>
        /// Produce HTML result
        /// </summary>
        /// <param name="data">
        /// An array of <see cref="DataPair"/> instances containing the values of the previously defined InputData Fields.
        /// </param>
        /// <returns>
        /// A HTML string.
        /// </returns>
        public abstract string DoHTMLMerge(DataPair[] data);
        
        /// <summary>
        /// PropertyChanged event. <see cref="INotifyPropertyChanged"/>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called the fire <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propName">
        /// string name of the property which got changed.
        /// </param>
        protected void OnPropertyChanged(string propName)
        {
            this.InvokePropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Fires the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="sender">
        /// The object that fires the event.
        /// </param>
        /// <param name="args">
        /// The event arguments, which contains the actual property name getting changed.
        /// </param>
        protected void InvokePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(sender, args);
                    }
        }
        
        /// <summary>
        /// Gets data description by data path.
        /// </summary>
        /// <param name="path">
        /// The data path.
        /// </param>
        /// <returns>
        /// Data description <see cref="DataDescription"/>
        /// </returns>
        internal DataDescription GetDataDescription(string path)
        {
            var dds = this.InputData;
            // An exact name match among the inputs wins; otherwise the path is resolved as a
            // nested read path.
            return dds.FirstOrDefault(dd => string.Equals(dd.Name, path)) ?? DataUtilities.GetDataDescription(dds, path, DataDescriptionType.Read, true);
        }

        internal bool TryToGetDataFieldValue(
            DataPair[] data,
            string dataPath,
            out object value,
            bool convertDates = true)
        {
            // Lookup order: a pair whose name equals the whole path, then a nested path into the
            // data, then the dynamic variable providers.
            bool isValueFound = false;

            // First try to find data by mapping path
            var outputValue = data.FirstOrDefault(o => string.Equals(o.Name, dataPath));
            if (outputValue != null)
            {
                value = outputValue.OutputValue;
                isValueFound = true;
            }
            else if (DataUtilities.TryGetValue(data, dataPath, out value))
            {
                isValueFound = true;
            }
            else if (DynamicVariableTreeFactory.TryGetValue(dataPath, data, out value))
            {
                isValueFound = true;
            }

            // Dates are shifted to the user's time zone even when no source reported a match; pass
            // false to keep the raw value.
            if (convertDates && (value is DateTime || (value is DateTime? && value != null)))
            {
                value = ((DateTime)value).ToUserTime();
            }

            return isValueFound;
        }
    }

}
