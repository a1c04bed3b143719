/*
 * Supplies the actions offered for a matrix rule open in a designer edit session.
 * MatrixRuleEditEntityFetcher registers itself for MatrixRuleEditEntity when Initialize runs, and
 * it wraps each requested id as the session id. GetEntityActions reads that session's info and
 * returns a single Dependencies action for the matrix rule id. No run-flow actions are added here.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design
{
    public class MatrixRuleEditEntity : IPlatformEntity
    {
        /// <summary>
        /// The session id is set once from the fetcher's id.
        /// </summary>
        private readonly string sessionId;

        public MatrixRuleEditEntity(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public string GetEntityShortName()
        {
            return "Matrix Rule";
        }

        public string GetEntityDescription()
        {
            return "Matrix Rule";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var result = new List<BaseActionType>();

            // The info is used without a null check, so a session must exist for this id before
            // actions are requested.
            var info = MatrixRuleEditService.GetSessionInfo(this.sessionId, true);

            // Dependencies are browsed for the matrix rule id as an ElementRegistration, with no
            // category.
            result.Add(new BrowseDependenciesAction(typeof(ElementRegistration).FullName, info.matrixRuleId)
            {
                Name = "Dependencies",
                Category = null
            });
            return result.ToArray();
        }
    }

    public class MatrixRuleEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The type argument is ignored, and each call creates a new entity.
            return new MatrixRuleEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(MatrixRuleEditEntity), this);
        }
        #endregion

    }
}
