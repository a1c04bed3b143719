/*
 * Holds the stored settings for an external form step: outcomes, service name, initial input data,
 * form URL and two flags, persisted through the ORM and writable-value attributes. Outcomes and
 * initial input data are held as typed arrays, while outcomeData and inputData are the byte-array
 * fields marked for storage; no code in this class converts between them. The IReadComplete and
 * IBeforeWrite callbacks forward to AfterRead and BeforeSave, which only call the base class.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps
{
    [DataContract]
    [ORMEntity("custom_form_step_definition", OldNameWasDefault = true)]
    [Writable()]
    [ServiceLayer.Utilities.Exportable]
    public class DefinedCustomFormStepDefinition : AbstractFolderEntity, IReadComplete, IBeforeWrite
    {
        [WritableValue()]
        [ORMPrimaryKeyField()]
        string id;
        [WritableValue()]
        [ORMField()]
        byte[] outcomeData;
        /// <summary>
        /// Starts as an empty array, so Outcomes returns an empty array rather than null until a
        /// caller assigns null; unlike outcomeData, this field has no ORM or writable attribute.
        /// </summary>
        DefaultCustomFormStepOutcome[] outcomes = new DefaultCustomFormStepOutcome[0];

		[WritableValue()]
		[ORMField()]
        string serviceName;
        [WritableValue()]
        [ORMField()]
        byte[] inputData;
        /// <summary>
        /// Starts as an empty array, so InitialInputData is non-null until a caller assigns null;
        /// like outcomes, it is not itself marked for storage.
        /// </summary>
        FlowInputDataDescription[] initialInputData = new FlowInputDataDescription[0];
        [WritableValue()]
        [ORMField()]
        bool additionalInputDataAllowed = false;

        [WritableValue()]
        [ORMField()]
        string formUrl;
        [WritableValue()]
        [ORMField()]
        bool urlAdjustableAtRuntime = false;

        [PropertyClassification("Outcome Data")]
        [DataMember()]
        public DefaultCustomFormStepOutcome[] Outcomes
        {
            get { return outcomes; }
            set { outcomes = value; }
        }

		[PropertyClassification("Service Info")]
		[DataMember()]
		public string ServiceName
		{
			get { return serviceName; }
			set { serviceName = value; }
		}

        [PropertyClassification("Input Data")]
        [DataMember()]
        [LinkArrayEditor(ArraySortOrder.None)]
        public FlowInputDataDescription[] InitialInputData
        {
            get { return initialInputData; }
            set { initialInputData = value; }
        }

        [PropertyClassification("Input Data")]
        [DataMember()]
        public bool AdditionalInputDataAllowed
        {
            get { return additionalInputDataAllowed; }
            set { additionalInputDataAllowed = value; }
        }

        [DataMember()]
        [PropertyHidden()]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [PropertyClassification("Form URL")]
        [DataMember()]
        public string FormUrl
        {
            get { return formUrl; }
            set { formUrl = value; }
        }

        [PropertyClassification("Form URL")]
        [DataMember()]
        public bool UrlAdjustableAtRuntime
        {
            get { return urlAdjustableAtRuntime; }
            set { urlAdjustableAtRuntime = value; }
        }

		[DataMember()]
        [PropertyClassification("External Form Name")]
        public override string EntityName
        {
            // Overridden only to attach DataMember and the External Form Name classification; the
            // value itself lives in the base class.
            get { return base.EntityName; }
            set { base.EntityName = value; }
        }

        /// <summary>
        /// Hidden from the property editor; reads and writes pass straight through to the base
        /// class.
        /// </summary>
        [PropertyHidden()]
        public override string EntityDescription
        {
            get { return base.EntityDescription; }
            set { base.EntityDescription = value; }
        }

        public void EnsureService()
        {
        }

        public override void AfterRead()
        {
            base.AfterRead();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
        }

        /// <summary>
        /// Storage callback for a completed read; it routes to AfterRead, so both hook paths run
        /// the same logic.
        /// </summary>
        public void ReadComplete()
        {
            AfterRead();
        }
        /// <summary>
        /// Storage callback before a write; it routes to BeforeSave, so any override of BeforeSave
        /// also runs on this path.
        /// </summary>
        public void BeforeWrite()
        {
            BeforeSave();
        }

        /// <summary>
        /// Adds no actions of its own and returns whatever the base class offers.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return base.GetActions(userContext, types);
        }
    }
}
