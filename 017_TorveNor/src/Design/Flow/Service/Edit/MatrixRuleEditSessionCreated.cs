/*
 * Data contracts that describe a matrix rule edit session for clients, plus a wrapper that exposes
 * one matrix intersection as a flow step. The session types carry the ids of the session and of
 * the left and top flows, grid cells keyed by a left and a top node id, and display data for
 * prompts, samples and headers. The wrapper lets mapping code read and set the intersection's
 * single input mapping and revalidates the intersection after each set. Most of the wrapper's
 * other flow-step members return null.
 */
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Flow.RuleAction;

namespace TorveNor.Design.Flow.Service.Edit
{
	[DataContract]
    public class MatrixRuleEditSession : MatrixRuleInformation
	{
		#region Data Members

		[DataMember]
		public string SessionId { get; set; }

		[DataMember]
		public string LeftFlowSessionId { get; set; }

		[DataMember]
		public string TopFlowSessionId { get; set; }

		[DataMember]
		public RuleActionTypeInfo[] ActionTypes { get; set; }

		#endregion
	}

	/// <summary>
	/// One cell of the matrix, found by the ids of its left and top nodes, with its display text,
	/// the name of its mapping type, its actions and its validation issues.
	/// </summary>
	[DataContract]
	public sealed class MatrixIntersectionInfo
	{
		#region Data Members

		[DataMember]
		public string LeftNodeId { get; set; }

		[DataMember]
		public string TopNodeId { get; set; }

		[DataMember]
		public string DisplayValue { get; set; }

		[DataMember]
		public string MappingType { get; set; }

		[DataMember]
		public RuleActionDisplayData[] Actions { get; set; }

		[DataMember]
		public ValidationIssue[] ValidationIssues { get; set; }

		[DataMember]
		public bool AllowActions { get; set; }

		#endregion
	}

	/// <summary>
	/// Full payload for a new session: the base session fields plus prompt, sample and header
	/// display data, the entities of both flows, every cell and the designer features to show.
	/// </summary>
	[DataContract]
	public sealed class MatrixRuleEditSessionCreated : MatrixRuleEditSession
	{
		#region Data Members

		[DataMember]
		public DesignerPromptDisplayData PromptDisplayData { get; set; }

		[DataMember]
		public SampleDisplayData SampleDisplayData { get; set; }

		[DataMember]
		public DesignerHeaderDisplayData HeaderDisplayData { get; set; }

		[DataMember]
		public DataPair[] LeftFlowEntities { get; set; }

		[DataMember]
		public DataPair[] TopFlowEntities { get; set; }

		[DataMember]
		public MatrixIntersectionInfo[] Intersections { get; set; }

		[DataMember]
		public MatrixRuleDesignerFeature[] VisibleFeatures { get; set; }

		[DataMember]
		public bool CanLoadSampleSet { get; set; }

		#endregion
	}

	/// <summary>
	/// Stand-alone set of session data without ids, header data or features; it holds only the
	/// prompt, the sample, the entities of both flows and the cells.
	/// </summary>
	[DataContract]
	public sealed class MatrixRuleSessionData
	{
		#region Data Members

		[DataMember]
		public DesignerPromptDisplayData PromptDisplayData { get; set; }

		[DataMember]
		public SampleDisplayData SampleDisplayData { get; set; }

		[DataMember]
		public DataPair[] LeftFlowEntities { get; set; }

		[DataMember]
		public DataPair[] TopFlowEntities { get; set; }

		[DataMember]
		public MatrixIntersectionInfo[] Intersections { get; set; }

		#endregion
	}

    /// <summary>
    /// Adapts one intersection to IFlowStepWrapper; its input data and step data descriptions come
    /// from the whole rule.
    /// </summary>
    public class MatrixIntersectionWrapper : IFlowStepWrapper, INotifyPropertyChanged
    {
        #region Privates

        private MatrixRule rule;
        private MatrixIntersection intersection;

        #endregion

        #region Constructor

        public MatrixIntersectionWrapper(MatrixRule rule, MatrixIntersection intersection)
        {
            this.rule = rule;
            this.intersection = intersection;
        }

        #endregion

        #region Properties

        public MatrixRule Rule
        {
            get { return rule; }
        }

        public DataDescription[] InputData
        {
            get { return rule.InputData; }
        }

        public IInputMapping[] InputMapping
        {
            get
            {
                // A cell holds at most one mapping, so the array has zero or one element.
                if (this.intersection.Mapping == null)
                    return new IInputMapping[0];

                return new IInputMapping[] { this.intersection.Mapping };
            }
            set
            {
                // Only the first element is kept, and an empty array sets the mapping to null; the
                // intersection is then validated against the rule.
                this.intersection.Mapping = value.FirstOrDefault();
                intersection.Validate(rule, true);
            }
        }

        #endregion

        #region Event Handlers

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IFlowStepWrapper Implementation

        /// <summary>
        /// A cell exposes no inner step, outcomes or output mappings, so these members return null
        /// and the output mapping setter discards its value.
        /// </summary>
        public AbstractFlowStep InnerStep
        {
            get { return null; }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get { return null; }
        }

        public IOutputMapping[] OutputMapping
        {
            get { return null; }
            set { }
        }

        public DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            return null;
        }

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            return null;
        }

        public DataDescription[] GetDataDescriptionsForStep(Utilities.Data.DataDescriptionType dataDescriptionType)
        {
            return this.rule.GetDataDescriptionsForStep(dataDescriptionType);
        }

        public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            return null;
        }

        #endregion
    }
}
