/*
 * Defines an abstract base for flow execution state instructions that serializes as a data
 * contract and carries a timestamp, a processing flag, user-facing text, tracking ids, portal
 * setup info and optional flow outputs. The KnownType list names the concrete subclasses so they
 * survive serialization through a base-typed reference, and GetKnownTypes finds public subtypes by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Ontology;
using TorveNor.Design.Configuration;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design.Flow.Service.Tracking;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// DataContractSerializer only accepts derived types declared as known, so a new subclass
    /// missing from this list fails to deserialize where the base type is expected.
    /// </summary>
    [DataContract]
    [Writable]
    [KnownType(typeof(CustomFormInstruction))]
    [KnownType(typeof(FlowRunningAsyncInstruction))]
    [KnownType(typeof(NextFormInSessionInstruction))]
    [KnownType(typeof(ExceptionResultInstruction))]
    [KnownType(typeof(CloseFormSessionInstruction))]
    [KnownType(typeof(SuggestNextFormInSessionInstruction))]
    [KnownType(typeof(FlowCompletedInstruction))]
    [KnownType(typeof(FlowPausedInstructions))]
    [KnownType(typeof(EndFormInstruction))]
    [KnownType(typeof(DuplicateFormRunInstruction))]
    [KnownType(typeof(BaseFormInSessionInstruction))]
    [KnownType(typeof(FlowParametersRequiredInstruction))]
    [KnownType(typeof(ViewOnlyFormInstruction))]
    [KnownType(typeof(StandAloneFormInstruction))]
    [KnownType(typeof(ReadOnlyFormInstruction))]
    public abstract class FlowExecutionStateInstruction
    {

        #region Constructors

        protected FlowExecutionStateInstruction()
        {
        }

        /// <summary>
        /// Only FlowTrackingId is set here; the chained constructor is empty, and field
        /// initializers still run first.
        /// </summary>
        protected FlowExecutionStateInstruction(String flowTrackingId)
            : this()
        {
            FlowTrackingId = flowTrackingId;
        }


        [DataMember]
        [WritableValue]
        public DateTime InstructionDateTime
        {
            get { return _instructionDateTime; }
            set { _instructionDateTime = value; }
        }
        /// <summary>
        /// The timestamp is taken at construction, but DataContractSerializer skips constructors
        /// and initializers on deserialization, so a read instance keeps the serialized value.
        /// </summary>
        DateTime _instructionDateTime = DateUtilities.Now();

        [DataMember]
        [WritableValue]
        public bool BeingProcessed
        {
            get { return _beingProcessed; }
            set { _beingProcessed = value; }
        }
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        bool _beingProcessed;



        #endregion

        [DataMember]
        [WritableValue]
        public string InstructionForUser {get;set;}

        [DataMember]
        [WritableValue]
        public string TopFlowTrackingId{ get; set; }

        [DataMember]
        [WritableValue]
        public string FlowTrackingId { get; set; }

        public static IEnumerable<Type> GetKnownTypes()
        {
            // Includes abstract types, so intermediate bases also appear; private types are
            // excluded.
            return TypeUtilities.FindAllPublicTypes(typeof(FlowExecutionStateInstruction), includeAbstractTypes: true, includePrivateTypes: false);
        }

		[WritableValue]
        [DataMember]
        public BasicPortalSetupInfo SetupInfo
        {
            get { return _setupInfo; }
            set { _setupInfo = value; }
        }
        BasicPortalSetupInfo _setupInfo;
		
		/// <summary>
        /// (Optional). If set, these flow outputs will be included in the instruction, and therefore will be accessible to 
        /// the external caller/UI Rendering, to populate the UI.
        /// 
        /// These will not be used in the module internal process.
        /// </summary>
        [WritableValue]
        [DataMember]
        public DataPair[] FlowOutputs { get; set; }
	
        
    }
}
