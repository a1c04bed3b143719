/*
 * Button models for the timeline that carry entity actions and serialize them as JSON for the
 * page. The base class gives each instance a new GUID id and a default name. Single-action buttons
 * take their name from the action, and multi-action buttons from a supplied label.
 */
using System;
using Newtonsoft.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.Mvc.Host.Models
{
    public abstract class TimelineBaseActionButton
    {
        string instanceId;

        public TimelineBaseActionButton()
        {
            // A new GUID per instance, so two buttons for the same entity and action still get
            // different ids.
            instanceId = Guid.NewGuid().ToString();
        }

        public string Id { get { return instanceId;  } }
        public virtual string Name { get => "Actions"; }
        public abstract string GetActionData();
    }

    public class TimelineActionButton : TimelineBaseActionButton
    {
        string entityId;
        string entityTypeName;
        ActionHeader action;
        public TimelineActionButton(string entityId, string entityTypeName, ActionHeader action)
        {
            this.entityId = entityId;
            this.entityTypeName = entityTypeName;
            this.action = action;
        }

        /// <summary>
        /// Reads the action's Nm, so a null action throws here.
        /// </summary>
        public override string Name => Action.Nm;
        public string EntityId { get => entityId; }
        public string EntityTypeName { get => entityTypeName; }
        public ActionHeader Action { get => action; }

        public override string GetActionData()
        {
            // TypeNameHandling.Objects writes a $type property for each object, which lets the
            // reader recreate the concrete ActionHeader subtype.
            return JsonConvert.SerializeObject(Action, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects });
        }
    }

    /// <summary>
    /// Adds nothing to TimelineActionButton; only its type differs.
    /// </summary>
    public class TimlineLinkActionButton : TimelineActionButton
    {
        public TimlineLinkActionButton(string entityId, string entityTypeName, ActionHeader action) : base(entityId, entityTypeName, action)
        {
        }
    }

    /// <summary>
    /// Fixes the label to Action, which is the same as the base constructor's default.
    /// </summary>
    public class TimelineAllActionsButton : TimelineActionsButton {
        public TimelineAllActionsButton(string entityId, string entityTypeName, ActionHeader[] actions) : base(entityId, entityTypeName, actions, "Action")
        {
        }
    }

    public class TimelineActionsButton : TimelineBaseActionButton
    {
        string entityId;
        string entityTypeName;
        ActionHeader[] actions;
        string actionName;

        public TimelineActionsButton(string entityId, string entityTypeName, ActionHeader[] actions, string actionName = "Action")
        {
            this.entityId = entityId;
            this.entityTypeName = entityTypeName;
            this.actions = actions;
            this.actionName = actionName;
        }

        public override string Name => actionName;
        public string EntityId { get => entityId; }
        public string EntityTypeName { get => entityTypeName; }
        public ActionHeader[] Actions { get => actions; }

        public override string GetActionData()
        {
            // Serializes the whole array as one JSON value, with type names on each object.
            return JsonConvert.SerializeObject(Actions, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects });
        }
    }
}
