/*
 * Folder behavior for an external services system folder: children inherit permissions, the folder
 * cannot be unset, and it may appear among recent items. GetFolderActions appends creation actions
 * for web service, OData and REST references to the base actions. CanAddEntity restricts which
 * entities the folder may hold.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Utilities
{
    class ExternalServicesFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get 
	        { 
		        return FolderPermissionBehavior.InheritPermissions;
	        }
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null result from the base behavior is treated as no actions.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[] { });
            // The three add actions appear only when the license allows web-service integration
            // and the current account's effective permission on this folder includes the CanAdd
            // bit. That permission is read under a system user context.
            if (LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicensingCore.LicenseActions.IntegrateWithWebService) && (FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd) == FolderPermission.CanAdd)
            {
                // Both reference actions are single-item, primary-display actions bound to this
                // folder's id.
                actions.Add(new CreateExternalWebServiceReferenceAction("Add Web Service Reference", "Generates service client against an external webservice", null, "Add External Web Service Reference", folder.FolderID)
                {
                    AllowGroupActions = false,
                    DisplayType = ActionDisplayType.Primary,
                });

                actions.Add(new CreateExternalODataServiceReferenceAction("Add OData Service Reference", "Generates service client against an external OData service", null, "Add OData Service Reference", folder.FolderID)
                {
                    AllowGroupActions = false,
                    DisplayType = ActionDisplayType.Primary,
                });

                // The REST action opens a provider editor for this folder and hands the result to
                // CreateRESTServiceCallback. It then refreshes the owning folder and sets no
                // cancel action name.
                actions.Add(new EditUserProviderAction(
                    "Add REST Service",
                    "Add REST Service Endpoint",
                    null,
                    RESTService.GetRESTServiceProvider(folder.FolderID),
                    RESTService.CreateRESTServiceCallback,
                    null)
                {
                    ActionAddsType = typeof(RESTService),
                    RefreshScope = ActionRefreshScope.OwningFolder,
                    OkActionName = "SAVE INTEGRATION",
                    CancelActionName = null,
                    DisplayType = ActionDisplayType.Primary
                });
            }

            return actions.ToArray();
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Null input throws rather than returning false.
            if (folderEntity == null)
            {
                throw new ArgumentNullException("folderEntity");
            }
            // Allowed entities are web and OData service references, access rights, REST
            // references, and folders whose ExtensionData is a RESTService; other folders pass
            // only if they are history folders.
            if (folderEntity is ExternalWebServiceReference || folderEntity is ExternalODataServiceReference || folderEntity is AbstractFolderAccessRight || folderEntity is RESTServiceReference
                 || (folderEntity is Folder && folderEntity.ExtensionData is RESTService))
            {
                return true;
            }

            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }
    }
}
