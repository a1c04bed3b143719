/*
 * Declares a confirm-style delete action that first asks a callback whether the entity can be
 * deleted. It passes the delete handler, title and label on to ConfirmAction.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class WarningBeforeDeleteAction : ConfirmAction
    {
        private CheckCanBeDelete canBeDeletedHandler;
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("WarningBeforeDeleteActionHandler", true);
        public WarningBeforeDeleteAction(string name, string description, string category, CheckCanBeDelete canBeDeletedHandler, InvokeServiceMethod deleteHandler, string title, string label)
            : base(name, description, category, deleteHandler, title, label)
        {
            this.canBeDeletedHandler = canBeDeletedHandler;
            // Uses the warning-before-delete MVC handler created by the field initializer.
            this.MvcActionHandler = mvcHandler;
        }

        /// <summary>
        /// Returns the callback's string for this entity, or an empty string when no callback was
        /// given.
        /// </summary>
        public string CheckCanBeDelete(AbstractUserContext context, string entityID)
        {
            if (this.canBeDeletedHandler != null)
            {
                return this.canBeDeletedHandler(context, entityID);
            }

            return string.Empty;
        }
    }
}
