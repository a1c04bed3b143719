/*
 * Wraps an arbitrary step object for a flow designer, giving it a persistent id, a name, a
 * description, a colour and a list of input mappings, and passing data, completion and change
 * notifications between the wrapper and the wrapped object. The InputMapping getter reconciles the
 * stored mappings against the wrapped step's current InputData. Mappings it drops are parked in
 * oldMappings, so a later getter call can recover them by input name. The setter and
 * AddInputMapping report added and removed mappings to a wrapped IFlowAwareInputMappingChanged.
 * Read restores the mappings and the wrapped step and records failures instead of throwing; Save
 * then refuses to write, GetValidationIssues reports the failure, and ReadComplete must follow
 * Read so that the wrapped step's PropertyChanged is subscribed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data.ObjectComparison;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Base for flow steps: the attributed fields are persisted by the storage framework, while
    /// overrideColor, the input mappings and the wrapped step are written by hand in Save and read
    /// back in Read.
    /// </summary>
    [Writable]
	[ValidationRules]
	public abstract class AbstractFlowStep : IWritable, IReadComplete, IValidationSource, INotifyPropertyChanged, IDataConsumerMetadataProvider, IObjectComparisonDescriptor, IValidationSourceInfoProvider
	{
        [WritableValue]
	    private string id = Guid.NewGuid().ToString();

        [WritableValue]
        private string name;

        [WritableValue]
        private string description;

	    /// <summary>
	    /// Not attribute-persisted; Save and Read write and restore it under the "OverrideColor"
	    /// key.
	    /// </summary>
	    private DesignerColor overrideColor = null;

		/// <summary>
		/// Live mapping list, persisted by hand as "inputs_count" and "inputs_{n}"; the
		/// InputMapping getter may rebuild it on any read.
		/// </summary>
		private IInputMapping[] inputMappings;		
		private object wrappedStep;

        [WritableValue]
        private IInputMapping[] oldMappings;

		/// <summary>
		/// Set only when Read fails; while it is non-empty, Save throws and GetValidationIssues
		/// reports this message together with readErrorStack.
		/// </summary>
		private string readErrorMessage = null;
		private string readErrorStack = null;

        /// <summary>
        /// Supplied by derived classes; the InputMapping setter replaces it when ExposeInputMapping
        /// entries add new named inputs.
        /// </summary>
        protected abstract DataDescription[] FlowInputData { get; set; }

		protected AbstractFlowStep()
		{			
		}

        /// <summary>
        /// Goes through the WrappedStep setter rather than the field, so the PropertyChanged
        /// subscription and the name reset happen at construction.
        /// </summary>
        protected AbstractFlowStep(object wrappedStep) : this()
		{
			if(wrappedStep == null) throw new ArgumentNullException("wrappedStep");

			this.WrappedStep = wrappedStep;
		}

        /// <summary>
        /// Hash comes from the id string when there is one, so two wrappers with the same id hash
        /// alike; it falls back to the object hash only when id has been set to null.
        /// </summary>
        public override int GetHashCode()
        {
            if (id != null)
                return id.GetHashCode();

            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        [PropertyHidden]
		public virtual DataDescription[] InputData
		{
			// Never returns null: an empty array is used when the wrapped step is not an
			// IDataConsumer or when its InputData is null.
			get
			{
				if(wrappedStep is IDataConsumer)
					return ((IDataConsumer) wrappedStep).InputData ?? new DataDescription[0];
				
				return new DataDescription[0];
			}
		}

        protected abstract string GetParentFlowId();

        public virtual void OnComplete(RunningStepData data, params ResultData[] resultData)
        {
            // Completion is forwarded only to wrapped steps that implement IAsyncStepComplete; for
            // any other step the call does nothing.
            if (wrappedStep != null
                && wrappedStep is IAsyncStepComplete)
                ((IAsyncStepComplete)wrappedStep).OnComplete(data, resultData);
        }

        /// <summary>
        /// Converts a mapped value to the type the step expects; fieldName is used only in the
        /// error message.
        /// </summary>
        protected object DoConversion(Type targetType, object mappedValue, string fieldName)
        {
            // Null, an exact type match and any value already assignable to targetType are
            // returned as they are, with no conversion attempted.
            if (mappedValue == null ||
                mappedValue.GetType() == targetType ||
                targetType.IsInstanceOfType(mappedValue)) return mappedValue;

            try
            {
                // Arrays whose inner types differ are rebuilt element by element, recursing into
                // DoConversion. For example, a two-element source array and a target of string[]
                // give a new string[2] filled from the two converted elements.
                if (targetType.IsArray && mappedValue.GetType().IsArray
                    && targetType.GetInnerType() != mappedValue.GetType().GetInnerType())
                {
                    var type = targetType.GetElementType();
                    var arr = (Array)mappedValue;
                    var array = Array.CreateInstance(type, arr.Length);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        var newVal = DoConversion(type, arr.GetValue(i), fieldName);

                        array.SetValue(newVal, i);
                    }

                    mappedValue = array;
                }
                else if (mappedValue is DynamicObject)
                {
                    // Dynamic values are converted by SelveNo.ChangeType with targetType wrapped
                    // in a QuameVex.
                    mappedValue = SelveNo.ChangeType(mappedValue, new QuameVex(targetType), true, true, null);
                }
                else if (mappedValue is AbstractDataReference)
                {
                    // Data references pass through without conversion.
                    mappedValue = mappedValue;
                }
                else
                {
                    if (mappedValue.GetType() != targetType)
                        mappedValue = TypeUtilities.ChangeType(mappedValue, targetType);
                }
            }
            catch (Exception ex)
            {
                // Any conversion failure is rethrown with the field name, the original value and
                // the target type name, keeping the cause as the inner exception.
                throw new Exception("Could not convert " + fieldName + "  value: '" + mappedValue + "' to " + targetType.Name, ex);
            }

            return mappedValue;
        }

        #region Step properties
        /// <summary>
        /// An IAsyncStepEx decides for itself through IsAsync. Otherwise the step counts as sync
        /// only if it implements one of the four listed interfaces, so a null or unrecognised
        /// wrapped step is not sync.
        /// </summary>
        public bool IsSync()
        {
            if(wrappedStep is IAsyncStepEx)
                return !((IAsyncStepEx) wrappedStep).IsAsync();

            return wrappedStep is ISyncStep || wrappedStep is IExceptionEvaluatedStep || wrappedStep is ICatchOutcomeStep || wrappedStep is IAnnotationStep;
        }

        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

		[Design.Properties.PropertyClassification(0, "Name", "Common Properties")]
        [IgnoreInMultiEdit]
		public virtual string Name
		{
			get { return this.name; }

			set
			{
                // Assigning the same name does nothing: no hook call and no notification.
                if (this.name == value) return;

                // Derived classes see the old and new names before the field changes, so they can
                // react while the old name is still current.
                NameChanging(this.name, value);

			    this.name = value;

                this.OnPropertyChanged("Name"); 
			}
		}

        protected virtual void NameChanging(string oldName, string newName)
        {
            
        }

        [PropertyClassification(1, "Description", "Step Information")]
		public virtual string Description
		{
			get { return this.description; }
			set
			{
                if (this.description == value) return;

			    this.description = value;

                this.OnPropertyChanged("Description"); 
			}
		}

        [PropertyClassification(2, "Override Color", "Common Properties")]
        [PropertyEditor("Silverdark.Editors.ColorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public virtual DesignerColor OverrideColor
        {
            get { return overrideColor; }
            // Unlike Name and Description, this raises "OverrideColor" on every assignment, even
            // when the value is unchanged.
            set { overrideColor = value; OnPropertyChanged("OverrideColor"); }
        }

		/// <summary>
		/// Returns the raw field without the reconciliation done by the InputMapping getter; the
		/// result may be null.
		/// </summary>
		internal IInputMapping[] GetInputMappingsWithoutProcessing()
		{
			return this.inputMappings;
		}

        internal static string NAME_VALIDATION_REASON = "Step name cannot be empty";
        internal static string NO_INPUT_VALIDATION_REASON = "Step has no input connections";

		[PropertyHidden]
        public IInputMapping[] InputMapping
		{
			get
			{
                // With an engine running, an existing list is returned as stored, so
                // reconciliation runs only in design time or on the first read.
                if (this.inputMappings != null
                    && FlowEngine.GetCurrentEngine(false) != null)
                    return this.inputMappings;

                var mappings = new List<IInputMapping>();

                //Check for left over mappings, acts like name based input matching as set to default.
                foreach (var m in inputMappings ?? new IInputMapping[0])
                {
                    if(m == null)
                    {
                        continue;
                    }

                    // Mappings for the rule's "evaluates true" input are kept unconditionally,
                    // whether or not a matching description exists.
                    if (m.InputDataName == RuleStep.EVALUATES_TRUE)
                    {
                        mappings.Add(m);
                        continue;
                    }

                    // Mappings saved without type information get the type name and list flag of
                    // their matching input, so the type test below can pass.
                    if(String.IsNullOrWhiteSpace(m.InputDataTypeName))
                    {
                        var dd = FlowUtilities.GetDataDescriptionForInput(this.InputData, m);

                        if(dd != null)
                        {
                            m.InputDataTypeName = dd.Type != null ? dd.Type.Name : string.Empty;
                            m.InputDataIsList = dd.IsList;
                        }
                    }

                    var data = FlowUtilities.GetDataDescriptionForInput(this.InputData, m);
                    // Select-value mappings are kept whenever their input still exists, and their
                    // list flag and type name are refreshed from it.
                    if (data != null && m is TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping)
                    {
                        m.InputDataIsList = data.IsList;
                        if (data.Type != null)
                            m.InputDataTypeName = data.Type.Name;

                        mappings.Add(m);
                    }
                    else if(data != null && data.IsList == m.InputDataIsList)
                    {
                        if (data.Type != null)
                        {
                            if (data.Type.Name == m.InputDataTypeName || data.Type.GetTypeName() == m.InputDataTypeName)
                            {
                                mappings.Add(m);
                            }
                        }
                    }
                }

                var removeList = (inputMappings ?? new IInputMapping[0]).ToList();

                removeList.RemoveAll(m => mappings.Contains(m));

                // Missing inputs are filled in only when the input count differs from the number
                // of kept mappings. For example, with two inputs and one kept mapping, the
                // unmapped input is looked up in oldMappings first.
                if ((InputData ?? new DataDescription[0]).Count() != mappings.Count)
                {
                    var newDataDescriptions = (InputData ?? new DataDescription[0]).Where(d => mappings.FirstOrDefault(m => d.Name == m.InputDataName) == null);
                    foreach (var newInput in newDataDescriptions)
                    {
                        var oldMapping = FlowUtilities.GetMappingForInput(this.oldMappings, newInput);

                        if(oldMapping != null)
                        {
                            mappings.Add(oldMapping);
                            new Log("Flow Engine").Info("** Mapping Recovered ** " + this.Name + " -- " + oldMapping.InputDataName);
                        }
                    }

                    // A wrapped IDefaultInputMappingStep supplies defaults for names still
                    // unmapped, and those defaults take the place of the Ignore mappings added in
                    // the other branch.
                    if (wrappedStep is IDefaultInputMappingStep)
                    {
                        var defaultInputs = ((IDefaultInputMappingStep)wrappedStep).DefaultInputs ?? new IInputMapping[0];
                        mappings.AddRange(defaultInputs.Where(m => m != null && mappings.FirstOrDefault(im => im.InputDataName == m.InputDataName) == null));
                    }
                    else
                    {
                        foreach(var income in (InputData ?? new DataDescription[0]).Where(d => d != null).Select(d => d.Name))
                        {
                            var existing = mappings.FirstOrDefault(m => m.InputDataName == income);
                            var inputData = InputData.FirstOrDefault(d => d.Name == income);

                            // Only inputs that are still unmapped and allowed to be null (or that
                            // have no description) get a placeholder.
                            if (existing == null && (inputData == null || inputData.CanBeNull))
                            {
                                if (this is RuleStep && (this as RuleStep).Rule.IsTruthTable && income == RuleStep.EVALUATES_TRUE)
                                {
                                    mappings.Add(new ConstantInputMapping { InputDataName = income, Value = true });
                                }

                                RuleStep rStep = this as RuleStep;
                                if (rStep != null && rStep.Rule.IsTruthTable && income == "Specified Outcome Data")
                                {
                                    mappings.Add(new ConstantInputMapping("Specified Outcome Data", rStep.Rule.OverrideOutputType.GetTypeName(),
                                        rStep.Rule.IsList, null, true, false));
                                }
                                else
                                {
                                    mappings.Add(new IgnoreInputMapping { InputDataName = income });
                                }
                            }
                        }
                    }
                }

                // Rule steps end with a constant mapping for every input still unmapped, including
                // inputs that do not allow null.
                foreach (var income in (InputData ?? new DataDescription[0]).Where(d => d != null))
                {
                    var existing = mappings.FirstOrDefault(m => m.InputDataName == income.Name);

                    if (existing == null)
                    {
                        if (this is RuleStep)
                        {
                            ConstantInputMapping newMapping = new ConstantInputMapping(income.Name, income.Type.GetTypeName(), income.IsList, null, true, false);
                            mappings.Add(newMapping);
                        }
                    }
                }

				// The getter writes back its result, so reading InputMapping can change the stored
				// mappings and oldMappings.
				this.inputMappings = mappings.ToArray();

                if(removeList.Count > 0)
                {
                    var tmp = new List<IInputMapping>();
                    tmp.AddRange(removeList);
                    // Newly removed mappings come first, and older parked mappings are kept only
                    // for names not already in the list, so the most recent mapping per input name
                    // wins.
                    tmp.AddRange((this.oldMappings ?? new IInputMapping[0]).Where(om => tmp.FirstOrDefault(nom => nom.InputDataName == om.InputDataName) == null));
                    this.oldMappings = tmp.ToArray();
                }

                return this.inputMappings;
			}

			set
			{
                // A null assignment is treated as an empty list.
                value = value ?? new IInputMapping[0];

                var mappings = new List<IInputMapping>(value.Where(x => !(x is ExposeInputMapping)));
                var tmpInputs = new List<DataDescription>((FlowInputData ?? new DataDescription[0]));

                foreach (var m in value.OfType<ExposeInputMapping>())
                {
                    // Dots are replaced by underscores in the exposed name, so "Order.Total"
                    // becomes the data path and input name "Order_Total".
                    var dataName = (m.ExposeAsName ?? string.Empty).Replace('.', '_');

                    var newMapping = new SelectValueInputMapping
                    {
                        DataPath = dataName,
                        InputDataName = m.InputDataName
                    };

                    mappings.Add(newMapping);

                    // An empty exposed name or an input with no description ends the loop, so
                    // later ExposeInputMapping entries are converted but get no new input
                    // description.
                    if (string.IsNullOrWhiteSpace(dataName))
                        break;

                    var inputData = FlowUtilities.GetDataDescriptionForInput(this.InputData ?? new DataDescription[0], m);
                    if (inputData == null) break;

                    var alreadyExists = tmpInputs.FirstOrDefault(d => d != null && d.Name == dataName);
                    // A cloned description under the exposed name is added only once per name.
                    if (alreadyExists == null)
                    {
                        var newInput = inputData.CloneData();
                        newInput.Name = dataName;
                        tmpInputs.Add(newInput);
                    }
                }

                // FlowInputData is replaced only when there is at least one description; an empty
                // result leaves the old value in place.
                if (tmpInputs != null && tmpInputs.Count > 0)
                    FlowInputData = tmpInputs.ToArray();


                if (this.wrappedStep is IFlowAwareInputMappingChanged)
                {
                    // Added and removed are computed between the incoming and the stored lists; a
                    // mapping counts as unchanged only when a same-named mapping of the same type
                    // is on the other side.
                    var stored = this.inputMappings ?? new IInputMapping[0];
                    // The comparison uses the incoming value, which still contains the
                    // ExposeInputMapping entries, while the stored list receives their
                    // SelectValueInputMapping replacements.
                    var added = value.Where(m => !stored.Any(om => om.InputDataName == m.InputDataName && om.GetType() == m.GetType()));
                    var removed = stored.Where(m => !value.Any(om => om.InputDataName == m.InputDataName && om.GetType() == m.GetType()));

                    foreach (var m in added)
                    {
                        (this.wrappedStep as IFlowAwareInputMappingChanged).MappingAdded(m);
                    }

                    foreach (var m in removed)
                    {
                        (this.wrappedStep as IFlowAwareInputMappingChanged).MappingRemoved(m);
                    }
                }

				this.inputMappings = mappings.ToArray();
                OnPropertyChanged("InputMapping");
			}
		}

        /// <summary>
        /// Adds or replaces a mapping and raises the "InputMapping" change.
        /// </summary>
        public void AddInputMapping(IInputMapping mapping)
        {
            this.AddInputMapping(mapping, true);
        }

        /// <summary>
        /// As AddInputMapping(mapping); with raisePropertyChanged false the step raises no
        /// "InputMapping" change, as when many mappings are set outside the designer.
        /// </summary>
        public void AddInputMapping(IInputMapping mapping, bool raisePropertyChanged)
        {
            // Every existing mapping with the same input name is replaced, and the new mapping
            // goes at the end of the list.
            var m = new List<IInputMapping>();

            var remove = new List<IInputMapping>();

            if (this.inputMappings != null)
            {
                foreach (var oldM in this.inputMappings)
                {
                    if (oldM.InputDataName != mapping.InputDataName)
                        m.Add(oldM);
                    else
                        remove.Add(oldM);
                }               
            }

            m.Add(mapping);

            this.inputMappings = m.ToArray();

            if(this.wrappedStep is IFlowAwareInputMappingChanged)
            {
                var wrapped = (IFlowAwareInputMappingChanged)this.wrappedStep;
                // Removals are reported before the addition, so a wrapped step sees the old
                // mapping leave before the new one arrives.
                foreach(var r in remove)
                    wrapped.MappingRemoved(r);

                wrapped.MappingAdded(mapping);                

            }

            if (raisePropertyChanged)
                OnPropertyChanged("InputMapping");
        }        

		[PropertyHidden]
		public object WrappedStep
		{
            get
            {
                return this.wrappedStep;
            }
			set
			{
                // Assigning the same instance does nothing, so the event handler is never attached
                // twice.
                if (this.wrappedStep == value) return;

                object oldStep = this.wrappedStep;
                // Detaching from the old step stops its changes from reaching this wrapper after
                // it has been replaced.
                if (this.wrappedStep != null && this.wrappedStep is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)this.wrappedStep).PropertyChanged -= OnStepPropertyChanged;

                // The name is cleared directly, so no NameChanging call and no "Name" notification
                // happen for this reset.
                this.name = String.Empty;

				this.wrappedStep = value;

                if (this.wrappedStep != null && this.wrappedStep is INotifyPropertyChanged)
                    ((INotifyPropertyChanged) this.wrappedStep).PropertyChanged += OnStepPropertyChanged;

                // The hook runs after subscription and before the "InputData" and "WrappedStep"
                // notifications, so derived classes can update state that listeners will read.
                WrappedStepChanged(oldStep, wrappedStep);

                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("WrappedStep");               
			}
		}

        protected virtual void WrappedStepChanged(object oldStep, object newStep)
        {
            
        }

        /// <summary>
        /// Every change in the wrapped step raises "Step"; only "InputData" and "OutcomeScenarios"
        /// are passed on under their own names.
        /// </summary>
        protected virtual void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Step");

            if (e.PropertyName == "InputData")
            {
                OnPropertyChanged("InputData");
            }

            if (e.PropertyName == "OutcomeScenarios")
            {
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        #endregion

        public T GetStep<T>() where T:IStep
        {
            // Plain cast of the wrapped object; an object of a different type throws
            // InvalidCastException.
            return (T)this.wrappedStep;
        }

        #region Standard .NET overrides
        public override string ToString()
        {
            // Gives "Name[wrapped]", with empty brackets when there is no wrapped step.
            return Name + "[" + (this.wrappedStep ==  null ? String.Empty : this.wrappedStep.ToString()) + "]";            
        }

        public string StepTypeDescription
        {
            get
            {
                return ToString();
            }
        }

        #endregion


        #region IWriteable Members
        /// <summary>
        /// Restores state written by Save. Failures while reading the wrapped step are caught and
        /// stored, not thrown, so a flow can still load with a broken step.
        /// </summary>
        public virtual void Read(ReadStream stream)
        {
	        if (stream.ContainsValue("OverrideColor"))
	            this.overrideColor = stream.GetValue<DesignerColor>("OverrideColor");

	        // A missing count reads as 0, which leaves an empty (not null) mapping array.
	        int inputCount = stream.GetValue<int>("inputs_count", 0);
            if(inputCount == 0)
            {
                this.inputMappings = new IInputMapping[0];
            }
            else
            {                
                this.inputMappings = new IInputMapping[inputCount];
                for (int x = 0; x < inputCount; x++)
                {
                    this.inputMappings[x] = stream.GetValue<IInputMapping>(String.Format("inputs_{0}", x));
                }            
            }

            try
            {
                // Streams without "wrappedStep_Type" are read from the "step" key as an IStep, or
                // give no wrapped step at all.
                if (!stream.ContainsValue("wrappedStep_Type"))
                {
                    if (stream.ContainsValue("step"))
                    {
                        this.wrappedStep = stream.GetValue<IStep>("step", null);
                    }
                    else
                    {
                        this.wrappedStep = null;
                    }
                }
	            else
	            {
	                string stepType = stream.GetValue<string>("wrappedStep_Type", String.Empty);
	                // A present but blank type name goes to the catch below and is recorded as a
	                // read error.
	                if (String.IsNullOrWhiteSpace(stepType)) throw new Exception("No type specified");

	                // An unresolved type leaves the wrapped step null and records an error
	                // message; the stack stays null because nothing was thrown.
	                Type type = TypeUtilities.FindTypeByFullName(stepType, true);

                    object wrappedStep = null;
	                if (type != null)
	                {
	                    wrappedStep = stream.GetValue("wrappedStep", type, null);
	                }
	                else
	                {
	                    readErrorMessage = "Type not found on step " + this.Name;
	                    LogConstants.FLOW_ENGINE.LogErrorFilteredForDuplicates(this, readErrorMessage);
	                }

	                // The field is set directly, so no PropertyChanged subscription happens here;
	                // ReadComplete attaches it afterwards.
	                this.wrappedStep = wrappedStep;
	            }
            }
            catch(Exception ex)
            {
                LogConstants.FLOW_ENGINE.Error(ex, "Could not read step " + ex.Message);
                this.readErrorMessage = ex.Message;
                this.readErrorStack = ex.StackTrace;
            }
        }

        public virtual void Save(WriteStream stream)
        {
            // The colour is written before the read-error check, so the stream may already hold it
            // when the exception is thrown.
            stream.Add("OverrideColor", overrideColor);

            // Saving a step that failed to read would lose its configuration, so the save is
            // refused until such steps are deleted.
            if (!String.IsNullOrEmpty(this.readErrorMessage))
            {
                throw new BusinessRuleException("Saving a flow with an element that could not be read will cause step data to be lost [" + this.Name + "].  If you wish to save this flow, delete the steps with missing configuration data.");
            }

            // Goes through the InputMapping getter, so reconciliation can change the mappings
            // while saving.
            IInputMapping[] mappings = this.InputMapping;
            if(mappings == null || mappings.Length == 0)
                stream.Add("inputs_count", 0);
            else 
            {
                stream.Add("inputs_count", mappings.Length);
                for (int x = 0; x < mappings.Length; x++)
                {
                    IInputMapping m = mappings[x];
                    stream.Add(String.Format("inputs_{0}", x), m);
                }
            }            
            
            if(this.wrappedStep != null)
            {
                Type wrappedStepType = this.wrappedStep.GetType();
                // The full type name is stored next to the step so that Read can resolve the type
                // with FindTypeByFullName before reading the value.
                stream.Add("wrappedStep_Type", wrappedStepType.FullName);
                stream.Add("wrappedStep", this.wrappedStep);
            }
        }
        #endregion

        #region IValidationSource Members
        public virtual ValidationIssue[] GetValidationIssues()
        {
	        // Only read failures are reported here; derived classes can add more issues through
	        // AddValidationIssues.
	        if (!String.IsNullOrEmpty(this.readErrorMessage))
	        {
	            return new ValidationIssue[]
	            {
	                new ValidationIssue(this, "could not read: " + this.readErrorMessage, this.readErrorStack)
	            };
	        }

            return new ValidationIssue[0];
        }

        protected void AddValidationIssues(List<ValidationIssue> issues, Object target)
        {
            // Runs the validation rules on the target. For flow-aware mappings it also adds the
            // mapping's own issues against the matching input description, and it then stamps each
            // issue with this step's id.
            var baseIssues = ValidationEngine.RunRulesOnObject(target);

            if (target is IFlowAwareMapping)
            {
                var dataDescription = GetDataDescriptionForMapping(target);
                // With no matching input description, the method returns early and adds nothing,
                // not even the rule-engine issues.
                if (dataDescription == null) return;

                baseIssues = (baseIssues ?? new ValidationIssue[0]).Concat(((IFlowAwareMapping)target).GetValidationIssues((FlowStepWrapper)this, dataDescription) ?? new ValidationIssue[0]).ToArray();
            }

            if (baseIssues == null || baseIssues.Length == 0) return;

            foreach (var issue in baseIssues)
            {
                issue.Source = this.id;
                issues.Add(issue);
            }
        }

        internal virtual DataDescription GetDataDescriptionForMapping(object mappingObject)
        {
            // Only input mappings are supported; any other object throws ArgumentException.
            if (mappingObject is IInputMapping)
            {
                var inputMapping = (IInputMapping)mappingObject;
                var inputData = FlowUtilities.GetDataDescriptionForInput(this.InputData ?? new DataDescription[0], inputMapping);
                return inputData;
            }
            else
                throw new ArgumentException("Unknown mapping type.", "mappingObject");
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name when a property setter calls this with no argument.
        /// </summary>
        internal virtual void OnPropertyChanged([CallerMemberName]String propertyName = null)
		{
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

        protected bool ChangeProperty<T>(ref T property, T value, params String[] propertyNames)
        {
            // Returns false with no notification when Object.Equals finds the values equal;
            // otherwise it assigns and raises each name given, in order, and returns true.
            if (Object.Equals(property, value)) return false;

            property = value;

            if (PropertyChanged != null && propertyNames != null && propertyNames.Length > 0)
            {
                foreach (var propName in propertyNames)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }
            }

            return true;
        }

	    #endregion

        #region Non-interface methods

        /// <summary>
        /// Must follow Read, which fills the field without subscribing. Calling it twice attaches
        /// the handler twice.
        /// </summary>
        public virtual void ReadComplete()
        {
            // to catch wrappedStep notification
            if (wrappedStep != null && wrappedStep is INotifyPropertyChanged)
                ((INotifyPropertyChanged)wrappedStep).PropertyChanged += OnStepPropertyChanged;
        }

        /// <summary>
        /// The wrapped step's metadata comes first; when it gives nothing, information is built
        /// from the description's categories and sort index, and the result can still be null.
        /// </summary>
        public virtual DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            DataDescriptionInformation info = null;

            if(wrappedStep is IDataConsumerMetadataProvider)
                info = ((IDataConsumerMetadataProvider)wrappedStep).GetDataDescriptionInfo(data);

            if (info == null && data.Categories != null && data.Categories.Length > 0)
                info = new DataDescriptionInformation(data.Categories, data.SortIndex);

            return info;
        }

        /// <summary>
        /// Returns null unless the wrapped step is an IDataProducerMetadataProvider.
        /// </summary>
        internal virtual OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            OutcomeScenarioInformation info = null;

            if(wrappedStep is IDataProducerMetadataProvider)
                info = ((IDataProducerMetadataProvider)wrappedStep).GetOutcomeScenarioInfo(data);
            
            return info;
        }

        public string Descriptor
        {
            get 
            { 
                // Gives the bare id when there is no wrapped step, otherwise the wrapped step's
                // text followed by the id in brackets.
                return WrappedStep == null ? this.id : wrappedStep.ToString() + "[" + this.id + "]"; 
            }

        }
        #endregion


        public string SourceInfo => this.Id;
    }
}
