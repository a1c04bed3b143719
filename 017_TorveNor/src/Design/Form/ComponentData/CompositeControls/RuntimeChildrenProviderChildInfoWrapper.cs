using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TorveNor.Design.Form.ComponentData.CompositeControls
{
    /// <summary>
    /// This wrapper is used to serialize a RuntimeChildrenProviderChildInfo object into each child that is provided by the 
    /// RuntimeChildrenProvider so that Json serialization knows to maintain reference for the parent and therfore does not
    /// recurse into a parent/child relationship. 
    /// </summary>
    [DataContract]
    public class RuntimeChildrenProviderChildInfoWrapper
    {
        public RuntimeChildrenProviderChildInfoWrapper()
        {
        }

        /// <summary>
        /// The parent is carried as a byte array rather than an object reference, so the children's
        /// serialized form does not link back to the parent graph.
        /// </summary>
        public RuntimeChildrenProviderChildInfoWrapper(RuntimeChildrenProviderChildInfo[] childInfos, byte[] parent)
        {
            this.ChildInfos = childInfos;
            this.Parent = parent;
        }

        [DataMember]
        public RuntimeChildrenProviderChildInfo[] ChildInfos
        {
            get;
            set;
        }

        [DataMember]
        public byte[] Parent
        {
            get;
            set;
        }
    }
}
