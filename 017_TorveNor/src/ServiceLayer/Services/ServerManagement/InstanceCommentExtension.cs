/*
 * Extension data attached to Comment entities that records an instance status, how long the
 * operation took, and who started it. The private fields carry the persistence attributes, the
 * public properties carry the serialization attributes, and users cannot set the extension
 * directly.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    [ExtensionForType(typeof(Comment.Comment))]
    [Writable]
    [Exportable]
    public class InstanceCommentExtension : AbstractEntityExtensionData
    {

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        InstanceStatus status;
        [DataMember]
        public InstanceStatus Status { get => status; set => status = value; }
        public InstanceCommentExtension()
        {
        }

        public InstanceCommentExtension(InstanceStatus status)
        {
            this.Status = status;
        }

        /// <summary>
        /// Returning false marks this extension as not user-settable.
        /// </summary>
        public override bool IsUserSettable => false;

        [WritableValue]
        [ORMField]
        long timeElapsed;

        [DataMember]
        public TimeSpan TimeElapsed { get => new TimeSpan(timeElapsed); set { timeElapsed = value.Ticks; } }

        [WritableValue]
        [ORMField]
        string initiatedBy;

        [DataMember]
        public string InitiatedBy { get => initiatedBy; set => initiatedBy = value; }
    }
}
