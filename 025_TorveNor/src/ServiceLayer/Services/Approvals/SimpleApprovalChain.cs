/*
 * Provides a concrete approval chain that adds no members to its base, and marks it for data
 * contract serialization, as writable, and for editing with the default:approvalChain property
 * editor.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [PropertyEditor("default:approvalChain")]
    [DataContract]
    [Writable]
    public class SimpleApprovalChain : ApprovalChain
    {
        public SimpleApprovalChain() : base() { }
    }
}
