/*
 * Returns dependency information to the designer after a save; the rule-specific subtype adds
 * similar rules.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.EntityDetails;

namespace TorveNor.Design
{
    [DataContract]
    [KnownType(typeof(RuleSaveDesignerInfo))]
    public class SaveDesignerInfo
    {
        [DataMember]
        public bool HasDependencyThresholdExceeded
        {
            // Computed on every read from DesignerSettings, so the empty setter discards
            // deserialized values; with a threshold of 10, eleven dependencies give true and ten
            // give false.
            get { return DependenciesNumber > DesignerSettings.Instance.ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows; }
            set { }
        }

        /// <summary>
        /// Indicates number of rules / flows linked to current element. Can be used to notify user before
        /// applying changes.
        /// </summary>
        [DataMember]
        public int DependenciesNumber { get; set; }

        [DataMember]
        public int NumberOfDependenciesToFix { get; set; }

        [DataMember]
        public EntityHeaderDto[] BrokenDependencies { get; set; } = Array.Empty<EntityHeaderDto>();
    }

    [DataContract]
    public class RuleSaveDesignerInfo : SaveDesignerInfo
    {
        [DataMember]
        public EntityHeaderDto[] SimilarRules { get; set; }
    }
}
