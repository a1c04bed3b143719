/*
 * Stores runtime data for one step of a flow run and wraps values for typed editing.
 * RunningFlowStepEditHelper closes RunningFlowStepEditHolder<T> over a Type known only at run
 * time. RunningStepData keeps the step's tracking IDs, its start state, its result and its custom
 * data. Its WritableValue fields are persisted, while Read and Save carry the custom data together
 * with its full type name. The flow and step objects are looked up lazily and cached until
 * DataCaches.UnloadedAssemblyCount changes. After a read, ReadComplete arms a one-time refetch of
 * ORM entities held in StepStartData.
 */
using System;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;

using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design;
using TorveNor.Data.Caching;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A holder for the value we display to edit a flow step's value.
    /// </summary>
    public class RunningFlowStepEditHolder<T> : IRunningFlowStepEditHolder
    {
        /// <summary>
        /// Set only through SetValueAndName, together with Value.
        /// </summary>
        String name;

        public String GetName()
        {
            return name;
        }

        public object GetValue()
        {
            return Value;
        }

        public void SetValueAndName(String name, object value)
        {
            this.name = name;
            // The cast throws if value is not a T, and it also throws if value is null while T is
            // a value type.
            this.Value = (T) value;
        }

        /// <summary>
        /// The value the user can edit.
        /// </summary>
        public T Value { get; set; }
    }

    public class RunningFlowStepEditHelper
    {
        /// <summary>
        /// Boxes up an object so that it can be used as an edit holder or a read-only holder.
        /// The type of the object is used to generate the entity body that the user will see.
        /// </summary>
        /// <param name="t">The type of the object for the entity body.</param>
        /// <param name="name">The property name for the entity.</param>
        /// <param name="o">The object that will be boxed in a holder and given to a user.</param>
        public static IRunningFlowStepEditHolder GetHolder(Type t, String name, object o)
        {
            // For example, t = typeof(int) yields a RunningFlowStepEditHolder<int>. The as-cast
            // cannot return null because every closed form of the class implements the interface.
            IRunningFlowStepEditHolder holder = Activator.CreateInstance(typeof(RunningFlowStepEditHolder<>).MakeGenericType(new[] { t })) as IRunningFlowStepEditHolder;
            holder.SetValueAndName(name, o); // dynamically call the this generic function with o cast into the right type.
            return holder;
        }
    }


    /// <summary>
    /// Contains all the information about a particular step in the context of a flow.
    /// </summary>
    [ReflectionSize]
    [Writable]
    public class RunningStepData : IWritable, IComparable<RunningStepData>, IReadComplete
    {
        
        /// <summary>
        /// This is a serialized user ID of the user who started this path of execution.
        /// </summary>
        [WritableValue]
        private string stepInitatedByUserID;

        /// <summary>
        /// Set to true only by the full constructor; the parameterless constructor leaves it false.
        /// </summary>
        [WritableValue]
        internal bool sortBySequence;

        [WritableValue]
        private string flowTrackingID;

        [WritableValue]
        private string stepTrackingID;

        [WritableValue]
        private string flowStepID;

        [WritableValue]
        private FlowStateData flowDataAtStepStart;

        [WritableValue]
        private AbstractResultState result;

        /// <summary>
        /// The initializer runs for both constructors, so every instance starts with the time of
        /// its creation.
        /// </summary>
        [WritableValue]
        private DateTime startDateTime = DateUtilities.Now();

        [WritableValue]
        private DataPair[] stepStartData;

        [WritableValue]
        private object stepCustomData;

        [WritableValue]
        private long stepSequenceId;

        [WritableValue]
        private FlowExecutionStateInstruction instructions;

        [WritableValue]
        private ViewOnlyFormInstruction viewInstructions;

        /// <summary>
        /// The cached flow and step are not sized because they can be found again from
        /// flowTrackingID and flowStepID.
        /// </summary>
        [ExcludeFromSizing]
        private Flow _flow;
        [ExcludeFromSizing]
        private FlowStep _step;
        internal bool excludeFromHistory;

        internal bool wasReadIn;

        [ExcludeFromSizing]
        private AbstractFlowTrackingData _trackingData;

        /// <summary>
        /// Holds the DataCaches.UnloadedAssemblyCount value at the time _flow and _step were
        /// cached. A different current count makes GetFlow and GetFlowStep discard both cached
        /// objects.
        /// </summary>
        private int generation;
        /// <summary>
        /// Set by ReadComplete and cleared by the first StepStartData get, so entities are
        /// refetched at most once per read.
        /// </summary>
        private bool freshCheckNeeded;
        /// <summary>
        /// A single static instance is shared by all RunningStepData objects for the refetches in
        /// CheckFreshness.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();

        public string StepInitiatedByUserID
        {
            get
            {
                return this.stepInitatedByUserID;
            }
        }

        /// <summary>
        /// With no current user context, the ID stays null.
        /// </summary>
        private void SetupStepInitiatedByUserID()
        {
            if (UserContextHolder.GetCurrent() != null)
            {
                this.stepInitatedByUserID = UserContextHolder.GetCurrent().GetAccount().AccountID;
            }
        }

        public RunningStepData()
        { }

        public RunningStepData(Flow flow, FlowStep flowStep, string flowTrackingID, string stepTrackingId, string flowStepId, FlowStateData startData, long sequence, AbstractFlowTrackingData trackingData = null)
            : this()
        {
            _flow = flow;
            _step = flowStep;
            // Records the current count, so the flow and step passed in are dropped as soon as
            // that count changes.
            generation = DataCaches.UnloadedAssemblyCount;


            this.flowTrackingID = flowTrackingID;
            this.stepTrackingID = stepTrackingId;
            this.flowStepID = flowStepId;
            flowDataAtStepStart = startData;
            stepSequenceId = sequence;
            sortBySequence = true;
            this.SetupStepInitiatedByUserID();

            _trackingData = trackingData;
        }

        /// <summary>
        /// Resolves the flow through the FlowId of the tracking data. For example, if the count
        /// moves from 3 to 4, both caches are cleared, the flow is fetched again and generation
        /// becomes 4.
        /// </summary>
        public Flow GetFlow()
        {
            if ( generation != DataCaches.UnloadedAssemblyCount )
            {
                _step = null;
                _flow = null;
            }
            if ( _flow != null )
                return _flow;

            _flow = FlowEngine.GetFlow(FlowEngine.GetFlowTrackingData( flowTrackingID ).FlowId);
            generation = DataCaches.UnloadedAssemblyCount;
            return _flow;
        }

        /// <summary>
        /// onlyIfCached skips the lookup and returns null. That includes the case where a
        /// generation change has just cleared the cache.
        /// </summary>
        public FlowStep GetFlowStep(bool onlyIfCached = false)
        {
            if ( generation != DataCaches.UnloadedAssemblyCount )
            {
                _step = null;
                _flow = null;
            }
            if ( _step != null )
                return _step;
            if ( onlyIfCached )
                return null;
            // GetFlow also stores the new generation, so the step and flow are cached as a
            // matching pair.
            _step = GetFlow().GetStepById( flowStepID );
            generation = DataCaches.UnloadedAssemblyCount;
            return _step; 
        }

        public string StepTrackingId
        {
            get
            {
                return this.stepTrackingID;
            }
        }

        public string FlowTrackingId {
            get
            {
                return flowTrackingID;
            }
            set
            {
                flowTrackingID = value;
            }
        }

        public string FlowStepId
        {
            get
            {
                return this.flowStepID;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                return this.startDateTime;
            }
        }

        public DateTime? EndDateTime
        {
            get
            {
                // Stays null until a result with its ResultDate has been assigned.
                return result == null ? (DateTime?)null : result.ResultDate;
            }
        }

        public long StepSequenceId
        {
            get
            {
                return this.stepSequenceId;
            }
            set
            {
                this.stepSequenceId = value;
            }
        }

        /// <summary>
        /// For example, a start at 10:00 and a result dated 10:05 give five minutes. The property
        /// is null while no result exists.
        /// </summary>
        public TimeSpan? StepRunTime
        {
            get
            {
                if (!this.EndDateTime.HasValue)
                {
                    return null;
                }
                return this.EndDateTime.Value.Subtract(this.StartDateTime);
            }
        }

        public FlowStateData FlowDataAtStepStart
        {
            get
            {
                return this.flowDataAtStepStart;
            }

            internal set
            {
                flowDataAtStepStart = value;
            }
        }

        public AbstractResultState Result
        {
            get
            {
                return this.result;
            }
            // Setting a result calls GetFlowStep, which may load the flow. The start state is
            // dropped only when the step and its wrapped step are both found and the wrapped step
            // is not IKeepStartData. If the step or its wrapped step cannot be found, the start
            // state is kept.
            set
            {
                FlowStep step = this.GetFlowStep();
                if (step == null || step.WrappedStep == null || !(step.WrappedStep is Interface.IKeepStartData))
                {
                    // only compress non link steps...
                    if (step != null && step.WrappedStep != null)
                    {
                        this.flowDataAtStepStart = null;
                    }
                }
                this.result = value;
            }
        }

        /// <summary>
        /// Replaces ORM entities with freshly fetched copies by primary key. Entities without a key
        /// are left as they are, and a fetch that returns null keeps the old object. Arrays are
        /// updated in place, one element at a time.
        /// </summary>
        private void CheckFreshness(DataPair dp)
        {
            if (dp.OutputValue == null)
                return;
            if (dp.OutputValue is BaseORMEntity)
            {
                BaseORMEntity entity = dp.OutputValue as BaseORMEntity;
                if (entity.GetPrimaryKeyValue(false) != null)
                {
                    dp.OutputValue = orm.Fetch(entity.GetType(), entity.GetPrimaryKeyValue(false), false, false) ?? dp.OutputValue;
                }
            }
            else if (dp.OutputValue is Array && dp.OutputValue.GetType().GetElementType().IsSubclassOf(typeof(BaseORMEntity)))
            {
                // this is an array....
                Array arr = (Array) dp.OutputValue;
                for (int i = 0; i < arr.Length; i++)
                {
                    BaseORMEntity entity = (arr.GetValue(i) as BaseORMEntity);
                    if (entity != null && entity.GetPrimaryKeyValue(false) != null)
                    {
                        arr.SetValue(orm.Fetch(entity.GetType(), entity.GetPrimaryKeyValue(false), false, false) ?? entity, i);
                    }
                }
            }
        }

        /// <summary>
        /// This is the criteria that matched up with this Step.
        /// </summary>
        public DataPair[] StepStartData
        {
            get
            {
                // The refresh runs lazily on the first get after ReadComplete, not during the read
                // itself.
                if (stepStartData != null && freshCheckNeeded )
                {
                    freshCheckNeeded = false;
                    foreach (DataPair dp in stepStartData)
                    {
                        if (dp.OutputValue != null)
                        {
                            CheckFreshness(dp);
                        }
                    }
                }

                return this.stepStartData;
            }
            set
            {
                // Assigning new data does not set freshCheckNeeded, so values set here are not
                // refetched.
                this.stepStartData = value;                
            }
        }

        /// <summary>
        /// Stores the data and then adds a delta object holding this step to the top tracking data
        /// of FlowTrackingId. That tracking data must therefore be resolvable when this is called.
        /// </summary>
        public void SetStepCustomData<T>(T data)
            where T : new()
        {
            stepCustomData = data;
            FlowEngine.GetTopFlowTrackingData(FlowTrackingId).AddDeltaObject(new AddRunningStepData()
            {
                ActionFlowTrackingId = flowTrackingID,
                Data = this
            });
        }

        public T GetStepCustomData<T>() where T : new()
        {
            // The cast throws if the stored object is of another type. It also throws for null
            // when T is a value type.
            return (T)stepCustomData;
        }

        public object GetStepCustomDataObject()
        {
            return stepCustomData;
        }


        /// <summary>
        /// This defines the next step that should be run after exiting this step. Could also 'jump back in time' and go
        /// to a previous step.
        /// </summary>
        public FlowExecutionStateInstruction Instructions {
            set { this.instructions = value; }
            get { return this.instructions; }
        }

        /// <summary>
        /// This is the instruction that defines what the view only form is.
        /// </summary>
        public ViewOnlyFormInstruction ViewInstructions
        {
            get
            {
                return this.viewInstructions;
            }
            set
            {
                this.viewInstructions = value;
            }
        }


        public AbstractFlowTrackingData TrackingData
        {
            get
            {
                // Loaded on first access and cached; without a flowTrackingID it returns null.
                if (this._trackingData == null && flowTrackingID != null)
                {
                    this._trackingData = FlowEngine.GetFlowTrackingData(flowTrackingID);
                }
                return this._trackingData;
            }
            set{
                _trackingData = value;
            }
        }

        /// <summary>
        /// Custom data is restored only when both keys are present. The stored full type name is
        /// resolved so the value is read back as its original runtime type. An empty type name or a
        /// type that cannot be found throws LoggedException. wasReadIn is set whether or not custom
        /// data was present.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("stepCustomDataType") && stream.ContainsValue("stepCustomData"))
            {
                var typeFullName = stream.GetValue<String>("stepCustomDataType");
                if (String.IsNullOrEmpty(typeFullName))
                {
                    throw new LoggedException("stepCustomDataType value cannot be null nor empty");
                }

                Type type = TypeUtilities.FindTypeByFullName(typeFullName, true);

                if (type == null)
                {
                    throw new LoggedException(String.Format("step custom data type not found '{0}'", typeFullName));
                }

                stepCustomData = stream.GetValue("stepCustomData", type);
            }
            wasReadIn = true;
        }

        /// <summary>
        /// Writes the type name and the value under the same keys that Read checks. Null custom
        /// data writes neither key, so Read then skips it.
        /// </summary>
        public void Save(WriteStream stream)
        {
            if (stepCustomData != null)
            {
                stream.Add("stepCustomDataType", stepCustomData.GetType().FullName);
                stream.Add("stepCustomData", stepCustomData);
            }

            wasReadIn = true;
        }

        public override string ToString()
        {
            try
            {
                // Any failure along the way falls back to the default type name. That includes a
                // flow or step that cannot be resolved, or a null wrapped step.
                return this.StepSequenceId.ToString() + " " + this.GetFlow().Name + " : " + this.GetFlowStep().Name + "[" + this.GetFlowStep().WrappedStep.ToString() + "]";
            }
            catch
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Orders by sequence alone, so step 3 sorts before step 7.
        /// </summary>
        public int CompareTo(RunningStepData other)
        {
            return this.StepSequenceId.CompareTo(other.StepSequenceId);
        }

        public override bool Equals(object obj)
        {
            // Two instances are equal when their stepTrackingIDs match, including when both are
            // null. Otherwise the comparison falls back to reference equality.
            if (obj is RunningStepData && (obj as RunningStepData).stepTrackingID == this.stepTrackingID)
            {
                return true;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Steps with the same non-empty tracking ID hash alike, in line with Equals. Without an
        /// ID, the identity hash is used.
        /// </summary>
        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(this.stepTrackingID))
            {
                return base.GetHashCode();
            }
            return this.stepTrackingID.GetHashCode();
        }

        /// <summary>
        /// Only flags the step; the entity refetch waits until StepStartData is next read.
        /// </summary>
        public void ReadComplete()
        {
            freshCheckNeeded = true;
        }
    }
}
