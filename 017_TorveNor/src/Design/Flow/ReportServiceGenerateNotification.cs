/*
 * Wraps a report integration id as a platform entity with a fixed name and description, and lets
 * the platform rebuild it from an id. Its one action opens the integration details for that id in
 * a new 1200 by 700 window.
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
    public class ReportServiceGenerateNotification : IPlatformEntity
    {
        [DataMember]
        public string EntityID { get; set; }

        public string GetEntityShortName()
        {
            return "Report Service Generated";
        }

        public string GetEntityDescription()
        {
            return "Report Serivce Generated Notification";
        }

        /// <summary>
        /// Ignores the user context and requested action types; every call returns the same single
        /// action, keyed by EntityID and the Report element type.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>() {
                new ViewServiceCallAPIAction("View Integration Details","View Integration Details",null,this.EntityID, ElementType.Report)
                {
                    Height = 700,
                    Width = 1200,
                    OpenInNewWindow = true,
                    SubCategory = "Integration",
                }
            }.ToArray();
        }
    }

    public class ReportServiceGenerateNotificationEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Builds the entity directly from the id with no lookup, so any id yields an entity;
            // the type argument is ignored.
            return new ReportServiceGenerateNotification() { EntityID = id };
        }
    }
}
