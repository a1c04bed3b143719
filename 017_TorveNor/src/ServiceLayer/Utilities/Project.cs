/*
 * Represents a project, identified only by its name, as a platform entity for the portal. Both its
 * description and its short name are that name. Its one action asks for confirmation and then
 * calls RemoveProjectLocally, which deletes every ModuleResource row whose module_name matches the
 * project name in a single transaction.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Stores a project to be shown in the portal
    /// </summary>
    [DataContract]
    public class Project : IPlatformEntity
    {
        /// <summary>
        /// Gets or Sets the name of the project
        /// </summary>
        [DataMember]
        public string ProjectName { get; set; }

        #region IPlatformEntity Interface Methods
        /// <summary>
        /// Gets all entity actions that are available for a platform entity
        /// </summary>
        /// <param name="userContext">The user context that is calling this </param>
        /// <param name="types">the types requested by the system (i.e. Table Headers, Buttons, etc...</param>
        /// <returns>The actions array</returns>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // A single confirmation action is always returned, whatever user context or action
            // types are requested. The id the action receives is handed on as the project name.
            return new List<BaseActionType>()
            {
                new YesNoAction(
                    "Remove Project Locally",
                    "Remove Project from the client only",
                    (context, id) => RemoveProjectLocally(context, id),
                    "Remove Project",
                    "[WARNING] This project will be removed from the Client. If it exists on a Repository, that project will remain. Are you sure?"
                )
            }.ToArray();
        }

        /// <summary>
        /// Gets the description for this entity, to just have it display the project name
        /// </summary>
        /// <returns>The description of this entity</returns>
        public string GetEntityDescription()
        {
            return this.ProjectName;
        }

        /// <summary>
        /// Gets a shorter name for this entity, to just have it display the project name
        /// </summary>
        /// <returns>The short name</returns>
        public string GetEntityShortName()
        {
            return this.ProjectName;
        }

        /// <summary>
        /// Removes modules that came from repository
        /// </summary>
        /// <param name="userContext">The user</param>
        /// <param name="projectName">The name of the project to remove</param>
        public void RemoveProjectLocally(AbstractUserContext userContext, string projectName)
        {
            // Matching rows are found by module name, so a project here is the set of
            // ModuleResource rows that share that name.
            ORM<RenroNix.ModuleResource> orm = new ORM<RenroNix.ModuleResource>();
            // The rows are fetched before the transaction starts, so only the deletes run inside
            // it.
            var matchingRows = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("module_name", QueryMatchType.Equals, projectName) });

            DynamicORM dynamicOrm = new DynamicORM();
            // All of the deletes share one ReadCommitted transaction, so either every matching row
            // is removed or none is.
            dynamicOrm.StartTransaction(System.Data.IsolationLevel.ReadCommitted);
            try
            {
                foreach (var row in matchingRows)
                {
                    // When no rows match, the loop does nothing, and the empty transaction is
                    // still committed.
                    dynamicOrm.Delete(row);
                }

                dynamicOrm.Commit();
            } 
            catch (Exception)
            {
                // On any failure, the earlier deletes are rolled back and the original exception
                // is rethrown to the caller.
                dynamicOrm.Rollback();
                throw;
            }
        }
        #endregion IPlatformEntity Interface Methods
    }
}
