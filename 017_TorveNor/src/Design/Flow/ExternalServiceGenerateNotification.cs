/*
 * Wraps a flow integration id as a platform entity with a fixed name and description, and lets the
 * platform rebuild it from an id. The entity offers one action that opens the integration details
 * for that id in a new 1200 by 700 window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class FlowServiceGenerateNotification : IPlatformEntity
    {
        [DataMember]
        public string EntityID { get; set; }

        public string GetEntityShortName()
        {
            return "Flow Service Generated";
        }

        public string GetEntityDescription()
        {
            return "Flow Serivce Generated Notification";
        }

        /// <summary>
        /// The user context and the requested action types are not consulted; every call returns
        /// the same single action, keyed by EntityID and the Flow element type.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>() {
                new ViewServiceCallAPIAction("View Integration Details","View Integration Details",null,this.EntityID, ElementType.Flow)
                {
                    Height = 700,
                    Width = 1200,
                    OpenInNewWindow = true,
                    SubCategory = "Integration",
                }
            }.ToArray();
        }
    }

    public class FlowServiceGenerateNotificationEntityFetcher : IPlatformEntityFetcher
    {
        /// <summary>
        /// Builds the entity straight from the id with no lookup, so an unknown id still yields an
        /// entity; the type argument is ignored.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new FlowServiceGenerateNotification() { EntityID = id };
        }
    }
}
