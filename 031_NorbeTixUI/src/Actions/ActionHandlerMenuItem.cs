using System;
using System.Linq;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities.Messaging;

namespace NorbeTix.UI.Actions
{
    /// <summary>
    /// Represents a context menu item that's been constructed by the ContextMenuServiceClient
    /// </summary>
    public class ActionHandlerMenuItem : ContextMenuItem
    {
        /// <summary>
        /// Leaves Action and Entities null. Clicking an item built this way reads both.
        /// </summary>
        public ActionHandlerMenuItem()
        {
            
        }

        /// <summary>
        /// action must not be null, because its Name becomes the label.
        /// </summary>
        private ActionHandlerMenuItem(BaseActionType action)
        {
            this.Action = action;
            this.Label = action.Name;
        }

        public ActionHandlerMenuItem(EntityActionInfo entity, BaseActionType action)
            : this(action)
        {
            // A single entity always runs through the single-command path.
            this.GroupActions = false;
            this.Entities = new EntityActionInfo[] { entity };
        }

        public ActionHandlerMenuItem(EntityActionInfo[] entities, BaseActionType action)
            : this(action)
        {
            // An array always runs as one grouped command, even when it holds just one entity.
            this.GroupActions = true;
            this.Entities = entities;
        }

        /// <summary>
        /// The action that this item will execute when invoked (from the ContextMenu)
        /// </summary>
        public BaseActionType Action { get; private set; }

        /// <summary>
        /// Entities on which to execute the action on.
        /// </summary>
        public EntityActionInfo[] Entities { get; private set; }

        /// <summary>
        /// Determines, if entities.Length > 1, how to execute the commands.
        /// </summary>
        public bool GroupActions { get; private set; }

        /// <summary>
        /// Replaces the base behaviour entirely, so neither the Click event nor a stored click
        /// action runs for these items.
        /// </summary>
        protected override void Clicked()
        {
            if (this.GroupActions)
            {
                ActionHelper.ExecuteMultipleCommand(this.Action, SilverServices.Context, this.Entities, null);
            }
            else
            {
                // Only the first entity is used, so Entities needs at least one element.
                ActionHelper.ExecuteCommand(this.Action, SilverServices.Context, this.Entities[0].EntityClassName, this.Entities[0].EntityID, null);
            }
        }
    }
}
