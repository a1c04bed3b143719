using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// One stored usage: the element in used_by_id uses the entity in uses_id in the given role.
    /// When the used entity is an element registration, its inputs and outcomes at the time of
    /// storing are kept with the usage, so later changes to them can be found.
    /// </summary>
    [ORMEntity("element_registration_usage")]
    [DataContract]
    public class ElementRegistrationUsage : BaseORMEntity
    {
        [ORMPrimaryKeyField("id")]
        private string id;

        [ORMField("used_by_id")]
        private string usedById;

        [ORMField("uses_id")]
        private string usesId;

        [ORMField("uses_type_name")]
        private string usesTypeName;

        [ORMField("usage_role", typeof(EnumFieldConverter))]
        private ElementUsageRole usageRole;

        [ORMField("to_input_data", typeof(ORMWritableFieldConverter))]
        private DataDescription[] toInputData;

        [ORMField("to_outcome_scenarios", typeof(ORMWritableFieldConverter))]
        private OutcomeScenarioData[] toOutcomeScenarios;

        public ElementRegistrationUsage()
        {
        }

        public ElementRegistrationUsage(ElementRegistration usedBy, EntityHeaderData uses, ElementUsageRole role)
        {
            this.id = Guid.NewGuid().ToString();
            this.usedById = usedBy.ComponentRegistrationId;
            this.usesId = uses.Id;
            this.usesTypeName = uses.TypeName;
            this.usageRole = role;

            ElementRegistration usedElement = uses.GetEntity() as ElementRegistration;
            if (usedElement != null)
            {
                this.toInputData = usedElement.InputData;
                this.toOutcomeScenarios = usedElement.OutcomeData;
            }
        }

        [DataMember]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public string UsedById
        {
            get { return usedById; }
            set { usedById = value; }
        }

        [DataMember]
        public string UsesId
        {
            get { return usesId; }
            set { usesId = value; }
        }

        /// <summary>
        /// Full type name of the used entity, to fetch it by UsesId.
        /// </summary>
        [DataMember]
        public string UsesTypeName
        {
            get { return usesTypeName; }
            set { usesTypeName = value; }
        }

        [DataMember]
        public ElementUsageRole UsageRole
        {
            get { return usageRole; }
            set { usageRole = value; }
        }

        [DataMember]
        public DataDescription[] ToInputData
        {
            get { return toInputData; }
            set { toInputData = value; }
        }

        [DataMember]
        public OutcomeScenarioData[] ToOutcomeScenarios
        {
            get { return toOutcomeScenarios; }
            set { toOutcomeScenarios = value; }
        }
    }
}
