/*
 * Base for debug tree entries that carry an entity id, take their client-loaded flag from the
 * nearest ancestor that sets it, and expose their descendants as one flat stream. Global-debugger
 * actions are added only for entries sitting directly under a GlobalDebugEntity.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public abstract class AbstractDebugData : AbstractDebugEntity, IDebugDataProvider
    {
        /// <summary>
        /// Null means unset, so the getter falls back to the parent chain.
        /// </summary>
        private bool? loadedInClient;

        public abstract DebugTreeNodeType NodeType { get; }

        protected AbstractDebugData(string name, string entityId, AbstractDebugData parent = null, DateTime? start = null, string id = null) : base(name, parent, start, id)
        {
            this.EntityId = entityId;
        }

        public string EntityId { get; private set; }

        public virtual bool IsGroup
        {
            get
            {
                return false;
            }
        }

        public abstract string GetInfo();

        public bool LoadedInClient
        {
            get {                           
                // If this entry and its parent are unset but the grandparent holds false, the
                // result is false; if no AbstractDebugData ancestor sets a value, the result is
                // true.
                return loadedInClient ?? (Parent as AbstractDebugData)?.LoadedInClient ?? true;
            }
            set { 
                loadedInClient = value;
            }
        }

        IEnumerable<AbstractDebugEntity> IDebugDataProvider.GetDebugData(bool includeChildren)
        {
            // A null child list yields nothing; otherwise all direct children come before any
            // deeper entry, so children A and B, with A holding A1, yield A, B, A1.
            var childrenList = GetChildrenWithoutProcessing();
            if (childrenList != null)
            {
                foreach (var child in childrenList)
                    yield return child;

                if (includeChildren)
                {
                    foreach (var child in childrenList.OfType<IDebugDataProvider>())
                    {
                        // Passing true walks each provider child's full subtree; nulls from deeper
                        // levels are dropped.
                        foreach (var debugEntityChild in child.GetDebugData(true))
                        {
                            if (debugEntityChild != null)
                                yield return debugEntityChild;
                        }
                    }
                }
            }
        }


        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            // Base actions keep their places at the front of the array.
            List<TorveNor.ServiceLayer.Actions.BaseActionType> actions = new List<TorveNor.ServiceLayer.Actions.BaseActionType>(base.GetEntityActions(userContext, types));

            // A blank EntityId gets no global actions, since ignoring it would have no id to use.
            if (Parent is GlobalDebugEntity && !string.IsNullOrWhiteSpace(EntityId))
            {
                // Each lambda runs only when the action is invoked, using the captured userContext
                // and this entry.
                actions.Add(new ServiceLayer.Actions.Common.SimpleAction("Ignore at Root Level", "Global Debugger", () => {
                    DebugDataService.Instance.IgnoreEntityInGlobalDebugger(userContext, EntityId);            
                }));
                actions.Add(new ServiceLayer.Actions.Common.SimpleAction("Remove Instance", "Global Debugger", () => {
                    GlobalDebugEntity.Instance.RemoveChild(this);
                }));
                actions.Add(new ServiceLayer.Actions.Common.SimpleAction("Clear Global Debugging", "Global Debugger", () => {
                    DebugDataService.Instance.ClearGlobalDebugging(userContext);
                }));
            }

            return actions.ToArray();
        }
    }
}
