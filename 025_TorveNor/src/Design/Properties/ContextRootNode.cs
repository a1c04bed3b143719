/*
 * Tree root with the fixed name "[ROOT]" and Index 0, plus a flag that says whether editing may be
 * cancelled; the parameterless form sets this flag to false.
 */
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    [DataContract()]
    public sealed class ContextRootNode : ContextNode
    {
        [DataMember()]
        public bool CanCancel { get; set; }
        public ContextRootNode() : this(false)
        {
        }
        internal ContextRootNode(bool canCancel) : base("[ROOT]", 0)
        {
            this.CanCancel = canCancel;
        }
    }
}
