/*
 * Abstract, serializable base of the context tree nodes. The KnownType list lets the data-contract
 * serializer accept each concrete node wherever a ContextNode is declared, and CompareTo puts
 * nodes in sort order.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    [DataContract()]
    [KnownType(typeof(ContextCategoryNode))]
    [KnownType(typeof(ContextPropertyNode))]
    [KnownType(typeof(ContextListPropertyNode))]
    [KnownType(typeof(ContextRootNode))]
    public abstract class ContextNode : IComparable
    {
        [DataMember()]
        public string Name { get; set; }
        [DataMember()]
        public int Index { get; set; }
        public ContextNode()
        {
            Name = string.Empty;
        }
        /// <summary>
        /// Null or empty names are rejected with ArgumentNullException.
        /// </summary>
        internal ContextNode(string name, int index)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            Name = name;
            Index = index;
        }

        /// <summary>
        /// Sorts by Index first, then by a culture-sensitive comparison of Name, with null treated
        /// as empty. For example, Index 1 sorts before Index 2, and two nodes at Index 3 named "A"
        /// and "B" give a negative result. Arguments that are not ContextNodes, null included,
        /// compare as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj is ContextNode)
            {
                ContextNode node = obj as ContextNode;
                if(this.Index != node.Index)
                {
                    return this.Index.CompareTo(node.Index);
                }
                else
                {
                    return (Name ?? "").CompareTo(node.Name ?? "");
                }
            }
            return 0;
        }
    }
}
