namespace TorveNor.Design.Flow
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
	using System.Reflection;
	using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Utilities;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.Data;
    using TorveNor.Utilities.validation.Rules;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.InputImpl;
    using TorveNor.Design.Flow.StepImplementations;
    using TorveNor.Design.Flow.Interface;
    using TorveNor.Design.Flow.Service;
    using TorveNor.ServiceLayer.Services.ClientEvents;
    using TorveNor.Design.Flow.Service.Edit.InputData;
    using TorveNor.Design.Flow.Service.Contexts;
    using TorveNor.ServiceLayer.Services.Statistics;
    using TorveNor.ServiceLayer.Services.PeerCache;
    using NorbeTix.UI.Utilities;
    using System.Security.Principal;
    using TorveNor.Design.Flow.CoreSteps.StandardSteps;
    using TorveNor.Design.Flow.Annotations;
    using TorveNor.Design.Flow.CoreSteps;
    using EventInfo = System.Reflection.EventInfo;

    /// <summary>
    /// Represents a <see cref="Flow"/>, which is a component that has steps representing
    /// modular actions that can be "flowed" together.
    /// </summary>
    public sealed partial class Flow
	{
		#region Properties and Fields

        #region Flow Statistics
        #region Properties
        /// <summary>
        /// Abandoned Storage Policy determines what happens to a tracked flow when the tracked session no longer represents a valid acquire.
        /// </summary>
        [PropertyClassification(100, "Abandoned Storage Policy", "Settings")]
        public AbandonedStoragePolicy AbandonedStoragePolicy
        {
            get => this.abandonedStoragePolicy;
            set
            {
                this.abandonedStoragePolicy = value;
                this.OnPropertyChanged("AbandonedStoragePolicy");
            }
        }
        /// <summary>
        /// Store Step Statistics determines if the flow should store step trace data (individual step information).
        /// </summary>
        [PropertyClassification(101, "Store Step Statistics", "Settings")]
        public StoreFlowStats StepStoragePolicy
        {
            get => this.stepStoragePolicy;
            set
            {
                this.stepStoragePolicy = value;
                this.OnPropertyChanged("StepStoragePolicy");
            }
        }
        /// <summary>
        /// <para>This applies to a tracked flow waiting for input. After this time, the state is considered failed, and is abandoned.</para>
        /// <para>If you reactivate the flow after this time, the state will be all reset. With some degree of continuation between the discarded and not-yet-discarded steps.</para>
        /// <para>In Summary: determines when the state in which it can be reactivated has timed out for tracked flow, independent of whether storage policy is turned on or not.</para>
        /// </summary>
        [PropertyClassification(101, "Abandoned Store Time", "Settings")]
        [PropertyHiddenByValue("AbandonedStoragePolicy", AbandonedStoragePolicy.Discard, true)]
        public TimeSpan AbandonedStoreTime
        {
            get
            {
                // Less than a minute is treated as unset and replaced with one day.
                if (this.abandonedStoreTime.TotalSeconds < 60)
                    this.abandonedStoreTime = TimeSpan.FromDays(1);
                return this.abandonedStoreTime;
            }
            set
            {
                this.abandonedStoreTime = value;
                // Raises "AbandonedStorageTime", a name that does not match this property's name,
                // AbandonedStoreTime.
                this.OnPropertyChanged("AbandonedStorageTime");
            }
        }
        /// <summary>
        /// Amount of time after the last time the flow data is retrieved to hold on to the data.
        /// </summary>
        [PropertyClassification(99, "Keep Active Time Span", "Settings")]
        public TimeSpan KeepActiveTimeSpan
        {
            get
            {
                // Less than a minute is treated as unset and replaced with 30 minutes.
                if (this.keepActiveTimeSpan.TotalSeconds < 60)
                    this.keepActiveTimeSpan = TimeSpan.FromMinutes(30);
                return this.keepActiveTimeSpan;
            }
            set
            {
                this.keepActiveTimeSpan = value;
                this.OnPropertyChanged("KeepActiveTimeSpan");
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns all of the connections as a simple array.
        /// </summary>
        public StepConnection[] StepConnections => this.connections.ToArray();        
        #endregion

        #region Flow-FlowStep Events
        /// <summary>
        /// It's called when a link is added.
        /// </summary>
        public event FlowStepLinkEventHandler<FlowStep> FlowStepLinkAdded;

        /// <summary>
        /// It's called when a link is removed.
        /// </summary>
        public event FlowStepLinkEventHandler<FlowStep> FlowStepLinkRemoved;
		#endregion

		#region Methods

		#region Export

		/// <summary>
		/// Gets the assembly dependencies that this flow object has, so that they
		/// can be exported in the export file that this object exists in.
		/// </summary>
		/// <returns>
		/// An array of ExportAssemblyDependency objects.
		/// </returns>
		public ExportAssemblyDependency[] GetAssemblyDependencies()
		{
			List<Assembly> assemblies = new List<Assembly>();

			// Collects each distinct assembly declaring a native data type used in the flow's
			// data.
			foreach (DataDescription dataDescription in FlowUtilities.GetAllFlowDataDescriptions(this))
			{
				if (dataDescription.Type is QuameVex)
				{
					Type nativeType = ((QuameVex)dataDescription.Type).ToNativeType();

					if (nativeType != null && !assemblies.Contains(nativeType.Assembly))
					{
						assemblies.Add(nativeType.Assembly);
					}
				}
			}

			foreach (FlowStep step in this.Steps)
			{
				if (step.WrappedStep != null)
				{
					Assembly assembly = null;

					// A method-invoking step depends on the assembly that declares the method it
					// calls, not on the step's own type; a method that cannot be resolved adds
					// nothing.
					if (step.WrappedStep is InvokeMethodStep)
					{
						if (((InvokeMethodStep)step.WrappedStep).GetMethodInfo() != null)
						{
							assembly = ((InvokeMethodStep)step.WrappedStep).GetMethodInfo().DeclaringType.Assembly;
						}
					}
					else
					{
						assembly = step.WrappedStep.GetType().Assembly;
					}

					if (assembly != null && !assemblies.Contains(assembly))
					{
						assemblies.Add(assembly);
					}
				}
			}

			// Assemblies for which no dependency entry can be made are left out.
			return assemblies
				.Select((ass) => ExportAssemblyDependency.CreateFromAssembly(ass))
				.Where(aa => aa != null)
				.ToArray();
		}
		#endregion

		#region Get Flow Parameters

		/// <summary>
		/// This method loads up a flow and gets the parameters for that particular flow.
		/// </summary>
		/// <returns>
		/// An array of defined data objects, which defines the name, type, list type, and
		/// the constant set for this flow.
		/// </returns>
		public DefinedData[] GetFlowParameters()
		{
			List<DefinedData> parameters = new List<DefinedData>();
			FlowStep[] flowParameterSteps =  GetStepsOfType(typeof(FlowParameterStep));

			var castSteps = flowParameterSteps?.Select(s => s.WrappedStep)?.OfType<FlowParameterStep>();
			if (castSteps != null) {
				foreach (var step in castSteps) {
					if (step.InputData != null) {
						foreach (var input in step.InputData) {
							// A parameter's value is only taken from a constant mapping; any other
							// kind of mapping gives a null value.
							var constantMapping = step.FlowStep.InputMapping.FirstOrDefault(m => m.InputDataName == input.Name) as ConstantInputMapping;
							parameters.Add(new DefinedData(step.Flow.Name, input.Name, input.Type.GetNativeType(), input.IsList, constantMapping?.Value));
						}
					}
				}
			}
			return parameters.ToArray();
		}

		/// <summary>
		/// This method checks all input parameters of each output and if it matched the Data Pair
		/// list passed up (by Name), will set it to the OutputValue assigned.
		/// </summary>
		/// <param name="data">
		/// A data pair object array, defining the name and the output value.
		/// </param>
		/// <returns>
		/// A boolean defining if the flow had any updates to it.
		/// </returns>
		public bool SetFlowParameters(DataPair[] data)
		{
			FlowStep[] flowParameterSteps = GetStepsOfType(typeof(FlowParameterStep));
			var castSteps = flowParameterSteps?.Select(s => s.WrappedStep)?.OfType<FlowParameterStep>();

			bool updated = false;
			if (castSteps != null) {
				// A null data array throws here. Each matching name replaces the constant mapping
				// on every parameter step that declares that name.
				foreach (var parm in data) {
					foreach (var step in castSteps) {
						if (step.InputData != null) {
							var dd = step.InputData.FirstOrDefault(d => d.Name == parm.Name);
							if (dd != null) {
								updated = true;
								step.FlowStep.AddInputMapping(new ConstantInputMapping() {
									InputDataName = parm.Name,
									Value = parm.OutputValue
								}, false);
							}
						}
					}
				}
			}
			return updated;
		}

		/// <summary>
		/// This method locates all of the flows in a folder with the Flow Parameters setting set to true.
		/// All of the input parameters on the found flows are then added to the dictionary and appear
		/// as editable options in the server settings page.
		/// </summary>
		/// <param name="folderId">
		/// The unique identifier of the folder to get parameters from.
		/// </param>
		/// <returns>
		/// An array of defined data objects, which defines the name, type, list type, and
		/// the constant set for the flows requested.
		/// </returns>
		public static DefinedData[] GetFlowParametersForFolder(string folderId)
		{
			Dictionary<string, DefinedData> paramMapping = new Dictionary<string, DefinedData>();

			ElementRegistration[] flowRegistrations = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<ElementRegistration>(folderId)
				.Where(er => er.ElementAttribute.Contains(ElementType.Flow) && er.ElementAttribute.Contains(ElementType.FlowParameters))
				.ToArray();

			foreach (ElementRegistration flowRegistration in flowRegistrations)
			{
				try
				{
					DefinedData[] flowParameters = FlowEngine.LoadFlowByID(flowRegistration.ComponentRegistrationId, false, true, false).GetFlowParameters();
					if (flowParameters != null)
					{
						foreach (DefinedData definedData in flowParameters)
						{
							// When several flows in the folder declare the same parameter name,
							// the flow read last wins.
							paramMapping[definedData.Name] = definedData;
						}
					}
				}
				catch (Exception)
				{
					new Log("Flow Engine").Warn(
						"Could not load flow {0} - when trying to get flow parameters",
						flowRegistration.ComponentRegistrationId);
				}
			}

			return paramMapping.Values.ToArray();
		}

		/// <summary>
		/// This method locates all of the flows in a folder with the Flow Parameters setting set to true.
		/// All of the discovered flows are then modified by each input parameter to change the constant
		/// value if the inputs are different based off of the dictionary of parameters passed up.
		/// </summary>
		/// <param name="folderId">
		/// The unique identifier of the folder to get parameters from
		/// </param>
		/// <param name="data">
		/// A data pair object array, defining the name and the output value.
		/// </param>
		public static void SetFlowParametersForFolder(string folderId, DataPair[] data)
		{
			ElementRegistration[] flowRegistrations = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<ElementRegistration>(folderId)
				.Where(er => er.ElementAttribute.Contains(ElementType.Flow) && er.ElementAttribute.Contains(ElementType.FlowParameters))
				.ToArray();
			
			foreach (ElementRegistration flowRegistration in flowRegistrations)
			{
				try
				{
					Flow flow = FlowEngine.LoadFlowByID(flowRegistration.ComponentRegistrationId, false, true, false);
					// Only flows where at least one parameter matched are written back to storage.
					if (flow.SetFlowParameters(data))
					{
						ConfigurationStorageService.Instance.SaveWithConfigurationData(
							UserContextHolder.GetCurrent(),
							flowRegistration,
							WritableHelper.Write(flow));
					}
				}
				catch (Exception)
				{
					new Log("Flow Engine").Warn(
						"Could not load flow {0} - when trying to change flow value",
						flowRegistration.ComponentRegistrationId);
				}
			}
		}
		#endregion
		#endregion

		#region FlowStep Events - Methods and Properties
		#region FlowStepLinkAdded
		/// <summary>
		/// Adds a step connection between FlowSteps. This method will determine
		/// if there are outcomes available to utilize with dynamic outcome steps.
		/// Which ones are already utilized in the current flow, based off of
		/// connected steps.
		/// </summary>
		/// <param name="from">
		/// The FlowStep that is the source of the connection.
		/// </param>
		/// <param name="fromOutcomeName">
		/// The outcome name for the source flow step that connects down the connection.
		/// </param>
		/// <param name="fromPortNumber">
		/// The port number for the source flow step.
		/// </param>
		/// <param name="to">
		/// The FlowStep that is the target of the connection.
		/// </param>
		/// <param name="toPortNumber">
		/// The port number for the source flow step.
		/// </param>
		/// <param name="waypoints">
		/// A collection of waypoints that the actual linked needs to utlize when drawing the
		/// path between the from and to flow steps.
		/// </param>
		/// <returns>
		/// A step connection object.
		/// </returns>
		public StepConnection AddStepConnection(
			FlowStep from, string fromOutcomeName, int fromPortNumber,
			FlowStep to, int toPortNumber,
			params StepConnectionWaypoint[] waypoints)
		{
            StepConnection result;
            // An empty outcome name from a dynamic-outcome step means the step should pick one:
            // the first outcome not yet linked, or a newly created one.
            if (String.IsNullOrWhiteSpace(fromOutcomeName) && from.WrappedStep is IStepWithDynamicOutboundPaths)
            {
                // The IStepWithDynamicOutboundPaths type's OutcomePaths property represents all possible outcomes for this step.
                // It's the step editor's responsibility to add outcomes as they're configured.
                // The step itself does not get to add or remove outcomes from that list on its own (e.g. when a second link is made from it).
                // All it can do is define a default set of outcomes and also react to changes in the outbound connections 
                // (to make sure its required default outcomes are still intact.)
                //
                // However, that reaction to outbound connection changes is itself a dicey thing because the UI doesn't update the path list as 
                // the link is added; it only updates that list after it's all done.  That means if the link adding process changes an outcome path,
                // it will be undone at the end of the process.  Further, outcomes fetched within the link adding process might not "be correct".
                //
                // To counter all that, we can just ignore the fromOutcomeName value if it's empty.
                // (If it's not empty then this path isn't followed.  We're adding a link into a step.)
                // This is the message from the UI saying, "Choose something for me".
				IStepWithDynamicOutboundPaths dynamicStep = (IStepWithDynamicOutboundPaths) from.WrappedStep;
				string[] connected = this.GetOutboundConnectionsFromStep(from)
					.Select(o => o.FromOutcomeName)
					.ToArray();
				string nextPath = dynamicStep.OutcomePaths?.FirstOrDefault(p => !connected.Contains(p));
				if (String.IsNullOrWhiteSpace(nextPath))
				{
					// Makes up the first unused name of the form "[outcome N]". For example, if
					// "[outcome 0]" is taken, this gives "[outcome 1]", which is then added to the
					// step's outcome list.
					int i = 0;
					do
					{
						fromOutcomeName = String.Format("[outcome {0}]", i++);
					}
                    while (dynamicStep.OutcomePaths?.Contains(fromOutcomeName) == true);
                    dynamicStep.OutcomePaths = (dynamicStep.OutcomePaths ?? new string[0]).Concat(new[] { fromOutcomeName }).ToArray();
				}
				else
				{
					fromOutcomeName = nextPath;
				}
                
            }
            result = new StepConnection(from, fromOutcomeName, to);
            result.FromPortNumber = fromPortNumber;
            result.ToPortNumber = toPortNumber;
            result.Waypoints = waypoints;

            result.Flow = this;
            // The flow listens to this link so that the link's property changes reach the flow's
            // own listeners.
            result.PropertyChanged += this.OnFlowStepLinkPropertyChanged;
            this.connections.Add(result);
            // Any change to the links makes the next-step, inbound-link and path caches stale.
            this.ClearCache();

			if (this.FlowStepLinkAdded != null)
            {
                this.FlowStepLinkAdded.Invoke(this, new FlowStepLinkEventArgs<FlowStep>(this, result));
            }

            // Dynamic-outcome steps are told after the link is stored, so their recalculation sees
            // the new link.
            if (from.WrappedStep is IDynamicOutcomeStep)
            {
                ((IDynamicOutcomeStep)from.WrappedStep).OutcomeConnectionsChanged();
            }

            this.GetFlowBehavior()?.OnLinkAdded(this, result);
            (result.FromStep?.WrappedStep as IFlowLinkChanged)?.OutboundLinkChanged();
            (result.ToStep?.WrappedStep as IFlowLinkChanged)?.InboundLinkChanged();

            return result;
        }
		#endregion

		#region FlowStepLinkRemoved
		/// <summary>
		/// Removes a link from one step to another.
		/// </summary>
		/// <param name="connection">
		/// The step connection to remove
		/// </param>
		public void RemoveStepConnection(StepConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            // Endpoints are captured before removal so that AfterLinkRemoved gets them even if the
            // connection is changed by a handler.
            var fromStep = connection.FromStep;
            var fromOutcomeName = connection.FromOutcomeName;
            var toStep = connection.ToStep;

            connection.PropertyChanged -= this.OnFlowStepLinkPropertyChanged;
            this.connections.Remove(connection);
            this.ClearCache();

            if (this.FlowStepLinkRemoved != null)
            {
                this.FlowStepLinkRemoved.Invoke(this, new FlowStepLinkEventArgs<FlowStep>(this, connection));
            }

            // The link is detached only after the removed event, so handlers still see its owner.
            connection.Flow = null;
            (fromStep?.WrappedStep as IDynamicOutcomeStep)?.OutcomeConnectionsChanged();
            (connection.FromStep?.WrappedStep as IFlowLinkChanged)?.OutboundLinkChanged();
            (connection.ToStep?.WrappedStep as IFlowLinkChanged)?.InboundLinkChanged();
            this.GetFlowBehavior()?.AfterLinkRemoved(fromStep, fromOutcomeName, toStep);
        }
        #endregion

		#region GetInboundConnectionsFromStep
		/// <summary>
		/// Locates all of the inbound connections to a given step.
		/// </summary>
		/// <param name="step">
		/// The step to locate connections for.
		/// </param>
		/// <returns>
		/// An array of step connections that contains all of the connections that are
		/// terminated at this step.
		/// </returns>
		public StepConnection[] GetInboundConnectionsFromStep(FlowStep step)
        {
            StepConnection[] inboundConnections = null;
            // Results are cached per step until the next ClearCache. The cached array is shared by
            // all callers, so callers must not change it.
            if (cacheOfLinks.TryGetValue(step, out inboundConnections))
            {
                return inboundConnections;
            }

            var result = this.connections
                .Where(c => c != null && object.ReferenceEquals(c.ToStep, step))
                .ToArray();
            this.cacheOfLinks[step] = result;
            return result;
        }
        #endregion

		#region GetOutboundConnectionsFromStep
		/// <summary>
		/// Locates all of the outbound connections from a given step.
		/// </summary>
		/// <param name="step">
		/// The step to locate connections for.
		/// </param>
		/// <returns>
		/// An array of step connections that contains all of the connections that are
		/// originate at the step.
		/// </returns>
		public StepConnection[] GetOutboundConnectionsFromStep(FlowStep step)
        {
            // Not cached, unlike the inbound lookup; a fresh array is built on every call.
            return this.connections
                .Where(c => c != null && object.ReferenceEquals(c.FromStep, step))
                .ToArray();
        }

        /// <summary>
        /// Locates all of the outbound connections from a given step with a particular outcome.
        /// Filters the results of GetOutboundConnectionsFromStep(FlowStep step).
        /// </summary>
        /// <param name="step">
        /// The step to locate connections for.
        /// </param>
        /// <param name="outcomeName">
        /// The outcome on the step to locate connections for.
        /// </param>
        /// <returns>
        /// An array of step connections that contains all of the connections that originate from the given step and are connected to the given outcome.
        /// </returns>
        public StepConnection[] GetOutboundConnectionsFromStep(FlowStep step, string outcomeName)
        {
            return this.connections
                .Where(c => c != null && object.ReferenceEquals(c.FromStep, step) && c.FromOutcomeName == outcomeName)
                .ToArray();
        }

        /// <summary>
        /// Returns an array of outcome names that have no outbound connections.
        /// </summary>
        /// <param name="step">
        /// The step that was being analyzed
        /// </param>
        /// <returns>
        /// An array of strings.
        /// </returns>
        public string[] GetUnhandledOutcomesFromStep(FlowStep step)
        {
            List<string> outcomes = new List<string>();
            foreach (var scenario in step.OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                var connections = this.GetOutboundConnectionsFromStep(step, scenario.ExitPointName);
                if (connections == null || connections.Length == 0)
                {
                    outcomes.Add(scenario.ExitPointName);
                }
            }
            return outcomes.ToArray();
        }

        /// <summary>
        /// Follows the links from the given step (from the start steps when none is given) and
        /// returns each reached step that has outcomes with no outbound connection, together with
        /// those outcome names.
        /// </summary>
        public Tuple<FlowStep, string[]>[] FindLeafSteps(FlowStep fromStep = null)
        {
            List<Tuple<FlowStep, string[]>> leaves = new List<Tuple<FlowStep, string[]>>();
            HashSet<FlowStep> visited = new HashSet<FlowStep>();
            Queue<FlowStep> work = new Queue<FlowStep>(fromStep != null ? new[] { fromStep } : this.GetStepsOfType(typeof(StartStep)));
            while (work.Count > 0)
            {
                FlowStep step = work.Dequeue();
                if (step == null || !visited.Add(step))
                {
                    continue;
                }

                string[] unhandled = this.GetUnhandledOutcomesFromStep(step);
                if (unhandled.Length > 0)
                {
                    leaves.Add(Tuple.Create(step, unhandled));
                }

                foreach (StepConnection conn in this.GetOutboundConnectionsFromStep(step))
                {
                    work.Enqueue(conn.ToStep);
                }
            }
            return leaves.ToArray();
        }

        /// <summary>
        /// Returns the steps of the flow except the ones whose wrapped step is of one of the given
        /// types.
        /// </summary>
        public FlowStep[] GetSteps(params Type[] excludedStepTypes)
        {
            return this.Steps
                .Where(s => s != null && (s.WrappedStep == null || !excludedStepTypes.Any(t => t.IsAssignableFrom(s.WrappedStep.GetType()))))
                .ToArray();
        }
  		#endregion

		/// <summary>
		/// Returns all FlowSteps that are connected directly from the given step based on the given outcome.
		/// </summary>
		public FlowStep[] GetNextSteps(FlowStep from, string outcome)
		{
			if (this.cacheOfStepsFollowing == null)
            {
                // build a cached structure the first time we need it which makes this lookup in the future much more efficient
                var work = new SyncDictionary<FlowStep, Dictionary<string, List<FlowStep>>>();
                foreach (var conn in this.connections)
                {
                    Dictionary<string, List<FlowStep>> subwork = null;
                    if (conn.FromStep != null)
                    {
                        if (!work.TryGetValue(conn.FromStep, out subwork))
                        {
                            subwork = new Dictionary<string, List<FlowStep>>();
                            work[conn.FromStep] = subwork;
                        }

                        List<FlowStep> hits = null;
                        // Links without an outcome name are left out of the cache, so GetNextSteps
                        // never returns them.
                        if (conn.FromOutcomeName != null)
                        {
                            if (!subwork.TryGetValue(conn.FromOutcomeName, out hits))
                            {
                                hits = new List<FlowStep>();
                                subwork[conn.FromOutcomeName] = hits;
                            }

                            hits.Add(conn.ToStep);
                        }
                    }
                }

                this.cacheOfStepsFollowing = work;
            }

            // search the cached structure
            Dictionary<string, List<FlowStep>> cacheTier2 = null;
            if (this.cacheOfStepsFollowing.TryGetValue(from, out cacheTier2))
            {
                List<FlowStep> cacheTier3 = null;
                // A null outcome throws, because it is used directly as a dictionary key.
                if (cacheTier2.TryGetValue(outcome, out cacheTier3))
                {
                    return cacheTier3.ToArray();
                }
            }

            return new FlowStep[0];
		}


		#region GetStepById
		/// <summary>
		/// Returns the step connection object with the associated Id.
		/// </summary>
		/// <param name="stepConnectionId">
		/// The unique identifier of the step connection.
		/// </param>
		/// <returns>
		/// A StepConnection instance
		/// </returns>
		public StepConnection GetStepConnectionById(string stepConnectionId)
        {
            return this.connections.FirstOrDefault(c => c.Id == stepConnectionId);
        }

		#endregion

		/// <summary>
		/// This method is used to raise the PropertyChanged event, whenever a flow
		/// step changes.
		/// </summary>
		/// <param name="sender">
		/// The object that is raising the event
		/// </param>
		/// <param name="args">
		/// The arguments for the event
		/// </param>
		void OnFlowStepLinkPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			var link = sender as StepConnection;
			if (link == null) { return; }
			// Ignores events from links already removed from this flow.
			if (!this.connections.Contains(link)) { return; }

			this.InvokePropertyChanged(sender, args);
		}


		#endregion

		#region Read
		/// <summary>
		/// This method reads in all of the flow steps, step connections, and
		/// various properties for the flow.
		/// </summary>
		/// <param name="stream">
		/// The storage stream to read from.
		/// </param>
		public override void Read(ReadStream stream)
		{
			base.Read(stream);

			// Links are read as a count followed by indexed entries, matching the layout Save
			// writes.
			this.connections.Clear();
			int connectionsCount = stream.GetValue<int>("connections_count");
			for (int i = 0; i < connectionsCount; i++)
			{
				var connection = stream.GetValue<StepConnection>(string.Format("connections_{0}", i));
				this.connections.Add(connection);
			}
		}
		#endregion

		/// <summary>
		/// Removes connections whose steps are no longer in the flow, converts deprecated annotations to steps,
		/// refreshes outcome connections, and converts swimlane steps to swimlanes.
		/// </summary>
		public override void ReadComplete()
		{
			// Flows stored with Journal storage are moved to Automatic once; the flag stops this
			// from repeating on later loads.
			if (!this.storageResetDone && this.StoragePolicy == FlowStorageType.Journal)
            {
                this.storageResetDone = true;
                this.StoragePolicy = FlowStorageType.Automatic;
            }

            // Drops links whose endpoints did not load into a flow, so that no link points at a
            // missing step.
            this.connections.RemoveAll(c => c.FromStep?.Flow == null || c.ToStep?.Flow == null);
            
            foreach (var conn in this.connections)
            {
                if (conn.Flow == null)
                {
                    conn.Flow = this;
                }

                conn.PropertyChanged += this.OnFlowStepLinkPropertyChanged;
            }

            List<FlowAnnotation> goodAnnotations = new List<FlowAnnotation>();
            // A converted annotation adds a step. Any annotation that added one is left out of the
            // kept list, because it now lives on as a step.
            int stepCount = this.steps.Count;

            foreach (var annotation in (this.annotations ?? new FlowAnnotation[]{}).ToArray())
            {
                annotation.PropertyChanged += this.OnAnnotationPropertyChanged;
                this.ConvertAnnotation(annotation);
                if (stepCount == this.steps.Count)
                {
                    goodAnnotations.Add(annotation);
                }

                stepCount = this.steps.Count;
            }
            // Only annotations that were not converted remain; this includes the main rich-text
            // annotation only if it is not a RichTextAnnotation match, which it always is, so it
            // is converted as well.
            this.annotations = goodAnnotations.ToArray();

            foreach (FlowStep step in this.steps)
            {
                if (step.WrappedStep is IDynamicOutcomeStep)
                {
                    ((IDynamicOutcomeStep)step.WrappedStep).OutcomeConnectionsChanged();
                }
            }

            this.ClearCache();

            // Runs after conversion, so the main annotation is looked up in the filtered list.
            this.UpdateMainAnnotation();

            // Old swimlane steps become lane entries here and are then removed as steps.
            this.RemoveSwimlanesSteps();

            if (this.Steps.FirstOrDefault(s => s.Step is IFlowPrefixProviderStep)?.Step != null)
            {
                // Prefix from storage is loaded only when a prefix-providing step exists, so
                // UpdateFlowPrefixData later compares against the stored value.
                this.currentFlowPrefix = this.prefixOrm.Fetch(this.Id)?.Prefix;
            }

        }

        /// <summary>
        /// Converts deprecated flow annotations to new flow designer annotations.
        /// </summary>
        private void ConvertAnnotation(FlowAnnotation annotation)
        {
            if (annotation is ImageAnnotation)
            {
                var img = (ImageAnnotation)annotation;
                this.AddStep(new FlowStep(new ImageAnnotationStep()
                {
                    KeepAspectRatio = img.KeepAspectRatio,
                })
                {
                    X = (int)img.DisplayX,
                    Y = (int)img.DisplayY,
                    Width = (int)img.DisplayWidth,
                    Height = (int)img.DisplayHeight,
                    ShapeSettings = new FlowStepShapeSettings()
                    {
                        ShapeSettings = new FlowStepCustomShapeSettings()
                        {
                            BackgroundColor = DesignerColor.Transparent,
                            BorderWidth = 0
                        },
                        HasImage = true,
                        Width = (int) img.DisplayWidth,
                        Height = (int) img.DisplayHeight,
                        ImageWidth = (int)img.DisplayWidth,
                        ImageHeight = (int)img.DisplayHeight,
                        Image = img.Image,
                    }
                });
            }
            else if (annotation.GetType() == typeof(RectangleAnnotation))
            {
                var rect = (RectangleAnnotation)annotation;
                this.AddStep(new FlowStep(new RectangleAnnotationStep()
                {
                    HasShadow = rect.HasShadow,
                    ShadowColor = rect.ShadowColor,
                    ShadowDepth = rect.ShadowDepth,
                    CornerRadius = rect.CornerRadius,
                })
                {
                    X = (int)rect.DisplayX,
                    Y = (int)rect.DisplayY,
                    Width = (int)rect.DisplayWidth,
                    Height = (int)rect.DisplayHeight,
                    ShapeSettings = new FlowStepShapeSettings()
                    {
                        ShapeSettings = new FlowStepCustomShapeSettings()
                        {
                            BackgroundColor = rect.IsTransparent
                                ? DesignerColor.Transparent
                                : DesignerColor.Solid(rect.BackgroundBrush),
                            BorderColor = !rect.HasBorder
                                ? DesignerColor.Transparent
                                : DesignerColor.Solid(rect.BorderBrush),
                            BorderWidth = rect.HasBorder
                                ? rect.BorderWidth
                                : 0,
                        },
                        HasImage = false,
                        Width = (int)rect.DisplayWidth,
                        Height = (int)rect.DisplayHeight,
                    }
                });
            }
            else if (annotation is LabelAnnotation)
            {
                var label = (LabelAnnotation)annotation;
                this.AddStep(new FlowStep(new LabelAnnotationStep()
                {
                    Text = label.Text,
                })
                {
                    X = (int)label.LocationX,
                    Y = (int)label.LocationY,
                    Width = 200,
                    Height = 100,
                    ShapeSettings = new FlowStepShapeSettings()
                    {
                        ShapeSettings = new FlowStepCustomShapeSettings()
                        {
                            BackgroundColor = DesignerColor.Transparent,
                            BorderWidth = 0
                        },
                        ShapeType = FlowStepShapeType.SimpleRectangle,
                        HasImage = false,
                        Width = 200,
                        Height = 100,
                        OverrideFont = true,
                        FontAttributes = label.TextAttributes,
                    }
                });
            }
            else if (annotation is RichTextAnnotation)
            {
                var label = (RichTextAnnotation)annotation;
                this.AddStep(new FlowStep(new RichTextAnnotationStep()
                {
                    RichText = label.RichText
                })
                {
                    X = (int)label.DisplayX,
                    Y = (int)label.DisplayY,
                    Width = (int)label.DisplayWidth,
                    Height = (int)label.DisplayHeight,
                    ShapeSettings = new FlowStepShapeSettings()
                    {
                        ShapeSettings = new FlowStepCustomShapeSettings()
                        {
                            OverrideBackgroundColor = true,
                            BackgroundColor = DesignerColor.Solid(label.BackgroundBrush),
                            OverrideBorderColor = true,
                            BorderColor = DesignerColor.Solid(label.BorderBrush),
                            OverrideBorderWidth = true,
                            BorderWidth = label.BorderWidth
                        },
                        ShapeType = FlowStepShapeType.None,
                        HasImage = false,
                        Width = (int)label.DisplayWidth,
                        Height = (int)label.DisplayHeight,
                    }
                });
            }
            else if (annotation is ArrowAnnotation)
            {
                var arrow = (ArrowAnnotation)annotation;
                this.AddStep(new FlowStep(new ArrowAnnotationStep()
                {
                })
                {
                    X = (int)arrow.StartX,
                    Y = (int)arrow.StartY,
                    Width = (int)(arrow.EndX - arrow.StartX),
                    Height = (int)(arrow.EndY - arrow.StartY),
                    ShapeSettings = new FlowStepShapeSettings()
                    {
                        ShapeSettings = new FlowStepCustomShapeSettings()
                        {
                            OverrideBackgroundColor = true,
                            BackgroundColor = DesignerColor.Solid(arrow.ArrowColor),
                            OverrideBorderWidth = true,
                            BorderWidth = 1
                        },
                        ShapeType = FlowStepShapeType.None,
                        HasImage = false,
                        Width = (int)(arrow.EndX - arrow.StartX),
                        Height = (int)(arrow.EndY - arrow.StartY),
                    }
                });
            }
            else if (annotation is SimpleAnnotation)
            {
                var label = (SimpleAnnotation)annotation;

                var step = new LabelAnnotationStep()
                {
                    Text = label.Text,
                    WordWrap = true,
                };
                switch (label.VerticalTextAlignment)
                {
                    case AnnotationVerticalAlignment.Top:
                        switch (label.HorizontalTextAlignment)
                        {
                            case AnnotationHorizontalAlignment.Left:
                                step.AnchorPoint = LabelAnchorPoint.TopLeft;
                                break;
                            case AnnotationHorizontalAlignment.Right:
                                step.AnchorPoint = LabelAnchorPoint.TopRight;
                                break;
                            case AnnotationHorizontalAlignment.Center:
                            default:
                                step.AnchorPoint = LabelAnchorPoint.TopCenter;
                                break;
                        }
                        break;
                    case AnnotationVerticalAlignment.Bottom:
                        switch (label.HorizontalTextAlignment)
                        {
                            case AnnotationHorizontalAlignment.Left:
                                step.AnchorPoint = LabelAnchorPoint.BottomLeft;
                                break;
                            case AnnotationHorizontalAlignment.Right:
                                step.AnchorPoint = LabelAnchorPoint.BottomRight;
                                break;
                            case AnnotationHorizontalAlignment.Center:
                            default:
                                step.AnchorPoint = LabelAnchorPoint.BottomCenter;
                                break;
                        }
                        break;
                    case AnnotationVerticalAlignment.Center:
                    default:
                        switch (label.HorizontalTextAlignment)
                        {
                            case AnnotationHorizontalAlignment.Left:
                                step.AnchorPoint = LabelAnchorPoint.CenterLeft;
                                break;
                            case AnnotationHorizontalAlignment.Right:
                                step.AnchorPoint = LabelAnchorPoint.CenterRight;
                                break;
                            default:
                                step.AnchorPoint = LabelAnchorPoint.Center;
                                break;
                        }
                        break;
                }

                this.AddStep(new FlowStep(step)
                {
                    X = (int)label.DisplayX,
                    Y = (int)label.DisplayY,
                    Width = (int)label.DisplayWidth,
                    Height = (int)label.DisplayHeight,
                    ShapeSettings = new FlowStepShapeSettings()
                    {
                        ShapeSettings = new FlowStepCustomShapeSettings()
                        {
                            BackgroundColor = (DesignerColor)label.BackgroundBrush,
                            BorderWidth = label.BorderWidth,
                            BorderColor = (DesignerColor)label.BorderBrush
                        },
                        ShapeType = FlowStepShapeType.SimpleRectangle,
                        HasImage = false,
                        Width = (int)label.DisplayWidth,
                        Height = (int)label.DisplayHeight,
                        OverrideFont = false
                    }
                });
            }
        }

		#region Write

		/// <summary>
		/// Writes the steps and step connections of the flow to the write stream specified, after
		/// checking that the inputs are allowed when the flow is generated as a service.
		/// </summary>
		/// <param name="stream">
		/// The stream to write the flow out to.
		/// </param>
		public override void Save(WriteStream stream)
		{
			base.Save(stream);

			if (this.GenerateService && this.Input != null)
			{
				foreach (FlowInputDataDescription description in this.Input)
				{
					// Names that are not valid field names, and the name "data", are refused for
					// flows generated as a service, and the save is stopped with an error.
					if (StringUtils.IsInvalidFieldName(description.Name) || description.Name == "data")
					{ 
						throw new BusinessRuleException("\"" + description.Name + "\" cannot be input to flow that is being generated as a service");
					}
				}
			}
			
			// The count is written before the entries; Read relies on this layout.
			stream.Add("connections_count", this.connections.Count);
			for (int i = 0; i < this.connections.Count; i++)
			{
				stream.Add(string.Format("connections_{0}", i), this.connections[i]);
			}
			
			if (this.Steps != null)
			{
				foreach (FlowStep step in this.Steps)
				{
					// Step caches are cleared after writing, so they are not kept across the save.
					step.ClearCaches();
				}
			}
		}

        #endregion Write

        internal void UpdateFlowPrefixData()
        {
            if (this.Steps == null) return ;
            string currentPrefix = (this.Steps.FirstOrDefault(s => s.Step is IFlowPrefixProviderStep)?.Step as IFlowPrefixProviderStep)?.GetPrefix();

            if (currentPrefix != this.currentFlowPrefix)
            {
                // The old prefix row is always deleted first; an empty new prefix leaves no row at
                // all.
                this.RemovePrefix();
                this.AddPrefix(currentPrefix);
                this.currentFlowPrefix = currentPrefix;
            }
        }

        private void AddPrefix(string prefix)
        {
            if (string.IsNullOrWhiteSpace(prefix)) return;
            FlowPrefixData prefixData = new FlowPrefixData() { FlowId = this.Id, Prefix = prefix };
            prefixOrm.Store(prefixData);
        }

        private void RemovePrefix()
        {
            prefixOrm.Delete(this.Id);
        }

        /// <summary>
        /// Removes no longer used output connections from a step.
        /// </summary>
        internal void StepDataChanged(string flowStepId)
        {
            FlowStep changedStep = GetStepById(flowStepId);

            // An unknown step id throws instead of being ignored.
            if (changedStep == null)
                throw new InvalidOperationException("Flow step id not found.");

            string[] outcomes = (changedStep.OutcomeScenarios ?? new OutcomeScenarioData[0])
                .Select(osd => osd.ExitPointName)
                .ToArray();

            // Check current outbound connections for outcome going away.
            var outbound = GetOutboundConnectionsFromStep(changedStep);
            foreach (var conn in outbound)
            {
                // Drops links whose outcome the step no longer declares.
                if (!outcomes.Contains(conn.FromOutcomeName))
                {
                    this.RemoveStepConnection(conn);
                }
            }

            this.ClearCache();
        }

        #region Validation



        /// <summary>
        /// This method handles calling all of the validation rules that are required
        /// for the flow component.
        /// </summary>
        /// <returns>
        /// An array of validation issues.  This will have length 0 if no validation
        /// issues are found.
        /// </returns>
        private ValidationIssue[] ValidateFlow()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (this.GetFlowBehavior() != null)
            {
                var ret = this.GetFlowBehavior().RunFlowValidation(this);
                if (ret != null)
                {
                    issues.AddRange(ret);
                }
            }

            // Validation also changes the flow: it can add or remove end steps to match the
            // behavior.
            this.CheckEndSteps();

            this.CheckForTemplateChanges(issues);

            issues.AddRange(UrlValidationRules.RunPartialUrlRule(this.ServiceUrl));
            issues.AddRange(UrlValidationRules.RunUniqueUrlRule(this.ServiceUrl, this.Id));
            issues.AddRange(UrlValidationRules.RunEmptyPartialUrlRule(this.ServiceUrl, this.ServiceReferenceType));

            return issues.ToArray();
        }

        /// <summary>
        /// This method checks to see if the flow has a designated template and then checks to see if the
        /// template has been updated since. If this is the case, this method they method adds a warning issue.
        /// </summary>
        /// <param name="validationIssues">
        /// The list of validation issues to check and possibly add to.
        /// </param>
        private void CheckForTemplateChanges(List<ValidationIssue> validationIssues)
        {
            if (this.Source != null && !String.IsNullOrEmpty(this.Source.FromTemplateId))
            {
                // This single template id is never compared for updates.
                if (!"b2b62718-b059-4da0-ab60-4d8399b30527".Equals(this.Source.FromTemplateId))
                {
                    var templateData = ConfigurationStorageService.GetInternal(new SystemUserContext(), this.Source.FromTemplateId);
                    // Warns when the template was saved after this flow was last changed.
                    if (templateData != null && templateData.ModifiedDate > this.Source.ModifiedDate)
                    {
                        validationIssues.Add(new ValidationIssue(this, 
                            "The Template from which this Flow was created has been modified. Please review for updates/changes.",
                            "The Template from which this Flow was created has been modified. Please review for updates/changes.",
                            BreakLevel.Warning));
                    }
                }
            }
        }

        /// <summary>
        /// This method will ensure that the stoppage step exists for this behavior and will clear the
        /// others out if they have a valid connection to the output.
        /// </summary>
        private void CheckEndSteps()
        {
            IFlowBehavior flowBehavior = this.GetFlowBehavior();
            if (flowBehavior == null)
            {
                return;
            }

            if (flowBehavior.ConstrainFlowOutputs)
            {
                if (flowBehavior.GetDefaultOutputs(this) != null)
                {
                    var endSteps = this.GetStepsOfType(typeof(EndStep));
                    // New end steps are stacked in a column at x 600, 100 units apart. The y value
                    // moves on for every expected output, whether or not a step had to be created
                    // for it.
                    var lastY = 100;
                    foreach (var behaviorOutput in flowBehavior.GetDefaultOutputs(this))
                    {
                        // If the step lookup returns null, no end steps are created.
                        if (endSteps != null)
                        {
                            var actual = endSteps.FirstOrDefault((esw) => ((EndStep)esw.WrappedStep).OutcomeName == behaviorOutput.ExitPointName);

                            if (actual == null)
                            {
                                actual = new FlowStep(new EndStep(behaviorOutput.ExitPointName))
                                {
                                    X = 600,
                                    Y = lastY
                                };
                                actual.Name = behaviorOutput.ExitPointName;
                                this.AddStep(actual);
                            }
                            lastY += 100;
                        }
                    }
                    if (endSteps != null)
                    {
                        // End steps whose outcome the behavior does not declare are removed.
                        Array.ForEach(endSteps.Where(es => !flowBehavior.GetDefaultOutputs(this).Any(oc => ((EndStep)es.WrappedStep).OutcomeName == oc.ExitPointName))
                            .ToArray(),
                            es => this.RemoveStep(es));
                    }
                }
            }
        }
        #endregion Validation

        /// <summary>
        /// Gets the outcome scenarios from all of stop steps based off of the flow behavior
        /// (and its given rules like isEnabled, etc.)
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> stopSteps = new List<OutcomeScenarioData>();
                FlowStep[] stops = this.GetStepsOfType(typeof(StepImplementations.EndStep));

                foreach (FlowStep stopStep in stops)
                {
                    stopSteps.Add(((StepImplementations.EndStep)stopStep.WrappedStep).FlowEndOutcomeScenario);
                }
                // The behavior decides the final outcome list from the end steps' own scenarios;
                // null scenarios are left out.
                return this.GetFlowBehavior().GetDeclaredFlowOutputs(this, stopSteps.Where(os => os != null).ToArray());
            }
        }

        /// <summary>
        /// Gets the flow constant's datatype for the flow being manipulated.
        /// </summary>
        protected override DecisionsType FlowConstantDataType
        {
            get { return (QuameVex)typeof(FlowConstantData); }
        }

        #region Annotations methods
        /// <summary>
        /// Gets all of the annotations that are available in this instance.  An Annotation
        /// is something put on the flow designer, but not used by the flow engine.  It is
        /// used as explanation tooltips.
        /// </summary>
        public FlowAnnotation[] Annotations
        {
            get
            {
                return this.annotations ?? new FlowAnnotation[0];
            }
        }

        /// <summary>
        /// Called when annotation is added.
        /// </summary>
        public event FlowAnnotationEventHandler FlowAnnotationAdded;

        /// <summary>
        /// Called when annotation is updated.
        /// </summary>
		public event FlowAnnotationEventHandler FlowAnnotationUpdated;

        /// <summary>
        /// Called when annotation is removed.
        /// </summary>
		public event FlowAnnotationEventHandler FlowAnnotationRemoved;

        /// <summary>
        /// Calls FlowAnnotationAdded.
        /// </summary>
        private void OnFlowAnnotationAdded(FlowAnnotation annotation)
        {
            if (this.FlowAnnotationAdded != null)
            {
                this.FlowAnnotationAdded.Invoke(this,
                    new FlowAnnotationEventArgs(this, annotation));
            }
        }

        /// <summary>
        /// Calls FlowAnnotationUpdated.
        /// </summary>
        private void OnFlowAnnotationUpdated(FlowAnnotation annotation)
        {
            if (this.FlowAnnotationUpdated != null)
            {
                this.FlowAnnotationUpdated.Invoke(this,
                    new FlowAnnotationEventArgs(this, annotation));
            }
        }

        /// <summary>
        /// Calls FlowAnnotationRemoved.
        /// </summary>
        private void OnFlowAnnotationRemoved(FlowAnnotation annotation)
        {
            if (this.FlowAnnotationRemoved != null)
            {
                this.FlowAnnotationRemoved.Invoke(this,
                    new FlowAnnotationEventArgs(this, annotation));
            }
        }

        /// <summary>
        /// Updates the annotations with the annotations on the provided list.
        /// </summary>
        public void UpdateAnnotations(FlowAnnotation[] newOrUpdated, string[] toDelete)
        {
            List<FlowAnnotation> newAnnotations = new List<FlowAnnotation>(this.annotations ?? new FlowAnnotation[] { });
            List<FlowAnnotation> added = new List<FlowAnnotation>();
            List<FlowAnnotation> updated = new List<FlowAnnotation>();
            List<FlowAnnotation> deleted = new List<FlowAnnotation>();

            foreach (string annotationId in toDelete ?? new string[] { })
            {
                // Deletions run before additions, so one call can replace an annotation that has
                // the same id.
                var toRemove = newAnnotations.FirstOrDefault((a) => a != null && a.Id == annotationId);
                if (toRemove != null)
                {
                    toRemove.PropertyChanged -= this.OnAnnotationPropertyChanged;
                    newAnnotations.Remove(toRemove);
                    deleted.Add(toRemove);
                }
            }

            foreach (FlowAnnotation annotation in newOrUpdated ?? new FlowAnnotation[] { })
            {
                if (annotation != null)
                {
                    var preexisting = newAnnotations.FirstOrDefault((a) => a != null && a.Id == annotation.Id);
                    if (preexisting != null)
                    {
                        // Updateable annotations are changed in place and do not raise the updated
                        // event from here; any other annotation is replaced by the new object.
                        if (preexisting is IUpdateableAnnotation)
                        {
                            ((IUpdateableAnnotation)preexisting).Update(annotation);
                        }
                        else
                        {
                            preexisting.PropertyChanged -= this.OnAnnotationPropertyChanged;
                            newAnnotations.Remove(preexisting);
                            newAnnotations.Add(annotation);
                            annotation.PropertyChanged += this.OnAnnotationPropertyChanged;
                            updated.Add(annotation);
                        }
                    }
                    else
                    {
                        newAnnotations.Add(annotation);
                        annotation.PropertyChanged += this.OnAnnotationPropertyChanged;
                        added.Add(annotation);
                    }
                }
            }

            // The array is stored before any events are raised, so handlers see the final list.
            this.annotations = newAnnotations.ToArray();

            foreach (var annotation in deleted)
            {
                this.OnFlowAnnotationRemoved(annotation);
            }
            foreach (var annotation in added)
            {
                this.OnFlowAnnotationAdded(annotation);
            }
            foreach (var annotation in updated)
            {
                this.OnFlowAnnotationUpdated(annotation);
            }
        }

        /// <summary>
        /// When the property is changed, the event is invoked.
        /// </summary>
        private void OnAnnotationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var flowAnnotation = sender as FlowAnnotation;
            if (flowAnnotation != null)
            {
                this.OnFlowAnnotationUpdated(flowAnnotation);
            }
        }
        #endregion
    }
}
