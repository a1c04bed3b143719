/*
 * Builds a serializable snapshot of a context provider's tree for the client, and defines the
 * notification sent when a node changes. CreateNode reads the provider recursively through the
 * private constructor: categories become subtrees and properties become leaves with validation,
 * editor settings and values. The notification type merges into any RefreshPropertyGridEvent. It
 * also merges nested delete notifications for the same context so that the shorter path is kept.
 * Squashing is refused for every event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties
{
    [DataContract]
    public sealed class ContextProviderNode
    {
        [DataMember]
        public ContextNode Node { get; set; }

        [DataMember] 
        public DataPair Value { get; set; }

        [DataMember]
        public ContextProviderNode[] Children { get; set; }

        [DataMember] 
        public ValidationIssue[] ValidationIssues { get; set; }

        [DataMember]
        public DataPair[] EditorConfigurationValues { get; set; }

        [DataMember]
        public string EditingContextId { get; set; }
        public ContextProviderNode()
        {
            Value = null;
        }

        /// <summary>
        /// Each category child calls this constructor again with its extended path, so the whole
        /// subtree below path is read. Property children become leaves, and any other node kind is
        /// skipped.
        /// </summary>
        private ContextProviderNode(IContextProvider provider, String[] path, bool? canCancel = null)
            : this()
        {
            ContextNode[] nodes =
                (path == null || path.Length==0) ? 
                provider.GetRootNodes() : 
                provider.GetChildrenNodes(path);

            List<ContextProviderNode> childList = new List<ContextProviderNode>();
            if (nodes != null && nodes.Length != 0) {
                foreach (ContextNode node in nodes)
                {
                    // For example, path ["General"] and a child named "Color" give
                    // ["General","Color"]; a null path is treated as empty.
                    String[] subPath = (path ?? new String[0]).Concat(new[] { node.Name }).ToArray();
                    ContextProviderNode newNode;
                    if (node is ContextCategoryNode)
                    {
                        newNode = new ContextProviderNode(provider, subPath);
                    }
                    else if (node is ContextPropertyNode)
                    {
                        newNode = new ContextProviderNode()
                        {
                            ValidationIssues = provider.GetInvalidReasons(subPath),
                            EditorConfigurationValues = provider.GetEditorConfigurationValue(subPath).ToDataPairArray()
                        };
                        // List properties carry no Value in the snapshot; only their validation
                        // issues and editor configuration are filled in.
                        if (!(node is ContextListPropertyNode))
                        {
                            object value = ContextProviderCheckAndChangeValueHelper.ChangeToClientValue(provider.GetValue(subPath));
                            newNode.Value = new DataPair("value", value);
                        }
                    }
                    else{
                        continue;
                    }

                    // The child's own node replaces the root node that the recursive constructor
                    // set.
                    newNode.Node = node;

                    childList.Add(newNode);
                }
            }
            Children = childList.ToArray();

            // Every instance built here starts with a root node; a null canCancel gives false.
            Node = new ContextRootNode(canCancel.GetValueOrDefault());
        }

        /// <summary>
        /// Creates a node with the information from a context provider.
        /// </summary>
        /// <param name="provider">Provider to take information from</param>
        /// <param name="path">What node to initialize by path</param>
        /// <param name="canCancel">Context provider can cancel</param>
        internal static ContextProviderNode CreateNode(IContextProvider provider, String[] path, bool? canCancel=null)
        {
            if (path == null || path.Length == 0) 
                return new ContextProviderNode(provider, path, canCancel);

            // For a non-empty path, the parent level is built and the child whose name matches the
            // last segment is picked, or null if none matches. For example, ["A","B"] builds ["A"]
            // and looks for "B". On this route canCancel is not used.
            ContextProviderNode parent = new ContextProviderNode(provider, path.Take(path.Length - 1).ToArray());
            return parent.Children.FirstOrDefault(
                n => n.Node.Name == path[path.Length-1]);
        }
    }

    [DataContract]
    public class ContextProviderNodeChangedNotification : IPlatformEvent, ILocalPlatformEvent, IMergeableEvent, ISquashableEvent
    {
        /// <summary>
        /// Context ID
        /// </summary>
        [DataMember]
        public string ContextId { get; set; }

        /// <summary>
        /// Path of node
        /// </summary>
        [DataMember]
        public string[] Path { get; set; }

        /// <summary>
        /// Value of node
        /// </summary>
        [DataMember]
        public DataPair PropertyValue { get; set; }

        /// <summary>
        /// Validation issues for the node
        /// </summary>
        [DataMember]
        public ValidationIssue[] ValidationIssues { get; set; }

        /// <summary>
        /// Event type (nodes were appended, deleted or changed)
        /// </summary>
        [DataMember]
        public ContextProviderEventType NotificationType { get; set; }

        /// <summary>
        /// Node (only if the operation was appending)
        /// </summary>
        [DataMember]
        public ContextNode Node { get; set; }

        /// <summary>
        /// The full node data
        /// </summary>
        [DataMember]
        public ContextProviderNode ProviderNode { get; set; }

        /// <summary>
        /// Any notification can merge into a refresh event. Otherwise both must be deletes for the
        /// same context, with paths of different length where the shorter one is a prefix of the
        /// longer one. For example, ["A"] and ["A","B"] merge, ["A"] and ["B","C"] do not, and
        /// paths of equal length never merge.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            if (ev is RefreshPropertyGridEvent)
            {
                return true;
            }

            ContextProviderNodeChangedNotification notification = ev as ContextProviderNodeChangedNotification;
            if (notification == null)
            {
                return false;
            }
            
            if (NotificationType == ContextProviderEventType.Delete &&
                notification.NotificationType == NotificationType &&
                notification.ContextId == ContextId)
            {
                String[] shorterPath;
                String[] longerPath;
                if (Path.Length < notification.Path.Length)
                {
                    shorterPath = Path;
                    longerPath = notification.Path;
                }
                else if (Path.Length > notification.Path.Length)
                {
                    shorterPath = notification.Path;
                    longerPath = Path;
                }
                else
                {
                   return false;
                }

                for (int i = 0; i < shorterPath.Length; i++)
                {
                    if (shorterPath[i] != longerPath[i])
                        return false;
                }
                
                return true;
            }
            return false;
        }

        public bool CanSquash(ISquashableEvent ev)
        {
            return false;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            if (!CanMergeInto(ev))
                throw new InvalidOperationException("Events can't be merged.");

            if (ev is RefreshPropertyGridEvent)
            {
                return;
            }

            ContextProviderNodeChangedNotification notification = (ContextProviderNodeChangedNotification)ev;
            // The target keeps the shorter path, so the deletion of the ancestor stands for both.
            notification.Path = Path.Length < notification.Path.Length ? Path : notification.Path;
        }

        public void Squash(ISquashableEvent ev)
        {
            
        }
    }
    
}
