/*
 * Request for CreateLevelRule: the editing context holding the chain, a path that must be
 * non-empty, the level id and number, and the folder that receives the new rule registration.
 */
namespace TorveNor.ServiceLayer.Services.Approvals
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class CreateLevelRuleDto
    {
        [DataMember]
        public string EditingContext { get; set; }

        [DataMember]
        public string[] Path { get; set; }

        [DataMember]
        public string LevelId { get; set; }

        [DataMember]
        public int Level { get; set; }

        [DataMember]
        public string FolderId { get; set; }
    }
}
