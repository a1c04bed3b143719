/*
 * Models for the action buttons shown on timeline entries. Every button gets a fresh GUID id for
 * the page, and TimelineActionButton wraps one action for an entity, taking its label from the
 * action and serializing the action to JSON for the client.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.ServiceLayer.Actions;
using Newtonsoft.Json;
using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public abstract class TimelineBaseActionButton
    {
        private string instanceId;

        public TimelineBaseActionButton() 
        {
            // Each instance gets its own id, so two buttons for the same action still differ.
            instanceId = Guid.NewGuid().ToString();
        }

        public string Id => instanceId;
        public virtual string Name => "Actions";

        public abstract string GetActionData();
    }

    public class TimelineActionButton : TimelineBaseActionButton
    {
        private string entityId;
        private string entityTypeName;
        private ActionHeader action;

        public TimelineActionButton(string entityId, string entityTypeName, ActionHeader action) 
        {
            this.entityId = entityId;
            this.entityTypeName = entityTypeName;
            this.action = action;
        }
        /// <summary>
        /// The label comes from the action's Nm rather than the base default "Actions".
        /// </summary>
        public override string Name => Action.Nm;
        public string EntityId => entityId;
        public string EntityTypeName => entityTypeName;
        public ActionHeader Action => action;

        public override string GetActionData() 
        {
            // TypeNameHandling.Objects writes a $type entry for every object, so the action can be
            // deserialized back to its concrete types.
            return JsonConvert.SerializeObject(Action, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects });
        }
    }

    public class TimlineLinkActionButton : TimelineActionButton
    {
        public TimlineLinkActionButton(string entityId, string entityTypeName, ActionHeader action) : base(entityId,entityTypeName, action)
        {

        }
    }

    public class TimelineAllActionsButton : TimelineActionsButton
    {
        public TimelineAllActionsButton(string entityId, string entityTypeName, ActionHeader[] actions) :base(entityId, entityTypeName,actions,"Action")
        {

        }
    }
}
