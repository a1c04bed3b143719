namespace TorveNor.Design.Flow
{
	using System;
	using System.Linq;
	using TorveNor;
	using TorveNor.Design.ConfigurationStorage;
	using TorveNor.Design.ConfigurationStorage.Attributes;
	using TorveNor.Design.Flow.Mapping;
	using TorveNor.Design.Flow.Mapping.InputImpl;
	using TorveNor.Design.Flow.Interface;
	using TorveNor.Design.Flow.StepImplementations;
	using TorveNor.Design.Flow.Service.Contexts;
	using TorveNor.Design.Flow.Service.Edit.InputData;
	using TorveNor.Design.Properties;
	using TorveNor.Design.Properties.Attributes;
	using TorveNor.ServiceLayer;
	using TorveNor.ServiceLayer.Services.ContextData;
	using TorveNor.ServiceLayer.Services.Folder;
	using TorveNor.ServiceLayer.Utilities;
	using TorveNor.Utilities;
	using TorveNor.Utilities.Data;
	using NorbeTix.UI.Utilities;
	using TorveNor.Design.Flow.CoreSteps;
	using TorveNor.Design.DesignPattern;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;

    /// <summary>
    /// Represents a <see cref="Flow"/>, which is a component that has steps representing
    /// modular actions that can be "flowed" together.
    /// </summary>
    public sealed partial class Flow
	{

        #region Caches
        internal void ClearCache()
        {
            this.cacheOfStepsFollowing = null;
            // New dictionaries are created rather than clearing the old ones, so a thread still
            // reading an old dictionary is not disturbed.
            this.cacheOfSteps = new  SyncDictionary<FlowStep, FlowStep.FlowStepPathData[]>();
            this.cacheOfLinks = new SyncDictionary<FlowStep, StepConnection[]>();
        }

        internal FlowStep.FlowStepPathData[] GetCachedStepsBefore(FlowStep fs)
		{
            FlowStep.FlowStepPathData[] cachedArray = null;
			if (this.cacheOfSteps.TryGetValue(fs, out cachedArray))
			{
				return cachedArray;
			}
			else
			{
				return null;
			}
		}
		internal void SetCachedStepsBefore(FlowStep fs, FlowStep.FlowStepPathData[] steps)
		{
			if (fs == null) return;
			// A null path list is stored as empty, so a stored entry always reads back as
			// non-null.
			this.cacheOfSteps[fs] = steps ?? new FlowStep.FlowStepPathData[0];
		}
		#endregion

		/// <summary>
		/// Retrieves the current name that should be used for the default
		/// service method, named as sanitized names with only UNDERSCORE, "(", ")",
		/// "#" and "." allowed.
		/// </summary>
		protected override string DefaultServiceMethodName
		{
			get
			{
				if (this.Name != null)
				{
					// For example, a flow named "Order Check" gives "Run" followed by the name
					// with invalid characters removed.
					return "Run" + StringUtils.StripInvalidCharactersFromLanguageName(this.Name);
				}
				else
				{
					return "RunFlow";
				}
			}
		}

		/// <summary>
		/// Gets the serialization fault policy behavior.  Returns SerializationFaultPolicy
		/// to determine the level of enforcement for the deserialization.
		/// </summary>
		/// <returns>
		/// The SerializationFaultPolicy setting (Strict/Tolerant).
		/// </returns>
		SerializationFaultPolicy ISerializationFaultPolicyBehavior.GetDeserializationFaultBehavior()
		{
			// Tolerant deserialization is always chosen for flows.
			return SerializationFaultPolicy.Tolerant;
		}

		/// <summary>
		/// Gets called whenever the object must serialize itself.
		/// </summary>
		public override void BeforeWrite()
        {
            IFlowBehavior behavior = this.GetFlowBehavior();
            if (behavior != null)
            {
                behavior.OnFlowSave(this);
            }

            // Every save marks the one-time storage reset as done.
            this.storageResetDone = true;
            TorveNor.Utilities.Profiler.ProfilerService.AddDetail(TorveNor.Utilities.Profiler.ProfilerDetailType.Info, 
				string.Format("{0} Flow saved with {1} Steps.", this.Name, this.Steps.Length));
		}

        private void RemoveSwimlanesSteps()
        {
            FlowStep[] steps = this.GetStepsOfType(typeof(SwimLaneStep));
            if(steps != null)
            {
                // Lanes are ordered left to right by the old steps' X positions. Their indexes
                // continue after any existing lanes: with 2 lanes already there, new ones get 3,
                // 4, and so on.
                Array.Sort(steps, (a, b) => a.X.CompareTo(b.X));
                var i = swimlanes?.Length ?? 0;
                swimlanes = (swimlanes ?? new FlowSwimlaneInfo[0]).Concat(
                    steps.Select(
                        s => new FlowSwimlaneInfo()
                        {
                            HeaderLabel = s.Name,
                            BackgroundColor = s.GetBackgroundColorName(),
                            Index = ++i,
                            Size = s.Width
                        })).ToArray();

                foreach(var step in steps)
                {
                    this.RemoveStep(step);
                }
            }
        }

        /// <summary>
        /// This method is used as a central location for adding the callback for the FlowStepLinks
        /// as well as calling the base set's OnFlowStepPropertyChanged method for the rest of
        /// processing.
        /// </summary>
        /// <param name="sender">
        /// The object that is raising the event
        /// </param>
        /// <param name="args">
        /// The arguments passed to the event.
        /// </param>
        protected override void OnFlowStepPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnFlowStepPropertyChanged(sender, args);

            var flowStep = sender as FlowStep;
            if (flowStep != null && args.PropertyName == "OutcomeScenarios")
            {
                // Links whose outcome disappeared are removed as soon as the step's outcome list
                // changes.
                var validOutcomes = flowStep.OutcomeScenarios?.Select(o => o.ExitPointName)?.ToArray() ?? new string[0];
                foreach (var conn in this.GetOutboundConnectionsFromStep(flowStep))
                {
                    if (!validOutcomes.Contains(conn.FromOutcomeName))
                    {
                        this.RemoveStepConnection(conn);
                    }
                }
            }
        }

        public override void LoadComplete()
        {
            base.LoadComplete();
            this.GetFlowBehavior()?.FlowLoaded(this);            
        }

        /// <summary>
        /// When to show an input prompt on the web application checkbox.
        /// This used to be a static 'always show', with this we accommodate
        /// those who wish to bypass the input prompt for anonymous users
        /// on the web application renderer.
        /// </summary>
        [PropertyHidden]
        public bool ShowInputsPrompt 
        {
            get
            {
                return showInputsPrompt;
            }
            set
            {
                // Raises "ShowFlowInputs" instead of this property's own name.
                this.ChangeProperty(ref showInputsPrompt, value, "ShowFlowInputs")
                    .Then(() => this.FlowSettingsChanged(false));
            }
        }

		/// <summary>
		/// Sets the constant roots values.
		/// </summary>
		public static void SetConstantRoots(string[] roots)
		{
			constantRoots = roots;
		}

		/// <summary>
		/// Returns true if dname is equal to a constants input name.
		/// </summary>
		public static bool IsConstantName(string dName)
		{
			if (dName == INPUT_FLOW_CONSTANTS_NAME || dName == INPUT_FLOW_SYSTEM_CONSTANTS_NAME)
			{
				return true;
			}

			if (constantRoots != null && constantRoots.Contains(dName))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets all the DataDescriptions on this Flow and its steps.
		/// </summary>
		/// <returns>An array of all the DataDescriptions on this flow and its steps.</returns>
		public DataDescription[] GetAllDataDescriptions(DataDescriptionType ddType = DataDescriptionType.Read)
		{
			return FlowUtilities.GetAllFlowDataDescriptions(this, ddType).ToArray();
		}

		/// <summary>
		/// Gets all the data descriptions on the designated step, up to but not including the step (by default).
		/// </summary>
		public DataDescription[] GetDataDescriptionsForStep(string stepId, DataDescriptionType ddType, bool includeStepInputs)
		{
			if (string.IsNullOrEmpty(stepId)) throw new ArgumentNullException(nameof(stepId));

			FlowStep fs = this.GetStepById(stepId);
			// By default only data from steps before this one is included; the step's own inputs
			// are added, without duplicates, only on request.
			var prevSteps = FlowUtilities.GetDataDescriptionsForStep(fs, ddType, true) ?? new DataDescription[0];
			if (!includeStepInputs) {
				return prevSteps;
			}
			else {
				return DataDescriptionExtenders.AddNewOnly(prevSteps, fs.InputData).ToArray();
			}
		}

		/// <summary>
		/// Gets the possible matching named DataDescriptions, and their respective sample values, from the (configured) relevant flow data
		/// </summary>
		/// <param name="stepId">As some devices have different perspective on step order, we need the step id for which to search available variables for.</param>
		/// <param name="criteria">The search string that will be used for matching</param>
		/// <param name="ddType">Whether we're searching for read or write variables</param>
		/// <returns>An array of found Name-Value pairs.</returns>
		public DataPair[] SearchDataDescriptions(string stepId, string criteria, DataDescriptionType ddType)
		{
			return DataUtilities.ToDataPairs(DataUtilities.SearchDataDescriptions(
				FlowUtilitiesCore.SkipFlowConstants(GetDataDescriptionsForStep(stepId, ddType, false)).ToArray(),
				criteria, 5, ddType)).ToArray();
		}
		
		/// <summary>
		/// Gets an input mapping for a StepConnection.
		/// </summary>
		/// <param name="inputName">
		/// The name of the input.
		/// </param>
		/// <param name="stepId">
		/// The unique identifier of the flow step (if any).
		/// </param>
		/// <returns>
		/// An input mapping.
		/// </returns>
		public override IInputMapping GetInputMapping(string inputName, string stepId = null)
		{
			FlowStep fs = FlowUtilities.GetFlowStepToEditInputs(this, stepId);

			if (fs == null) return null;

			return FlowUtilities.GetMappingForInput(
				fs.InputMapping ?? new IInputMapping[0],
				inputName);
		}

		/// <summary>
		/// Sets an input mapping for a StepConnection.
		/// </summary>
		/// <param name="inputMapping">
		/// The input mapping.
		/// </param>
		/// <param name="stepId">
		/// The unique identifier of the flow step (if any).
		/// </param>
		public override void SetInputMapping(IInputMapping inputMapping, string stepId = null)
		{
			FlowStep fs = FlowUtilities.GetFlowStepToEditInputs(this, stepId);

			// An input name that the step does not declare is ignored. A null mapping throws here.
			if (fs != null)
			if (fs.InputData.FirstOrDefault(dd => dd.Name == inputMapping.InputDataName) != null)
			{
				// ignore stuff that's not in the available input data
				// (Such as "yeah I want to map the data named "VarA" but there's no "VarA" in the sub flow!  Ignore bananas!)
				// (Client should consider a value name reset instead of throwing an error.
				// this also attempts to ensure that the step's input data matches the step's input mappings.)
				fs.AddInputMapping(inputMapping);
			}
		}

		/// <summary>
		/// Sets input with a constant.
		/// </summary>
		/// <param name="inputName">
		/// The name of the input.
		/// </param>
		/// <param name="value">
		/// The value.
		/// </param>
		/// <param name="stepId">
		/// The unique identifier of the flow step (if any).
		/// </param>
		public void SetInputConstantMapping(string inputName, string value, string stepId)
		{
			FlowStep fs = FlowUtilities.GetFlowStepToEditInputs(this, stepId);
			if (fs != null)
			{
				var mapping = FlowUtilities.GetMappingForInput(
					fs.InputMapping ?? new IInputMapping[0],
					inputName);
				var targetData = fs.InputData.FirstOrDefault(dd => dd.Name == inputName);
				if (targetData != null)
				{
					// if we don't have a mapping or it's just an ignore/null mapping, we're going to set a 
					// useful mapping of a constant into the flow step.
					if (mapping == null || mapping is IgnoreInputMapping || mapping is NullInputMapping)
					{
						mapping = new ConstantInputMapping(targetData);
						fs.AddInputMapping(mapping);
					}

					mapping.SetInputMappingValueFromString(value, targetData);
				}
			}
		}

		/// <summary>
        /// The backbone for get the needed data for the Input/Output Editor
        /// </summary>
        /// <param name="stepId">The id of the step that we want to target the model at.</param>
        /// <returns>The model necessary to understand the Input/Output Editor</returns>
        public MappingConsumerContextProvider GetInputMappingContextProvider(string stepId)
		{
			MappingConsumerContextProvider completeContext = null;
			FlowStep fs = FlowUtilities.GetFlowStepToEditInputs(this, stepId);
			if (fs != null)
			{
				completeContext = new MappingConsumerContextProvider(fs, true);
			}

			return completeContext;
		}
        /// <summary>
        /// Gets the input mapping that would be accurate for the inline editor to be represented the rest of the way.
        /// 
        /// Returns null in the case that there is no HTML representation
        /// </summary>
        /// <param name="inputName">The name of the input to find the mapping for</param>
        /// <param name="stepId">The id of the flow step to inspect</param>
        /// <returns>The inline mapping if available, otherwise static UI with good popup</returns>
        public InlineMapping GetInputInlineMapping(string inputName, string stepId)
		{
			if (string.IsNullOrEmpty(inputName)) return null;

			InlineMapping ret = null;

			FlowStep fs = FlowUtilities.GetFlowStepToEditInputs(this, stepId);
		
			if (fs != null)
			{
				var mapping = FlowUtilities.GetMappingForInput(
					fs.InputMapping ?? new IInputMapping[0],
					inputName);

				var dd = fs.InputData.FirstOrDefault(d => d.Name == inputName);
				if (mapping != null && dd != null)
				{
					ret = mapping.GetInlineMapping(dd);
				}
			}

			// When no inline form exists, this falls back to a placeholder listing the mapping
			// types allowed, typed "Unknown".
			if (ret == null)
			{
				MappingConsumerContextProvider provider = this.GetInputMappingContextProvider(stepId);
				if (provider != null)
				{
					ret = new InlineMapping()
					{
						MappingType = "Unknown",
						MappingTypes = provider.GetInputMappingTypes(new string[] { FlowUtilitiesCore.GetInputsCategory(this, stepId), inputName }),
					};
				}
			}

			return ret;
		}

		#region IDesignPatternEntity
		/// <summary>
		/// Returns the interface id from declared interface
		/// (it's faster and more global than having the step checking it's parent flow/service)
		/// </summary>
		/// <returns>Returns the interface id or null if no interface was applied</returns>
		public string GetDesignPatternId()
		{
			return DesignerExtraDataUtils.GetDeclaredInterface(this)?.Id;
		}

		/// <summary>
		/// Returns true if it can apply a design pattern
		/// </summary>
		public bool CanApplyDesignPattern()
		{
			var behavior = this.GetFlowBehavior();
			return behavior is IAllowDesignPatternBehavior
				&& ((IAllowDesignPatternBehavior)behavior).AllowDesignPattern
				&& this.OutcomeScenarios.Length == 1;
		}

		/// <summary>
		/// Try to apply the design pattern
		/// </summary>
		/// <param name="patternId"></param>
		public void ApplyDesignPattern(string patternId)
		{
			TorveNor.Utilities.Extenders.Assert(this.CanApplyDesignPattern(), "Design Pattern is not allowed by current behavior");

			// The behavior is swapped before the interface id is stored, and both happen before
			// listeners are notified.
			this.SetFlowBehaviorType(DesignPatternUtils.ApplyBehaviors[this.GetBasicElementType()]);
			SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, patternId);
			this.OnDesignPatternChanged();
		}

		/// <summary>
		/// Try to unapply the design pattern
		/// </summary>
		public void UnApplyDesignPattern()
		{
			TorveNor.Utilities.Extenders.Assert(this.GetFlowBehavior() is IAppliedDesignPatternBehavior, "Design Pattern cannot be unapplied");

			this.SetFlowBehaviorType(DesignPatternUtils.UnApplyBehaviors[this.GetBasicElementType()]);
			DeclaredInterface declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(this);
            // The behavior has already been swapped by the time this throws, so a failure here
            // leaves the flow half changed.
            if (declaredInterface == null)
            {
				throw new NotAppliedDesignPatternException(this.Id);
			}

            // The pattern's declared inputs and outputs are copied into the flow so that it keeps
            // the same signature, with one outcome named "Done".
            this.SetDeclaredInputData(declaredInterface.InputData);
            FlowUtilitiesCore.SetSingleOutcomeWithData(this, declaredInterface.OutputData, "Done");
			SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, null);
			this.OnDesignPatternChanged();
		}

		/// <summary>
		/// Make the engine to revalidate and redraw what needs to be updated
		/// in the designer when design pattern was changed
		/// </summary>
		public void OnDesignPatternChanged()
		{
            this.RunFlowValidation();
            this.InvokeInputChanged();
            this.FlowSettingsChanged();
            
            foreach (FlowStep endStep in this.GetStepsOfType(typeof(EndStep)))
            {
                endStep.GetStep<EndStep>().OnPropertyChanged("DataDefinitions");
                endStep.OnPropertyChanged("InputMapping");
                endStep.OnPropertyChanged("InputData");
            }

			foreach (FlowStep elementRegistrationStep in this.GetStepsOfType(typeof(ElementRegistrationStepBase)))
			{
				var registrationStep = elementRegistrationStep.GetStep<ElementRegistrationStepBase>();
				registrationStep.RefreshRegistration(true);
			}
		}
		#endregion

		/// <summary>
		/// Overrides <see cref="AbstractFlow{T}.GetProcessedDeclaredInputData"/>
		/// </summary>
		public override DataDescription[] GetProcessedDeclaredInputData()
		{
			return this.GetFlowBehavior().ProcessInputDeclaration(
				this,
				this.GetDeclaredInputData());
		}

		/// <summary>
		/// The designer surface for the flow input data.
		/// </summary>
		/// <returns>The DataDesignerSurface for input.</returns>
		[DataDesignerEditor("Flow Input Data", true, true)]
		[PropertyClassification(new string[] { "Default" }, "Flow Input Data", 0), 
		 PropertyHiddenByValue(nameof(ShowFlowInputs), false, true)]
		public DataDesignerSurface InputDataSurface
		{
			get => this.GetInputDataDesign();
			set
			{
				this.SaveInputDataDesign(value);
				this.OnPropertyChanged(nameof(InputDataSurface));
			}
		}

		public override void SaveInputDataDesign(DataDesignerSurface design)
		{
			base.SaveInputDataDesign(design);
			this.FlowSettingsChanged();
		}

		internal override void InvokeInputChanged()
		{
			base.InvokeInputChanged();
			OnPropertyChanged("InputDataSurface");

			foreach (var step in this.GetStepsOfType(typeof(IInputDataChangeAwareStep))) {
				step.GetStep<IInputDataChangeAwareStep>()?.OnFlowInputDataChanged(this.InputData);
			}
		}
	}
}
