/*
 * Builds a report of every registered context provider by snapshotting
 * ContextProviderRegistration.contexts and wrapping each provider in a ContextProviderData row.
 * Report rows map back to entities through their "Id" column. ContextProviderData copies the
 * provider's type name, its target's type name for reflection providers, its ID, and the creator
 * and creation time from the registration store. It also offers one confirmable action that
 * unregisters the provider by entity id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties
{
    [AutoRegisterReportElement("Active Context Providers", new string[] { "Infrastructure" })]
    public class ContextProviderRegistrationDataSource : ObjectCustomDataSource<ContextProviderData>, IReportFilterActionProvider
    {
        public override object[] GetObjectsForReport()
        {
            List<object> output = new List<object>();
            // ToArray copies the registry entries first, so rows are built from a snapshot rather
            // than by iterating the live collection.
            Array.ForEach<KeyValuePair<string, ContextProviderRegistrationInfo>>(ContextProviderRegistration.contexts.ToArray(), rc => output.Add(new ContextProviderData(rc.Value.Context)));
            return output.ToArray();
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        public EntityReportAction[] GetEntities(System.Data.DataRow data)
        {
            
            return new EntityReportAction[]
            {
                new EntityReportAction(typeof(ContextProviderData), data["Id"] as string)
            };
        }

        public string[] GetKeyFields()
        {
            // Must name the same column that GetEntities reads.
            return new string[] { "Id" };
        }
    }

    public class ContextProviderData : IPlatformEntity
    {
        private string type;
        private string objectType;
        private string id;
        private string createdBy;
        private DateTime createdOn;

        public ContextProviderData(IContextProvider context)
        {
            this.type = context.GetType().Name;
            // For other provider kinds objectType stays null, so the short name ends with a bare
            // "/".
            if (context is ReflectionContextProvider)
            {
                this.objectType = (context as ReflectionContextProvider).Target.GetType().Name;
            }
            this.id = context.ContextID;

            // When no registration info is found, createdBy stays null and createdOn keeps the
            // default DateTime.MinValue.
            var registrationInfo = ContextProviderRegistration.FetchInternalContextInfo(this.id, true, false);
            if (registrationInfo != null)
            {
                this.createdBy = registrationInfo.UserId;
                this.createdOn = registrationInfo.WhenCreated;
            }
        }

        public String Type { get { return this.type; } set { this.type = value; } }
        public String ObjectType { get { return this.objectType; } set { this.objectType = value; } }
        public String Id { get { return this.id; } set { this.id = value; } }
        public String CreatedBy { get { return this.createdBy; } set { this.createdBy = value; } }
        public DateTime CreatedOn { get { return this.createdOn; } set { this.createdOn = value; } }

        public string GetEntityShortName()
        {
            return "Context Profider - " + this.type + "/" + this.objectType;
        }

        public String GetEntityDescription()
        {
            return "";
        }

        public TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            // The only action offered; after confirmation it calls KillContext through
            // InvokeServiceMethod.
            return new List<BaseActionType> {
               new ConfirmAction("Stop Context Provider", "", new InvokeServiceMethod(this.KillContext), "Stop Context Provider", "Confirm?") { AllowGroupActions = true},
            }.ToArray();
        }

        private void KillContext(AbstractUserContext usercontext, string entityid)
        {
             // Unregisters by the entityid argument passed to the action rather than by this
             // instance's id field.
             ContextProviderRegistration.UnregisterProvider(entityid);            
        }
    }
}
