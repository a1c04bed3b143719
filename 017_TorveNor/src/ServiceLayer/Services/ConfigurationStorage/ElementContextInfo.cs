using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// What the create-element dialog edits before an element is created: where it goes, what it
    /// is, its name, and what it is based on (a template or a behavior). A preselected template or
    /// behavior decides the starting BasedOn. The flow options (intent, data, tracking) apply only
    /// to flows.
    /// </summary>
    [DataContract]
    public class ElementContextInfo
    {
        public ElementContextInfo()
        {
        }

        public ElementContextInfo(string folderId, ElementType elementType, string templateId, string behaviorType, string subElementType, string name)
        {
            this.FolderId = folderId;
            this.ElementType = elementType;
            this.TemplateId = templateId;
            this.BehaviorType = behaviorType;
            this.SubElementType = subElementType;
            this.Name = name;
            this.BasedOn = string.IsNullOrEmpty(templateId) && !string.IsNullOrEmpty(behaviorType) ? CreateElementBasedOn.Behavior : CreateElementBasedOn.Template;
        }

        [DataMember]
        [PropertyHidden]
        public string FolderId { get; set; }

        [DataMember]
        [PropertyHidden]
        public ElementType ElementType { get; set; }

        [DataMember]
        [PropertyHidden]
        public string SubElementType { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public CreateElementBasedOn BasedOn { get; set; }

        [DataMember]
        public string TemplateId { get; set; }

        [DataMember]
        public string BehaviorType { get; set; }

        /// <summary>
        /// Set when the dialog must not offer the choice between template and behavior.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool HideBasedOnOptions { get; set; }

        [DataMember]
        public bool ShowIntent { get; set; }

        [DataMember]
        public bool ShowData { get; set; }

        [DataMember]
        public FlowInputDataDescription[] FlowInputs { get; set; }

        [DataMember]
        public bool ShowTracking { get; set; }

        [DataMember]
        public bool SetupReportingOnFlowExecution { get; set; }

        [DataMember]
        public string StoreFlowExecutionsInFolderId { get; set; }

        [DataMember]
        public string Prefix { get; set; }
    }
}
