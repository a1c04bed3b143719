/*
 * Holds the single root node of the global debug tree and removes its direct children once their
 * cache entries expire. Each added child's id goes into a time-bound cache, and when the cache
 * cleans an item out, its handler finds the matching child and removes it. Removal rebuilds the
 * child list, drops the cached reference and tells clients to remove the node. Clear empties
 * everything at once, and SettingsChanged reapplies the stored timeouts.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public class GlobalDebugEntity : AbstractDebugData
    {
        public const string GLOBAL_DEBUG_ENTITY_ID = "_global_debugger_root_";

        public static readonly GlobalDebugEntity Instance = new GlobalDebugEntity("Global Debugger");

        /// <summary>
        /// Maps each child id to itself. Both timeouts are read from the stored settings when the
        /// entity is constructed, and SettingsChanged refreshes them later.
        /// </summary>
        TimeBoundCache<string, string> childSessions = new TimeBoundCache<string, string>(GlobalDebuggerSettings.Settings.CachingTimeout, GlobalDebuggerSettings.Settings.CachingTimeout);

        private GlobalDebugEntity(string name, AbstractDebugData parent = null, DateTime? start = null)
            : base(name, GLOBAL_DEBUG_ENTITY_ID, parent, start, GLOBAL_DEBUG_ENTITY_ID)
        {
            // Registers this instance under its fixed root id so that lookups by that id resolve
            // to it.
            DebugDataStorage.ForceRegister(this.Id, this);

            this.childSessions.OnCleanItemFromCache += (key, value) =>
            {
                // The handler receives the key as an object, so it is cast back to the id. A child
                // that is already gone is skipped.
                var oldEntity = this.Children.FirstOrDefault(c => c.Id == (string)key);
                if (oldEntity != null)
                    this.RemoveChild(oldEntity);
            };
        }

        public override string GetEntityShortName()
        {
            return "Global Debug";
        }

        public override string GetEntityDescription()
        {
            return "Global Debug";
        }

        public override DebugTreeNodeType NodeType => DebugTreeNodeType.Global;

        public override string GetInfo()
        {
            return string.Empty;
        }

        protected override void OnChildAdded(AbstractDebugEntity child)
        {
            base.OnChildAdded(child);

            this.childSessions[child.Id] = child.Id;

            // Clean runs on each add, so expired sessions are evicted whenever a new child
            // arrives, through the handler set up in the constructor.
            this.childSessions.Clean();
        }

        public void RemoveChild(AbstractDebugEntity entity)
        {
            // only direct children can be removed.
            if (entity?.Parent != this)
                return;

            // first remove the entity from the root entity list.
            var children = this.ChildrenDataInternal;
            lock (children)
            {
                // The child list is copied, filtered and refilled while the lock is held. When the
                // only child is removed, nothing is pushed back and the list stays empty.
                var childrenMinusEntity = children.ToArray().Where(x => x != entity).ToArray();
                children.Clear();
                if (childrenMinusEntity.Length > 0)
                    children.PushRange(childrenMinusEntity);
            }

            // clear any of the cached references to that entity and its children
            this.CachedChildrenInternal.TryRemove(entity.Id, out var removedEntity);
            // Dropping the cache entry keeps the session cache in step with the remaining
            // children.
            this.childSessions.Remove(entity.Id);

            // send events to remove the root entity nodes in the client.
            ClientEventsService.SendEvent(GLOBAL_DEBUG_ENTITY_ID, new DebugTreeNodeRemovedEvent() { RootNodeIds = new[] { entity.Id } });
        }

        public void Clear()
        {
            // Ids are collected before anything is cleared so that the client removal event can
            // name every root node that is about to disappear.
            var removedIds = this.ChildrenDataInternal.Select(c => c.Id).ToArray();

            ClientEventsService.SendEvent(GLOBAL_DEBUG_ENTITY_ID, new DebugTreeNodeRemovedEvent() { RootNodeIds = removedIds });

            this.ChildrenDataInternal.Clear();
            this.CachedChildrenInternal.Clear();
            this.childrenIndex.Clear();
            this.entityIndex.Clear();
        }

        public void SettingsChanged()
        {
            // Both timeouts are taken from the current stored settings. Clean applies a shortened
            // timeout immediately instead of waiting for the next child to be added.
            this.childSessions.UpdateTimeouts(GlobalDebuggerSettings.Settings.CachingTimeout, GlobalDebuggerSettings.Settings.CachingTimeout);

            this.childSessions.Clean();
        }
    }
}
