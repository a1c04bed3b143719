/*
 * Serializable result record with an error flag and its messages, string arrays for converted
 * flows, forms, rules and steps, and the new project's id.
 */
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    [DataContract]
    public class ConversionResult
    {
        [DataMember]
        public bool ErrorsOccured { get; set; }
        [DataMember]
        public string[] Errors { get; set; }

        [DataMember]
        public string[] ConvertedFlows { get; set; }

        [DataMember]
        public string[] ConvertedForms { get; set; }

        [DataMember]
        public string[] ConvertedRules { get; set; }

        [DataMember]
        public string[] ConvertedSteps { get; set; }

        [DataMember]
        public string NewProjectId { get; set; }
    }
}
