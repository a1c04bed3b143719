/*
 * Describes a serializable Manage-category action labelled Browse Dependecies that carries an
 * entity type and ID and is handled only by the MVC handler named BrowseDependeciesActionHandler.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using System;
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Module
{
    [DataContract]
    public class BrowseDependeciesAction : BaseActionType
    {
        /// <summary>
        /// Entity Type
        /// </summary>
        [DataMember]
        public string EntityType { get; set; }

        /// <summary>
        /// Entity Id
        /// </summary>
        [DataMember]
        public string EntityId { get; set; }

        public BrowseDependeciesAction(string entityType, string entityId)
            : base("Browse Dependecies", string.Empty, "Manage")
        {
            // Null, empty and whitespace-only values all raise ArgumentNullException; entityType
            // is checked first, so when both are bad the error names entityType.
            if (string.IsNullOrWhiteSpace(entityType))
                throw new ArgumentNullException("entityType");
            this.EntityType = entityType;

            if (string.IsNullOrWhiteSpace(entityId))
                throw new ArgumentNullException("entityId");
            this.EntityId = entityId;

            // The Silverlight, CLI and web forms handlers are cleared, leaving MVC as the only
            // handler.
            this.SilverLightActionHandler = null;
            this.CLIActionHandler = null;
            this.WebFormActionHandler = null;
            this.MvcActionHandler = new MvcActionHandler("BrowseDependeciesActionHandler", false);
        }
    }
}
