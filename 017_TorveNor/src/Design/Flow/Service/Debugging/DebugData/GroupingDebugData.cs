/*
 * Groups related debug nodes under one tree node named after its first child, which a factory
 * builds with the group as parent. While exactly one child exists, the group forwards actions,
 * description and short name to it. NodeType always follows the first child. Adding a child marks
 * it as not loaded in the client and raises a change notification for EventCount.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public sealed class GroupingDebugData : AbstractDebugData
    {
        public GroupingDebugData(AbstractDebugData parent, string entityId, Func<GroupingDebugData, AbstractDebugData> firstChild, DateTime? start = null, string id = null)
            : base(string.Empty, entityId, parent, start, id)
        {
            // The factory receives the group itself, so the child can be created with the group as
            // its parent before the group's name is known.
            var child = firstChild(this);
            this.Name = child.Name;
            this.AddChild(child);
        }

        public override T GetFirstChild<T>()
        {
            return (this.Children ?? new AbstractDebugEntity[0])
                .OfType<T>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Indexes the first child, which the constructor always adds.
        /// </summary>
        public override DebugTreeNodeType NodeType => ((AbstractDebugData)this.Children[0]).NodeType;

        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            if (this.Children.Length == 1)
                return this.Children[0].GetEntityActions(userContext, types);
            return new BaseActionType[0];
        }

        public override string GetEntityDescription()
        {
            if (this.Children.Length == 1)
                return this.Children[0].GetEntityDescription();
            return string.Empty;
        }

        public override string GetEntityShortName()
        {
            if (this.Children.Length == 1)
                return this.Children[0].GetEntityShortName();
            return string.Empty;
        }

        public override string GetInfo()
        {
            // Info is forwarded only when there is a single child and a single event.
            if (this.EventCount == 1 && this.Children.Length == 1)
                return ((AbstractDebugData)this.Children[0]).GetInfo();

            return string.Empty;
        }

        public override bool IsGroup => true;

        internal override void AddChild(AbstractDebugEntity child)
        {
            if (child is AbstractDebugData)
                ((AbstractDebugData)child).LoadedInClient = false;

            // Once more than four children exist, for example when the sixth is added,
            // StoreExtraData is turned off. The child is then dropped without being added and
            // without raising the EventCount change.
            if (this.ChildrenCount > 4)
            {
                this.StoreExtraData = false;

                if (!this.StoreExtraData)
                    return;
            }

            base.AddChild(child);

            this.InvokePropertyChanged(nameof(this.EventCount));
        }
    }
}
