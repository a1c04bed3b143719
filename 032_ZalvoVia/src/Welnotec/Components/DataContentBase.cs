using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
#if FORMDESIGNER
using System.Windows;
#else
using NorbeTix.UI.Core.FormDesignerModel;
#endif
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer;

namespace Welnotec.Components
{
    /// <summary>
    /// Represents data container for forms
    /// </summary>
    /// <typeparam name="CT">Component class that inherits DataContentBase. Used for designer type association</typeparam>
    /// <typeparam name="DT">Target datatype for data container</typeparam>
    [Writable]
    public abstract class DataContentBase<CT, DT> : ContentBase<CT>, ISilverFormDataProducerEx, IRuntimeValidationProvider, ISilverFormEventsProvider, ISilverFormValidationSettingSource, INotifyControlValueChanged
    {
        private bool staticInput;
        private string dataName;
        private bool outputOnly;
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;
        private string valueRequiredMessage;
        private bool getRequiredFromInputData;
        private DT defaultValue;
        private string[] paths;
        private string[] outcomePaths;
        private string[] validationRules;
        private string[] actionType;

        private bool overrideRequiredMessage;
        private string requiredMessage;

        #region Abstract/Virtual methods
        /// <summary>
        /// Gets control value
        /// </summary>
        protected virtual DT GetValue()
        {
            return GetConvertedValue(this.ValueObject);
        }

        /// <summary>
        /// Sets control value
        /// </summary>
        /// <returns>true when the value changed</returns>
        protected virtual bool SetValue(DT value)
        {
            if (!TorveNor.Utilities.Data.DataUtilities.IsSame(this.ValueObject, value))
            {
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a flow, client or server value to DT. IConvertible values go through
        /// Convert.ChangeType (to the inner type for Nullable), others are cast as they are.
        /// </summary>
        protected internal virtual DT GetConvertedValue(object value)
        {
            object valueToSet = value;
            if (typeof(DT).IsNullable())
            {
                valueToSet = value as IConvertible != null ? Convert.ChangeType(value, typeof(DT).GetInnerType()) : value;
            }
            else if (value as IConvertible != null && typeof(IConvertible).IsAssignableFrom(typeof(DT)))
            {
                valueToSet = Convert.ChangeType(value, typeof(DT));
            }
            if (valueToSet != null)
                return (DT)valueToSet;
            return default(DT);
        }

        /// <summary>
        /// Reads component
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            requiredOnOutputs = stream.GetValue<string[]>(nameof(RequiredOnOutputs));
            optionalOnOutputs = stream.GetValue<string[]>(nameof(OptionalOnOutputs));
        }

        /// <summary>
        /// Saves component
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            stream.Add(nameof(RequiredOnOutputs), requiredOnOutputs);
            stream.Add(nameof(OptionalOnOutputs), optionalOnOutputs);
        }
        #endregion

        #region Designer Editor
        /// <summary>
        /// gets override value of control
        /// </summary>
        [PropertyClassification(100, "Static Input", new string[] { "Common Properties" })]
        [WritableValue]
        [ClientOption]
        public virtual bool StaticInput {
			get { return staticInput; }
			set { this.ChangeProperty(ref staticInput, value, nameof(StaticInput), "InputData"); }
        }

        /// <summary>
        /// get/set name of control
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Data Name", new string[] { "Common Properties" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get { return dataName; }
            set { if (this.ChangeProperty(ref dataName, value, nameof(DataName), "InputData", nameof(OutcomeScenarios))) { if (ComponentName == defaultComponentName || ComponentName.EndsWith($"[{defaultComponentName}]")) { ComponentName = $"{value} [{defaultComponentName}]"; } } }
        }

		/// <summary>
		/// Gets or sets the override required message.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(102, "Override Required Message", new string[] { "Common Properties" })]
		public override bool OverrideRequiredMessage
		{
			get { return overrideRequiredMessage; }
			set
			{
				overrideRequiredMessage = value;
				OnPropertyChanged("OverrideRequiredMessage");
			}
		}

		/// <summary>
		/// Gets or sets the required message.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(103, "Required Message", new string[] { "Common Properties" })]
		[PropertyHiddenByValue(nameof(OverrideRequiredMessage), true, false)]
		public override string RequiredMessage
		{
			get { return requiredMessage; }
			set
			{
				requiredMessage = value;
				OnPropertyChanged(nameof(RequiredMessage));
			}
		}

		/// <summary>
		/// Gets a value indicating whether [output only].
		/// </summary>
		/// <value><c>true</c> if [output only]; otherwise, <c>false</c>.</value>
		[WritableValue]
        [PropertyClassification(104, "Output only", new string[] { "Common Properties" })]
        public virtual bool OutputOnly
        {
            get { return outputOnly; }
            set { this.ChangeProperty(ref outputOnly, value, nameof(OutputOnly), "InputData"); }
        }

        /// <summary>
        /// Gets default value
        /// </summary>
        [WritableValue]
        [PropertyClassification(105, "Default Value", new string[] { "Common Properties" })]
        public virtual DT DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; OnPropertyChanged(nameof(DefaultValue)); }
        }

        /// <summary>
        /// Gets and sets required outcome scenarios
        /// </summary>
        [PropertyClassification(106, "Required Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] RequiredOnOutputs
        {
            get
            {
                return requiredOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
                    return;
                requiredOnOutputs = value;
                OnPropertyChanged(nameof(RequiredOnOutputs));
                var optOutputs = new List<string>(optionalOnOutputs ?? new string[] { });

                foreach (var item in requiredOnOutputs ?? new string[] { })
                {
                    if (optOutputs.Contains(item))
                        optOutputs.Remove(item);
                }
                if ((optionalOnOutputs ?? new string[] { }).Length != optOutputs.Count)
                    OptionalOnOutputs = optOutputs.ToArray();

                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        /// <summary>
        /// Gets and sets optional outcome scenarios
        /// </summary>
        [PropertyClassification(107, "Optional Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] OptionalOnOutputs
        {
            get
            {
                return optionalOnOutputs;
            }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
                    return;
                optionalOnOutputs = value;
                OnPropertyChanged(nameof(OptionalOnOutputs));
                OnPropertyChanged(nameof(UseAdditionalOutputProperties));
                var reqOutputs = new List<string>(requiredOnOutputs ?? new string[] { });

                foreach (var item in optionalOnOutputs ?? new string[] { })
                {
                    if (reqOutputs.Contains(item))
                        reqOutputs.Remove(item);
                }
                if ((requiredOnOutputs ?? new string[] { }).Length != reqOutputs.Count)
                    RequiredOnOutputs = reqOutputs.ToArray();

                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        /// <summary>
        /// Gets and sets not used outcome scenarios
        /// </summary>
        [PropertyClassification(108, "Not Used Outcome Scenarios", new string[] { "Common Properties" })]
        [StringList(nameof(OutcomePaths), "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                var usedPaths = (optionalOnOutputs ?? new string[] { }).Concat(requiredOnOutputs ?? new string[] { }).ToArray();
                return (OutcomePaths ?? new string[] { }).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                var reqOutputs = new List<string>(requiredOnOutputs ?? new string[] { });
                var optOutputs = new List<string>(optionalOnOutputs ?? new string[] { });

                foreach (var item in value ?? new string[] { })
                {
                    if (reqOutputs.Contains(item))
                        reqOutputs.Remove(item);
                    if (optOutputs.Contains(item))
                        optOutputs.Remove(item);
                }
                if ((requiredOnOutputs ?? new string[] { }).Length != reqOutputs.Count)
                    RequiredOnOutputs = reqOutputs.ToArray();
                if ((optionalOnOutputs ?? new string[] { }).Length != optOutputs.Count)
                    OptionalOnOutputs = optOutputs.ToArray();

                OnPropertyChanged(nameof(NotUsedOnOutputs));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }


        /// <summary>
        /// Gets value of UseAdditionalOutputProperties
        /// </summary>
        [PropertyHidden]
        public bool UseAdditionalOutputProperties
        {
            get
            {
                return optionalOnOutputs != null && optionalOnOutputs.Length > 0;
            }
        }

        /// <summary>
        /// Gets and sets value of GetRequiredFromInputData
        /// </summary>
        [PropertyHiddenByValue(nameof(UseAdditionalOutputProperties), false, true)]
        [WritableValue]
        [PropertyClassification(6, "Get required from input data", new string[] { "Data" })]
        public virtual bool GetRequiredFromInputData
        {
            get
            {
                return getRequiredFromInputData;
            }
            set
            {
                if (value != getRequiredFromInputData)
                {
                    this.getRequiredFromInputData = value;
                    this.OnPropertyChanged(nameof(GetRequiredFromInputData));
                }
            }
        }

        /// <summary>
        /// Gets and sets value of VariableName
        /// </summary>
        [PropertyEditor("Silverdark.Editors.DisplayStringEditor, Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
        [PropertyHiddenByValue(nameof(GetRequiredFromInputData),false, true)]
        [PropertyHiddenByValue(nameof(UseAdditionalOutputProperties), false, true)]
        [PropertyClassification(7, "Variable name", new string[] { "Data" })]
        public string VariableName
        {
            get
            {
                return $"{(DataName ?? "name")} required";
            }
            set
            {
                // do nothing
            }
        }

		/// <summary>
		/// Gets or sets the default value required message.
		/// </summary>
		/// <value>The default value required message.</value>
		[WritableValue]
		[PropertyHidden]
		public string ValueRequiredMessage
		{
			get
			{
				return valueRequiredMessage;
			}
			set
			{
				valueRequiredMessage = value;
				OnPropertyChanged("ValueRequiredMessage");
			}
		}

		/// <summary>
		/// Gets or sets the paths.
		/// </summary>
		/// <value>The paths.</value>
		[PropertyHidden]
		public string[] Paths
		{
			get { return paths ?? new string[0]; }
			set
			{
				paths = value;
				OnPropertyChanged("Paths");
			}
		}

		/// <summary>
		/// Gets available paths on main group which can end past this form.
		/// </summary>
		[PropertyHidden]
		public string[] OutcomePaths
		{
			get
			{
				FillOutcomePaths();
				return (outcomePaths ?? new string[] { }).OrderBy(k => k).ToArray();
			}
			set
			{

			}
		}

		/// <summary>
		/// Gets a value indicating whether [supports validation rules].
		/// </summary>
		/// <value>
		///   <c>true</c> if [supports validation rules]; otherwise, <c>false</c>.
		/// </value>
		[PropertyHidden]
		public virtual bool SupportsValidationRules => true;

		/// <summary>
		/// Gets or sets the run custom rules on value change.
		/// </summary>
		/// <value>The run custom rules on value change.</value>
		[WritableValue]
		[PropertyClassification(8, "Run Rules On Change", new string[] { "Data" })]
		[PropertyHiddenByValue("FormHasRules", false, true)]
		[StringList("AllRules")]
		public string[] RunCustomRulesOnValueChange
		{
			get { return SupportsValidationRules ? validationRules : new string[0]; }
			set
			{
				validationRules = value;
				OnPropertyChanged("RunCustomRulesOnValueChange");
			}
		}

		/// <summary>
		/// Gets and sets validation settings
		/// </summary>
		[WritableValue]
		[PropertyClassification(9, "Control Validation Settings", new[] { "View", "Validations" })]
		public virtual ControlValidationSetting FormValidationSetting { get; set; }

		/// <summary>
		/// Gets data names of defined outputs
		/// </summary>
		[PropertyHidden]
		[ClientOption]
		public string[] OutcomeDataNames
		{
			get
			{
				string[] result = OutcomeScenarios.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
				return result;
			}
		}

		/// <summary>
		/// Gets defined outcome scenarios
		/// </summary>
		[PropertyHidden]
		public virtual OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				string mainDataName = DataName;
				List<string> subPaths = new List<string>();
				if ((RequiredOnOutputs != null) && (requiredOnOutputs.Length > 0))
					subPaths.AddRange(RequiredOnOutputs);
				if ((OptionalOnOutputs != null) && (OptionalOnOutputs.Length > 0))
					subPaths.AddRange(OptionalOnOutputs);

				string[] paths = subPaths.ToArray();
				if (string.IsNullOrEmpty(mainDataName) || paths.Length == 0)
					return new OutcomeScenarioData[] { };

				bool isThreeState = false;
				Type type = typeof(DT);
				if ((type.IsGenericType) && (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
				{
					type = type.GetGenericArguments()[0];
					if (this is SilverCheckBox)
						isThreeState = ((SilverCheckBox)(object)this).IsThreeState;
					else
						isThreeState = true;
				}
				DataDescription data = new DataDescription((QuameVex)type, mainDataName, false, isThreeState, false);
				return paths.Select(path => new OutcomeScenarioData(path, new[] { data })).ToArray();
			}
		}

		[PropertyHidden]
		[ClientOption]
		public virtual string[] SyncableDataNames => new[] { DataName };

		public virtual FormTriggerType[] ProvidedEvents => new[] { FormTriggerType.ValueChanged, FormTriggerType.Exit };

		/// <summary>
		/// The keys of the values the control expects in its server data: its data name.
		/// </summary>
		[PropertyHidden]
		[ClientOption]
		public virtual string[] ServerDataKeys => new[] { DataName };

		public event ControlValueChangedEventHandler ValueChanged;

		/// <summary>
		/// Tells the listeners about the changes; nothing is raised when there are no events.
		/// </summary>
		protected void RaiseControlEvents(params IDecisionsControlServerEvent[] events)
		{
			if ((events ?? new IDecisionsControlServerEvent[0]).Any(ev => ev != null) && ValueChanged != null)
			{
				ValueChanged(this, new ControlValueChangedEventArgs(this, events));
			}
		}

		/// <summary>
		/// Gets and sets the outcome paths with the way this control outputs on each
		/// </summary>
		[PropertyHidden]
		public OutcomeScenario[] OutcomePathsWithOutcomeType
		{
			get
			{
				return OutcomeScenario.GetOutcomeScenarios(this.OutcomePaths, this.RequiredOnOutputs, this.OptionalOnOutputs);
			}
			set
			{
				this.RequiredOnOutputs = (value ?? new OutcomeScenario[0]).Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
				this.OptionalOnOutputs = (value ?? new OutcomeScenario[0]).Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
				OnPropertyChanged(nameof(OutcomePathsWithOutcomeType));
			}
		}

		/// <summary>
		/// Gets whether DefaultValue is set on the control when the flow gives no value
		/// </summary>
		[PropertyHidden]
		public virtual bool ReadFromDefaultValue
		{
			get { return this.DefaultValue != null; }
		}

		/// <summary>
		/// Gets the data the control takes from the flow
		/// </summary>
		[PropertyHidden]
		public virtual DataDescription[] InputData
		{
			get
			{
				List<DataDescription> inputData = new List<DataDescription>();
				if (!this.OutputOnly && !this.StaticInput && !string.IsNullOrEmpty(this.DataName))
				{
					bool isNullable = false;
					Type type = typeof(DT);
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
					{
						type = type.GetGenericArguments()[0];
						isNullable = true;
					}
					inputData.Add(new DataDescription(type, this.DataName, false, isNullable, true));
				}
				if (this.UseAdditionalOutputProperties && this.GetRequiredFromInputData)
				{
					inputData.Add(new DataDescription(typeof(bool), this.VariableName));
				}
				return inputData.ToArray();
			}
		}

		/// <summary>
		/// Sets the control value from the flow data, or from DefaultValue when the flow gives none
		/// </summary>
		public virtual void ConsumeData(IDictionary<string, object> data)
		{
			if (this.UseAdditionalOutputProperties && this.GetRequiredFromInputData &&
				data.TryGetValue(this.VariableName, out var req) && req is bool && (bool)req)
			{
				this.RequiredOnOutputs = (this.RequiredOnOutputs ?? new string[] { }).Concat(this.OptionalOnOutputs ?? new string[] { }).ToArray();
			}

			if (!this.StaticInput && !string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
			{
				lastSetValue = GetConvertedValue(data[this.DataName]);
				SetValue(lastSetValue);
			}
			else if (this.ReadFromDefaultValue)
			{
				lastSetValue = this.DefaultValue;
				SetValue(lastSetValue);
			}
		}

		/// <summary>
		/// Takes the text typed in the designer's quick edit as the data name, and names the
		/// component after it.
		/// </summary>
		public virtual void SetQuickEditValue(string value)
		{
			this.DataName = value;
			this.ComponentName = value + " [" + this.QuickComponentName + "]";
		}

		/// <summary>
		/// The quick edit value is a data name, so a label can be made from it.
		/// </summary>
		public virtual bool CanGenerateLabel => true;

		public virtual string EditorWatermark => "Set Data Name";

		/// <summary>
		/// Gets the control value under its data name
		/// </summary>
		[PropertyHidden]
		public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
		{
			get { return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.DataName, this.GetValue()) }; }
		}

		/// <summary>
		/// Takes the control value from the form data held under its data name
		/// </summary>
		public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
		{
			if (dataDictionary != null && !string.IsNullOrEmpty(this.DataName) && dataDictionary.ContainsKey(this.DataName))
				SetValue(GetConvertedValue(dataDictionary[this.DataName]));
		}

		/// <summary>
		/// Takes the value from the client's form data and gives back the value the control now holds
		/// </summary>
		public virtual TorveNor.Design.Form.NewFormDataEvent Sync(TorveNor.Utilities.Data.FormDataDictionary data)
		{
			this.SetControlValue(data);
			return new TorveNor.Design.Form.NewFormDataEvent()
			{
				Data = this.ControlValues
			};
		}

		/// <summary>
		/// Gets the control data for an outcome path it is required or optional on
		/// </summary>
		public virtual Dictionary<string, object> ProduceData(string outcomePath)
		{
			Dictionary<string, object> outputs = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(this.DataName) &&
				((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
				(OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)))
			{
				outputs.Add(this.DataName, this.GetValue());
			}
			return outputs;
		}

		/// <summary>
		/// Gets the control data for each of the outcome paths it is required or optional on
		/// </summary>
		public virtual Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths)
		{
			Dictionary<string, Dictionary<string, object>> outputs = new Dictionary<string, Dictionary<string, object>>();
			foreach (string path in outcomePaths ?? new string[0])
			{
				Dictionary<string, object> data = ProduceData(path);
				if (data.Count > 0)
					outputs[path] = data;
			}
			return outputs;
		}

		/// <summary>
		/// Fills the outcome paths.
		/// </summary>
		public void FillOutcomePaths()
		{
        }


		#endregion

		/// <summary>
		/// Gets or sets the consume data return value.
		/// </summary>
		/// <value>The consume data return value.</value>
		public object ConsumeDataReturnValue { get; set; }

		/// <summary>
		/// Gets the last set value.
		/// </summary>
		/// <value>The last set value.</value>
		public DT LastSetValue => lastSetValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataContentBase{CT, DT}"/> class.
		/// </summary>
		protected DataContentBase()
		{
			InstanceId = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
		}

		private DT lastSetValue = default(DT);
		private bool isFirstConsume = true;

		/// <summary>
		/// The log
		/// </summary>
		private static Log log = new Log("Mvc Components");

		/// <summary>
		/// Gets the runtime validation issues.
		/// </summary>
		/// <returns>ValidationIssue[].</returns>
		public virtual ValidationIssue[] GetRuntimeValidationIssues()
		{
			return new ValidationIssue[0];
		}

		/// <summary>
		/// Gets the message of the runtime "value required" issue.
		/// </summary>
		/// <param name="reasonParams">The values for the message's format placeholders.</param>
		/// <returns>The overriding required message, translated, when one is set; otherwise the
		/// built-in message, whose {0} is the data name given in reasonParams.</returns>
		protected string GetRuntimeErrorMessage(out string[] reasonParams)
		{
			reasonParams = new string[0];
			string message;
			if (OverrideRequiredMessage && !string.IsNullOrEmpty(RequiredMessage))
			{
				message = TranslationServiceHelper.GetMyTranslatedText(RequiredMessage);
			}
			else
			{
				reasonParams = new string[] { DataName };
				message = "'{0}' must be specified";
			}

			return message;
		}
	}
}
