/*
 * Concrete approval chain with no members of its own, marked for the approval chain editor, data
 * contract serialization and writing.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [PropertyEditor("default:approvalChain")]
    [DataContract]
    [Writable]
    public class SimpleApprovalChain : ApprovalChain
    {
    }
}
