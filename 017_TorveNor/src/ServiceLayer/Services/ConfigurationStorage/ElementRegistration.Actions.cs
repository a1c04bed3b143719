/*
 * Builds the list of actions a user may invoke on a registered configuration element: forms, end
 * forms, form backgrounds, pages, JavaScript controls, reports, flows, agent flows, rules, matrix
 * rules, text merges and archived copies. GetActions starts from the base class's actions and
 * looks up the caller's effective folder permission under a system context. It then combines the
 * permission bits with the deployment lock, the element lock and the studio-portal flag into a few
 * booleans. Each element-kind block then appends its own actions independently, and some blocks
 * load the stored flow, rule, matrix rule or text merge so that its behaviour can add actions or
 * filter them. Naming, template, preview, history, dependency, data-rename and ownership actions
 * are appended last, and the accumulated list is returned as an array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Actions;
using System.IO.Packaging;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor;
using System.Linq.Expressions;
using TorveNor.ServiceLayer.Services.Aliases;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.CoreSteps;
using System.Diagnostics;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.JavaScriptControls;
using TorveNor.Design.Flow.Service.Execution;
using Newtonsoft.Json.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design;
using TorveNor.Design.Flow.Service.Debugging;
using Microsoft.AspNetCore.Http;
using System.Net.Http;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Report;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.Design.Form.FormHost;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.LicensingCore;
using TorveNor.ProjectConversion;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration
    {
        /// <summary>
        /// Gets all the class level and instance level actions.
        /// If you override the GetActions, {@see BaseActionType} then be sure to still call the base method {@see AbstractContainer.GetActions} to maintain the backwards compatibility.
        /// </summary>
        /// <param name="types">Requested EntityActionType types</param>
        /// <returns></returns>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // This is the base case, with the permissions based off a missing folder
            FolderPermission perm = FolderPermission.None;
            
            // Accumulates every action in the order it is added, and that order is the order of
            // the returned array. It is reassigned once, when a flow behaviour filters it.
            List<BaseActionType> permanentActions = new List<BaseActionType >();

            
            // Start off by adding the parent element registration behavior actions
            BaseActionType[] parentActions = base.GetActions(userContext, types);
            // The base implementation may return null. In that case nothing is copied and the list
            // starts empty.
            if (parentActions != null)
            {
                permanentActions.AddRange(parentActions);    
            }

            // Without a folder id, perm keeps its None default and every permission check below is
            // made against that value.
            if (EntityFolderID != null)
            {                
                //we need to override permissions to be able to find out how admin their role is
                using (var systemContext = new DisposableUserContext(new SystemUserContext()))
                {
                    // The lookup runs under a disposable system context, but the account id passed
                    // in is the caller's, so the result is the caller's effective permission on
                    // the element's folder. The system context is disposed when the using block
                    // ends.
                    perm = FolderService.GetAccountEffectivePermissionInternal(systemContext, EntityFolderID, userContext.GetAccount().AccountID);
                }
            }

            // The deployment lock is read once and reused by the edit, view and delete flags and
            // by the restore, revert and data-rename checks further down. Each permission flag is
            // granted only when all bits of the named permission are set in perm, for example
            // (CanEdit & perm) == CanEdit.
            bool deploymentLock = Settings.GetSettings().DeploymentLockEnabled;

            // can edit - so we can change form properties, etc
            bool canEdit = !deploymentLock
                && !isLocked
                         && ((int)FolderPermission.CanEdit & (int)perm) == (int)FolderPermission.CanEdit
                         && userContext.StudioPortal;

            // can view - so we can run things
            bool canView = !deploymentLock &&
                           !isLocked
                           && ((int)FolderPermission.CanView & (int)perm) == (int)FolderPermission.CanView
                           && userContext.StudioPortal;
            
            // For reports, canView is recomputed only when it is already true. That means the
            // deployment lock, element lock and studio-portal conditions have already passed at
            // this point.
            if (canView && isReport)
            {
                //for report, we need to take special consideration
                //when user can see the report, but the backing flow is hidden (from security), then we should still allow the user to preview the report
                if (ExtensionData != null && ExtensionData is ReportLocationExtensionData)
                {
                    // Starts at None, so the report stays non-viewable if the lookup below yields
                    // no rights.
                    FolderPermission backingFlowFolderPermission = FolderPermission.None;
                    //we need to override permissions to be able to find out how admin their role is
                    using (var systemContext = new DisposableUserContext(new SystemUserContext()))
                    {
                        // Permission is resolved against the source folder id stored in the
                        // report's location extension data, again for the calling account under a
                        // system context.
                        backingFlowFolderPermission = FolderService.GetAccountEffectivePermissionInternal(systemContext, GetExtensionData<ReportLocationExtensionData>().SourceFolderId, userContext.GetAccount().AccountID);
                    }

                    // Replaces canView with the CanView bit of the source folder alone. A user who
                    // can view the report folder but not the source folder ends up with canView
                    // false, which also removes every later canView-gated action for this report.
                    canView = ((int)FolderPermission.CanView & (int) backingFlowFolderPermission) == (int)FolderPermission.CanView;
                }

            }

            // canDelete
            bool canDelete = !deploymentLock
                             && ((int) FolderPermission.CanDelete & (int) perm) ==
                             (int) FolderPermission.CanDelete 
                             && userContext.StudioPortal;

            // can administrate
            bool canAdmin = ((int) FolderPermission.CanAdministrate & (int) perm) ==
                            (int) FolderPermission.CanAdministrate;

            // can add
            bool canAdd = ((int) FolderPermission.CanAdd & (int) perm) ==
                          (int) FolderPermission.CanAdd;

            // Check if we can edit within component folder
            bool canEditComponentsFolder = !deploymentLock && FolderSecurityHelper.CanUseFolder(Folder.SystemFolder.Components);

            // True only for a truth table whose stored behaviour type name equals the full name of
            // DefaultTruthTableBehaviour. It is used solely to offer the Convert to Rule Table
            // action.
            var isDefaultTruthTable = isTruthTable && BehaviorType == typeof(DefaultTruthTableBehaviour).FullName;
            // 
            // Actions based off element type
            ///////////////////////////////////////////////////
            if (isForm)
            {
                // can create form
                if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FormDesigner))
                {
                    // Creating a sibling form is gated on the delete permission and the form
                    // designer licence. FolderId places the new form in this element's folder.
                    permanentActions.Add(new CreateFormAction(componentRegistrationId) { FolderId = this.EntityFolderID});
                }

                if (canView)
                {
                    // Editing needs view rights on the element, use of the components system
                    // folder (which also requires no deployment lock) and a form designer licence.
                    if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FormDesigner))
                    {
                        // Two edit actions are added, both marked as default grid actions. One is
                        // shown as the primary button, and the other appears under the Edit
                        // category.
                        permanentActions.Add(new EditFormAction(componentRegistrationId) {IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary});
                        permanentActions.Add(new EditFormAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit"});
                        permanentActions.Add(new OpenDesignerInNewWindowAction(this));

                    }
                    // Preview needs only canView, so it remains available when the designer
                    // licence or components-folder access is missing.
                    permanentActions.Add(new PreviewFormAction(componentRegistrationId));   
                }
                if(canEdit)
                {
                    // Moving needs canEdit, so it is withheld while the element is locked or a
                    // deployment lock is on.
                    permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof (ElementRegistration).FullName, "Manage", "Moves Form to a folder", null));
                }

                // Run Form is added for every form, whatever the permission flags are.
                permanentActions.Add(new RunFormWithDataAction("Run Form", "Running standalone form", null, ComponentRegistrationId));
            }

            if (isEndForm)
            {
                // End forms mirror forms. Create depends on canDelete plus the form designer
                // licence, edit on canView plus components-folder use plus the licence, and
                // preview on canView alone.
                if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FormDesigner))
                {
                    permanentActions.Add(new CreateEndFormAction(componentRegistrationId) { FolderId = this.EntityFolderID});
                }
                if (canView)
                {
                    if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FormDesigner))
                    {
                        // The pair differs only in category: one uncategorised, one under Edit.
                        // Both are default grid actions.
                        permanentActions.Add(new EditEndFormAction(componentRegistrationId) { IsDefaultGridAction = true});
                        permanentActions.Add(new EditEndFormAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit" });
                    }

                    // End forms get no Run Form action, unlike regular forms.
                    permanentActions.Add(new PreviewEndFormAction(componentRegistrationId));
                }

                if (canEdit)
                {
                    // Move has the same canEdit gate as forms and uses the same form description
                    // text.
                    permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof(ElementRegistration).FullName, "Manage", "Moves Form to a folder", null));
                }
            }

            // For form backgrounds the whole block depends on components-folder use. Without it,
            // not even move or create is offered, unlike forms where only the edit actions depend
            // on it.
            if (isFormBackground && canEditComponentsFolder)
            {
                if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FormDesigner))
                {
                    permanentActions.Add(new CreateFormBackgroundAction(componentRegistrationId) { FolderId = EntityFolderID});
                }
                // Edit and create-with-background are each added twice, once under the Edit
                // category and once without a category.
                if (canView && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FormDesigner))
                {
                    permanentActions.Add(new EditFormBackgroundAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit" });
                    permanentActions.Add(new CreateFormWithBackgroundAction(componentRegistrationId) { Category = "Edit" });
                    permanentActions.Add(new EditFormBackgroundAction(componentRegistrationId) { IsDefaultGridAction = true });
                    permanentActions.Add(new CreateFormWithBackgroundAction(componentRegistrationId));
                }
                if (canEdit)
                {
                    // Form backgrounds reuse the form move description.
                    permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof(ElementRegistration).FullName, "Manage", "Moves Form to a folder", null));
                }
            }

            if (isPage)
            {
                // canAdmin alone is enough for preview and show. canAdmin ignores the deployment
                // lock, the element lock and the studio-portal flag, so these remain available
                // when canView is false for those reasons.
                if (canAdmin || canView)
                {
                    permanentActions.Add(new PreviewPageAction(componentRegistrationId));
                    permanentActions.Add(new ShowPageAction(componentRegistrationId));
                }
                // Page editing needs canView, the page designer licence and components-folder use.
                if (canView && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.PageDesigner))
                {
                    if (canEditComponentsFolder)
                    {
                        // A primary edit button plus an Edit-category duplicate, followed by an
                        // action that opens the designer in a separate window.
                        permanentActions.Add(new EditPageAction(componentRegistrationId) { IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary });
                        permanentActions.Add(new EditPageAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit" });
                        permanentActions.Add(new OpenDesignerInNewWindowAction(this));
                    }
                }

                // Creating a page in the same folder is gated on canDelete and the page designer
                // licence.
                if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.PageDesigner))
                {
                    permanentActions.Add(new CreatePageAction(componentRegistrationId) { FolderId = this.EntityFolderID});
                    
                }

                if (canEdit)
                {
                    // Moving a page needs canEdit. Only the description differs from the form move
                    // action.
                    permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof(ElementRegistration).FullName, "Manage", "Moves Page to a folder", null));
                }
            }

            /// ////////////////////
            // JS Controls
            /// ////////////////////
            if (canView)
            {
                // Any of the four JavaScript kinds gets the same four actions: update, download
                // the control file, download its artifacts, and create a new control in this
                // folder.
                if (isJavaScriptActionControl || isJavascriptDataControl || isJavaScriptPageControl || isJavaScriptResource)
                {
                    permanentActions.Add(new UpdateJSControlAction(this));
                    // The two downloads differ only in the DownloadJSControlType passed.
                    permanentActions.Add(new DownloadJSControlAction(DownloadJSControlType.File, this));
                    permanentActions.Add(new DownloadJSControlAction(DownloadJSControlType.Artifacts, this));
                    permanentActions.Add(new CreateJSControlAction(EntityFolderID, ComponentRegistrationId));
                }
            }
            /// ///////////////////////
            // Report Actions
            /// ///////////////////////
            if (isReport)
            {
                if (canView)
                {
                    // Report comparisons reuse the CompareFlows edit-object type with a
                    // report-definition comparison object. DoNothing is the completion callback,
                    // so the dialog itself shows the comparison. The OK button is named COMPARE
                    // and the cancel action name is set to null.
                    permanentActions.Add(new EditObjectAction(typeof(CompareFlows),"Compare to Report", 
                        "", 
                        "Compare", 
                        "Comparison", 
                        new CompareReportDefinitions(ComponentRegistrationId), 
                        DoNothing
                        ){OkActionName = "COMPARE", CancelActionName = null});

                    // Comparison against history is built from this registration rather than from
                    // its id alone.
                    permanentActions.Add(new EditObjectAction(typeof(CompareFlows),"Compare to History", 
                        "", 
                        "Compare", 
                        "Comparison", new CompareReportDefinitionsWithHistory(this), 
                        DoNothing){OkActionName = "COMPARE", CancelActionName = null});
                }
                // Preview and data downloads are gated on canAdmin only, not on canView.
                if (canAdmin)
                {
                    permanentActions.Add(new PreviewReportAction(componentRegistrationId));
                    // The XLSX and CSV downloads differ only in label and format string.
                    permanentActions.Add(new DownloadReportDataAction("Run Report 'XLSX'", componentRegistrationId,"XLSX"));
                    permanentActions.Add(new DownloadReportDataAction("Run Report 'CSV'", componentRegistrationId, "CSV"));
                }
                // Creating a report needs canDelete and the report designer licence.
                if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.ReportDesigner))
                {
                    permanentActions.Add(new CreateReportAction(componentRegistrationId) { FolderId = this.EntityFolderID});
                }
                if (canView)
                {
					// Report editing needs components-folder use and the report designer licence
					// on top of canView.
					if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.ReportDesigner))
					{
		                permanentActions.Add(new EditReportAction(componentRegistrationId) { IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary });
		                // Both edit actions are primary and default grid actions. The second one
		                // explicitly clears the category.
		                permanentActions.Add(new EditReportAction(componentRegistrationId) { IsDefaultGridAction = true, Category = null, DisplayType = ActionDisplayType.Primary });
                        permanentActions.Add(new OpenDesignerInNewWindowAction(this));                
					}
                    // This action is added for any viewer of the report, outside the licence check
                    // above. It is filed under Edit, Advanced.
                    permanentActions.Add(new SimpleAction("Regenerate Reports Run Service and Steps", "Regenerates service and result datatypes to run reports",
                        new InvokeServiceMethod((context, entityId) =>
                        {
                            // The callback regenerates the report's run service and result types
                            // for the entity id it receives at invocation time.
                            ReportServiceGenerator.ReGenerateCode(entityId);
                        }
                        )){ Category = "Edit", SubCategory = "Advanced"});
                    
                }
                if (canEdit)
                {
                    // Moving a report needs canEdit.
                    permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof(ElementRegistration).FullName, "Manage", "Moves Report to a folder", null));
                }
            }

            /// ///////////////////////
            // Design Pattern Actions
            /// ///////////////////////
            if (DesignPatternUtils.CanApplyDesignPattern(this))
            {
                // Offered whenever DesignPatternUtils accepts this element, independent of the
                // permission flags.
                permanentActions.Add(new MakeDesignPatternAction(ComponentRegistrationId));
            }

            /// ///////////////////////
            // Flow Actions
            /// ///////////////////////
            if (isFlow || isRule)
            {
                // Execution order is read as an integer between 0 and 10000, starting from the
                // element's current order. SetOrder receives the chosen value.
                permanentActions.Add(new GetIntAction("Set Execution Order", "", "Manage", new InvokeServiceParamMethod<int>(SetOrder), "Execution Order", "Execution Order", elementOrder, 0, 10000){OkActionName = "SET ORDER", CancelActionName = null});
            }

            // Flows, reports, rules and matrix rules all get integration actions. The element type
            // below is chosen with rule first, then report, truth table and matrix rule, and Flow
            // otherwise.
            if (isFlow || isReport || isRule || isMatrixRule)
            {
                ElementType elementType = ElementType.Flow;

                // For example, a truth table that is also flagged as a rule is classed as Rule,
                // because isRule is tested before isTruthTable.
                if (isRule)
                {
                    elementType = ElementType.Rule;
                }
                else if (isReport)
                {
                    elementType = ElementType.Report;
                }
                else if (isTruthTable)
                {
                    elementType = ElementType.TruthTable;
                }
                else if (isMatrixRule)
                {
                    elementType = ElementType.MatrixRule;

                }
                // Integration details are shown by default. Only a rule whose behaviour implements
                // IRuleBehavior can turn them off.
                var showTestingOptions = true;
                if (isRule)
                {
                    var ruleBehavior = this.GetBehaviorType() as IRuleBehavior;
                    if (ruleBehavior != null)
                    {
                        showTestingOptions = ruleBehavior.ShowTestingOptions;
                    }
                }
                if (showTestingOptions)
                {
                    // The URL is relative and carries the element id and its resolved element
                    // type.
                    permanentActions.Add(new OpenUrlAction("View Integration Details", null, "Run [Advanced]",
                        GetViewIntegrationDetailsURL(ComponentRegistrationId, elementType)) {SubCategory = "Integration" , IsRelative = true });
                }

                // The caller's session id is read here and embedded in the REST URL below.
                var formString = SessionService.GetInstance().GetSessionForUserContext(userContext);

                if (AllowRESTAPICalls)
                {
                    bool mustUseOdataFunctionParameters = false;
                    bool restAPICallEnabled = true;
                    string odataFunctionParameters = string.Empty;
                    // Without configuration data the defaults stand: the REST call is enabled,
                    // OData parameters are not required and the OData parameter string is empty.
                    if (HasConfiguratonData)
                    {
                        // The three values are passed by ref, so GetRuleORFlowData can change any
                        // of them based on the input data.
                        GetRuleORFlowData(ref mustUseOdataFunctionParameters, ref restAPICallEnabled, ref odataFunctionParameters, InputData);
                    }
                    // The query-string parameters are built from the input data and appended to
                    // the opened URL only.
                    string parameters = GetURLParams(InputData);
                    string elementIdParameter = string.Empty;
                    // Flow is tested first, so a flow that is also a report uses FlowId. A matrix
                    // rule matches no branch here and leaves the parameter name empty.
                    if (isFlow)
                    {
                        elementIdParameter = "FlowId";
                    }
                    else if (isReport)
                    {
                        elementIdParameter = "ReportId";
                    }
                    else if (isTruthTable)
                    {
                        elementIdParameter = "TruthTableId";
                    }
                    else if (isRule)
                    {
                        elementIdParameter = "RuleId";
                    }
                    // For a flow with id X the portal URL is built from "?FlowId=X&Action=api",
                    // then "&sessionId=" with the session value and "&outputtype=xml" are
                    // appended.
                    string appUrl = PortalHelper.MakePortalUrl("?" + elementIdParameter + "=" + ComponentRegistrationId + "&Action=api", false) + "&sessionId=" + formString + "&outputtype=xml";
                    var url = appUrl + parameters;
                    // When OData function parameters are required, no REST action is added at all.
                    if (!mustUseOdataFunctionParameters)
                    {
                        if (restAPICallEnabled)
                        {
                            // The enabled case opens the full URL, including the input-data
                            // parameters, in the portal.
                            permanentActions.Add(new OpenPortalUrlAction("Run using REST", "Run using REST", "Run [Advanced]", url) { SubCategory = "Integration" });
                        }
                        else
                        {
                            // Otherwise CallRestApi receives the base URL without input
                            // parameters, together with the OData parameter string.
                            permanentActions.Add(new CallRestApi("Run using REST", "", "Run [Advanced]", appUrl, odataFunctionParameters) { SubCategory = "Integration" });
                        }
                    }
                }
            }
            /// ///////////////////////
            // Management Actions
            /// ///////////////////////
            if (isFlow)
            {
                // Clearing this flow's step cache is added for every flow, without any permission
                // check.
                permanentActions.Add(new SimpleAction("Clear Flow Step Caches", "Manage", () =>
                {
                    CacheSteps.ClearFlowStepCache(componentRegistrationId);
                }));

                // Clears the step cache of all flows. It is also added for every flow without a
                // permission check.
                permanentActions.Add(new SimpleAction("Clear Flow Step Caches [All Flows]", "Manage", () =>
                {
                    CacheSteps.ClearAllFlowsStepCache();
                }));

                // A flow flagged as input data gets only the run-from-input action here. None of
                // the compare, run, edit, alias or behaviour actions are added for it.
                if (isInputData)
                {
                    permanentActions.Add(new RunFlowFromInputAction(componentRegistrationId));               
                }
                else
                {
                    // Version comparison needs a history folder. The folder path is split on '/',
                    // or an empty array is used when the path is null.
                    if (canView && !string.IsNullOrEmpty(HistoryFolderID))
                    {
                        permanentActions.Add(new CompareFlowsHistoryAction(componentRegistrationId,
                            "Compare Versions - " + Name, FolderFullPath?.Split('/') ?? new string[0]));
                    }

                    // Takes the first non-empty alias, or null when the service returns null or
                    // only empty entries. An empty-string alias therefore never reaches the
                    // branches below.
                    var alias = (EntityAliasService.Instance.GetEntityAliases(userContext, componentRegistrationId) ?? new string[0]).FirstOrDefault(a => !string.IsNullOrEmpty(a));
                    // Run, debug and valid-state actions are offered to viewers and also to
                    // administrators who fail canView.
                    if (canAdmin || canView)
                    {
                        if(canView)
                        {
                            permanentActions.Add(new EditObjectAction(typeof(CompareFlows), "Compare to Flow",
                                "",
                                "Compare",
                                "Comparison", new CompareFlows(ComponentRegistrationId),
                                DoNothing) { OkActionName = "COMPARE", CancelActionName = null });

                            permanentActions.Add(new EditObjectAction(typeof(CompareFlows), "Compare to History", 
                                "", 
                                "Compare", 
                                "Comparison", new CompareFlowsWithHistory(this), 
                                DoNothing) {OkActionName = "COMPARE", CancelActionName = null});

                        }
                        

                        // The flow is loaded here to read its form host type. Side panel and new
                        // window are mutually exclusive flags derived from that single value.
                        var hostType = FormHostHelper.GetForFlow(FlowEngine.LoadFlowByID(ComponentRegistrationId));
                        var runInSidePanel = FormHostType.SidePanel == hostType;
                        var runInNewWindow = FormHostType.InNewWindow == hostType;

                        // Run Flow
                        permanentActions.Add(new RunFlowAction(componentRegistrationId) { RunInSidePanel = runInSidePanel, RunInNewWindow = runInNewWindow, Category = null, Order = 0, DisplayType = ActionDisplayType.Primary});

                        // The dialog variant forces RunInSidePanel to false, and the side-panel
                        // variant below forces it to true, regardless of the host type.
                        permanentActions.Add(new RunFlowAction("Run Flow In Dialog", "Run", componentRegistrationId, "Runs the flow")
                        {RunInSidePanel = false, Category = "Run [Advanced]", Order = 0});
                        permanentActions.Add(new RunFlowAction("Run Flow In Side Panel", "Run", componentRegistrationId, "Runs the flow")
                        { RunInSidePanel = true, Category = "Run [Advanced]", Order = 0 });
                        // Profiling sorts after the run actions through Order 1.
                        permanentActions.Add(new ProfileFlowAction(componentRegistrationId) { Category = "Run [Advanced]", Order = 1});

                        // With no alias there is a single new-window action. With an alias there
                        // are two: one that opens through the alias and one labelled as running
                        // without it.
                        if (string.IsNullOrEmpty(alias))
                        {
                            permanentActions.Add(new OpenFlowInNewWindowAction("Run Flow In New Window", null, "Run [Advanced]") { Width = 1024, Height = 768 });
                        }
                        else
                        {
                            permanentActions.Add(new OpenFlowInNewWindowAction("Run Flow In New Window [Without URL Alias]", null, "Run [Advanced]") { Width = 1024, Height = 768 });
                            permanentActions.Add(new OpenFlowInNewWindowAction("Run Flow In New Window", null, "Run [Advanced]", alias) { Width = 1024, Height = 768 });
                        }

                        // Unit tests are looked up with the context from UserContextHolder, not
                        // with the userContext parameter.
                        UnitTest[] unitTests = FlowDebugService.Instance.GetUnitTestsForFlow(UserContextHolder.GetCurrent(),componentRegistrationId);

                        // The label tells the user whether debugging will also run existing unit
                        // tests. Only the text changes, not the action type.
                        permanentActions.Add(new DebugFlowAction(unitTests.IsEmpty() ? "Debug Flow" : "Debug Flow (Run Unit Tests)", componentRegistrationId) { Category = "Run [Advanced]", SubCategory = "Debugging" });

                        // Valid states are offered only when there is no extension data or when it
                        // is an action classification extension.
                        if (ExtensionData == null || ExtensionData is ActionClassificationExtension)
                        {
                            string validStates = "";
                            // Existing states are joined one per line to prefill the long-text
                            // box. They remain an empty string when none are stored.
                            if (ExtensionData != null && GetExtensionData<ActionClassificationExtension>().ValidInStates != null)
                            {
                                validStates = string.Join(Environment.NewLine, GetExtensionData<ActionClassificationExtension>().ValidInStates);
                            }
                            // The saved text goes to FlowExtensionData.SaveDefinedValidStates,
                            // with the prompt asking for one state per line.
                            permanentActions.Add(new GetStringAction("Define Valid States", "Define Valid States", "Manage", new InvokeServiceParamMethod<string>(FlowExtensionData.SaveDefinedValidStates),
                                  "Define Valid States", "Define States One per line", validStates, GetTextType.LongText){OkActionName = "DONE", CancelActionName = null});
                        }
                    }

                    
                    // Creating a flow in the same folder needs canDelete and the flow designer
                    // licence. It is filed under Edit.
                    if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FlowDesigner))
                    {
                        permanentActions.Add(new CreateFlowAction(componentRegistrationId) { FolderId = this.EntityFolderID, Category = "Edit"});
                    }
                    if (canView)
                    {
                        if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FlowDesigner))
                        {
                            // The primary uncategorised edit is the default grid action. The
                            // Edit-category duplicate is explicitly not the default.
                            permanentActions.Add(new EditFlowAction(componentRegistrationId) { Category = null, Order = 1, IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary});
                            permanentActions.Add(new EditFlowAction(componentRegistrationId) { Category = "Edit", Order = 1, IsDefaultGridAction = false});


                            permanentActions.Add(new OpenDesignerInNewWindowAction(this) { Category = "Edit" });
                        }
                        // Alias actions need only canView. Create is offered when no alias exists,
                        // and edit plus remove when one does.
                        if (alias == null)
                        {
                            // The alias prompt is prefilled with the entity name, or an empty
                            // string when the name is null.
                            permanentActions.Add(new GetStringAction("Create URL Alias", "Create an alias for this flow", new InvokeServiceParamMethod<string>(EntityAliasService.Instance.AddEntityAlias),
                                "Create Flow Alias", "Alias", EntityName ?? "", GetTextType.ShortText)
                            { Category = "Edit", SubCategory = "Advanced", OkActionName = "SAVE", CancelActionName = null });
                        }
                        else
                        {
                            // The callback compares against the alias captured when the actions
                            // were built. Only when the value changed does it remove the old alias
                            // and then add the new one for this element.
                            permanentActions.Add(new GetStringAction("Edit URL Alias", "Edit flow alias", new InvokeServiceParamMethod<string>((context, entityId, newAlias) =>
                            {
                                if (alias != newAlias)
                                {
                                    EntityAliasService.Instance.RemoveEntityAlias(context, alias);
                                    EntityAliasService.Instance.AddEntityAlias(context, componentRegistrationId, newAlias);
                                }

                            }), "Edit Alias", "Alias", alias, GetTextType.ShortText)
                            { Category = "Edit", SubCategory = "Advanced", OkActionName = "SAVE", CancelActionName = null });
                            // Removal also uses the captured alias. The confirmation title and
                            // message both show it.
                            permanentActions.Add(new YesNoAction("Remove Alias", "Remove flow alias", new InvokeServiceMethod((context, entityId) =>
                            {
                                EntityAliasService.Instance.RemoveEntityAlias(context, alias);

                            }), "Remove Alias " + alias, $"Are you sure you want to remove flow alias '{alias}' ?")
                            { Category = "Edit", SubCategory = "Advanced" });
                        }

                        // And the parameters
                        if (HasConfiguratonData && GetData(false) != null)
                        {
                            // Load failures are swallowed. A null flow then simply skips the
                            // parameter, behaviour and publish actions.
                            Design.Flow.Flow flow = null;
                            try
                            {
                                flow = FlowEngine.LoadFlowByID(ComponentRegistrationId);
                            }
                            catch
                            {
                                // Handled in the main nav actions permission side
                            }

                            if (flow != null)
                            {                                
                                // Flow parameters are edited through a data-context provider built
                                // from the loaded flow's parameter definitions and saved through
                                // SaveFlowParameters.
                                if (hasFlowParameters)
                                {
                                    permanentActions.Add(new EditProviderAction("Set Flow Parameters", null, new DefinedDataContextProvider(flow.GetFlowParameters()), SaveFlowParameters)
                                    { OkActionName = "SAVE", CancelActionName = null });
                                }

                                // Save aware behaviors
                                if (flow.GetFlowBehavior() is ISaveAwareFlowBehavior)
                                {
                                    // A save-aware flow behaviour can contribute extra actions. A
                                    // null or empty result adds nothing.
                                    var more = (flow.GetFlowBehavior() as ISaveAwareFlowBehavior).GetAdditionalActions(this, flow);
                                    if (more != null && more.Length > 0)
                                    {
                                        permanentActions.AddRange(more);
                                    }
                                }

                                if (flow.GetFlowBehavior() is IPlatformEntityActionFilter)
                                {
                                    IPlatformEntityActionFilter filter = flow.GetFlowBehavior() as IPlatformEntityActionFilter;
                                    // The filter sees every action accumulated so far, including
                                    // the base class's. Actions added after this point, such as
                                    // the behaviour selector, publish, move, forms title and
                                    // everything below, are not filtered.
                                    permanentActions = permanentActions.Where(action => filter.ShowAction(this, action)).ToList();
                                }

                                // Behaviors
                                if (flow != null)
                                {
                                    // A dropdown of user-settable flow behaviours, preselecting
                                    // the flow's current behaviour type and name. The choice is
                                    // passed to SetFlowBehaviorCallBack.
                                    var allBehaviorTypes = FlowBehaviorHelper.MakeUserSettableFlowBehaviorsList();
                                    TypeDisplayItem currentBehaviorType = new TypeDisplayItem(flow.GetFlowBehavior().GetType(), flow.GetFlowBehavior().Name);
                                    permanentActions.Add(new MakeObjectSelectionAction("Set Flow Behavior", "Sets a flow behavior to this flow", "Edit", new InvokeServiceParamMethod<object>(SetFlowBehaviorCallBack),
                                        MakeSelectionType.DropDown, "Set Flow Behavior", "Select a flow behavior", "Set", currentBehaviorType, allBehaviorTypes){ SubCategory = "Advanced"});
                                }
                                
                                // Publish to service catalog
                                if (flow != null)
                                {
                                    // Publishing needs a flow with no input data and CanAdd on the
                                    // service catalog folder for the current user from
                                    // UserContextHolder.
                                    if (ArrayUtilities.IsEmpty(flow.InputData) &&
                                        FolderService.Instance.VerifyIHavePermissionToFolder(
                                            UserContextHolder.GetCurrent(), "SERVICE CATALOG FOLDER",
                                            FolderPermission.CanAdd))
                                    {
                                        // The publish form is prefilled with the entity name, and
                                        // PublishFlow handles the result.
                                        permanentActions.Add(new EditObjectAction(typeof(PublishFlowData),
                                            "Publish To Workflow Catalog", null, "Edit",
                                            "Publish Flow", new PublishFlowData() { Name = EntityName }, PublishFlow)
                                        { OkActionName = "PUBLISH", CancelActionName = null });
                                    }
                                }
                                
                            }
                        }
                        if (canEdit)
                        {
                            // Moving a flow needs canEdit, inside the canView block.
                            permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof(ElementRegistration).FullName, "Manage", "Moves Flow to a folder", null));
                        }
                    }
                }
                // The forms title action is added for any viewed flow, including input-data flows.
                if (canView)
                {
                    permanentActions.Add(new SetFormsTitleAction(this));

                }
            }
            //agent flow

            if (isAgentFlow)
            {
                // Agent flows test the raw perm bits instead of canEdit or canView, so the
                // deployment lock, element lock and studio-portal flag do not gate edit or run
                // here. Editing still needs components-folder use and the licence.
                if ((perm & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate || (perm & FolderPermission.CanEdit) == FolderPermission.CanEdit)
                {
                    if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FlowDesigner))
                    {
                        permanentActions.Add(new EditAgentFlowAction(componentRegistrationId) { IsDefaultGridAction = true});
                        permanentActions.Add(new EditAgentFlowAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit"});
                    }
                }
                // Running needs only the CanView bit of perm.
                if ((perm & FolderPermission.CanView) == FolderPermission.CanView)
                {
                    permanentActions.Add(new RunAgentFlowAction(componentRegistrationId));
                }
            }

            /// //////////////////////
            /// Rule Actions
            /// /////////////////////
            if (isRule)
            {
                // As with flows, input-data rules skip compare, edit and unit-test actions.
                if (!isInputData)
                {
                    if (canView)
                    {
                        // Rule comparison uses the same CompareFlows dialog type with a rule
                        // comparison object.
                        permanentActions.Add(new EditObjectAction(typeof (CompareFlows), "Compare to Rule", 
                            "", 
                            "Compare", 
                            "Comparison", 
                            new CompareRules(ComponentRegistrationId), 
                            DoNothing){OkActionName = "COMPARE", CancelActionName = null});

                        permanentActions.Add(new EditObjectAction(typeof (CompareFlows), "Compare to History", "", "Compare",
                            "Comparison", new CompareRulesWithHistory(this), DoNothing)
                        { OkActionName = "COMPARE", CancelActionName = null });

                        // One editor pair is chosen by kind: rule table first, then truth table,
                        // otherwise a plain rule editor. Each pair is a primary button plus an
                        // Edit-category duplicate.
                        if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FlowDesigner))
                        {
                            if (isRuleTable)
                            {
                                permanentActions.Add(new EditRuleTableAction(componentRegistrationId) { IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary });
                                permanentActions.Add(new EditRuleTableAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit" });

                            }
                            else if (isTruthTable)
                            {
                                permanentActions.Add(new EditTruthTableAction(componentRegistrationId) { IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary });
                                permanentActions.Add(new EditTruthTableAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit" });

                            }
                            else
                            {
                                permanentActions.Add(new EditRuleAction(componentRegistrationId) { IsDefaultGridAction = true, DisplayType = ActionDisplayType.Primary });
                                permanentActions.Add(new EditRuleAction(componentRegistrationId) { IsDefaultGridAction = true, Category = "Edit" });
                            }

                        }

                        // Adding a rule unit test needs canView, and the action sits in the
                        // Debugging subcategory.
                        permanentActions.Add(new AddRuleUnitTest(componentRegistrationId) { SubCategory = "Debugging" });
                    }
                }

                // Rule debugging is gated on canAdmin only.
                if (canAdmin)
                {
                    // As for flows, the label changes when unit tests exist.
                    UnitTest[] unitTests = RuleDebugService.Instance.GetUnitTestsForRule(UserContextHolder.GetCurrent(), componentRegistrationId);
                    permanentActions.Add(new DebugRuleAction(unitTests.IsEmpty() ? "Debug Rule" : "Debug Rule (Run Unit Tests)", componentRegistrationId){SubCategory = "Debugging"});
                }

                if (canDelete && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.FlowDesigner))
                {
                    // A truth table gets a table-creation action built from this registration.
                    // Other rules get a rule-creation action built from the id, both placed in
                    // this folder.
                    if (isTruthTable)
                    {
                        permanentActions.Add(new CreateTableAction(this) { FolderId = this.EntityFolderID});
                    }
                    else
                    {
                        permanentActions.Add(new CreateRuleAction(ComponentRegistrationId) { FolderId = this.EntityFolderID });
                    }
                }
                if (canEdit)
                {
                    // The move description names a truth table or a rule according to the element
                    // kind.
                    permanentActions.Add(new MoveEntityToFolderAction(ComponentRegistrationId, typeof(ElementRegistration).FullName, "Manage", isTruthTable ? "Moves Truth Table to a folder" : "Moves Rule to a folder", null));
                }

                // Stored configuration must exist before the rule is loaded. A load failure leaves
                // rule null and skips everything below.
                if (HasConfiguratonData && GetData(false) != null)
                {
                    Design.Flow.Rule rule = null;
                    try
                    {
                        rule = RuleEngine.LoadRuleByID(ComponentRegistrationId);
                    }
                    catch
                    {
                        // Handled in the main nav actions permission side
                    }

                    if (rule != null)
                    {
                        // import/export table action
                        if(isRuleTable)
                        {
                            // Rule tables always get an Export as DMN entry. When the rule cannot
                            // be exported, the entry is an action that only reports why.
                            if (DmnConversion.CanBeExported(rule))
                            {
                                permanentActions.Add(
                                    new DownloadFileAction(
                                        "Export as DMN",
                                        "Export rule table as DMN and Download DMN file",
                                        ProjectConversionService.Instance.ExportAsDmn, new FileInfoData()
                                    ) { Category = "Import/Export" });
                            }
                            else
                            {
                                permanentActions.Add(
                                    new SimpleAction(
                                        "Export as DMN",
                                        "Export Rule Table as DMN and Download DMN file",
                                        () =>
                                        {
                                            // Invoking this action always throws, so the user
                                            // receives the compliance message in place of a file.
                                            throw new BusinessRuleException("Rule Table can not be exported as it is not compliant with DMN standard.");
                                        }
                                    ) { Category = "Import/Export" });
                            }
                        }

                        // Only a default truth table can be converted to a rule table. The new
                        // name is required and defaults to the rule's name.
                        if (canDelete && isDefaultTruthTable)
                        {
                            permanentActions.Add(new GetStringAction("Convert to Rule Table", "Covert Truth Table to Rule Table", "Edit", new InvokeServiceParamMethod<string>((context, id, answer) =>
                            {
                                RuleTableHelper.ConvertFromTruthTable(id, answer);

                            }), "Convert to Rule Table", "New Rule Table Name", rule.Name, GetTextType.RequiredText)
                            { OkActionName = "CONVERT", CancelActionName = null });
                        }

                        // A truth table backed by an external data source can be converted to a
                        // regular truth table, again with a required name defaulting to the rule's
                        // name.
                        if (canDelete && isTruthTable && !string.IsNullOrEmpty(rule.ExternalDataSourceId))
                        {
                            permanentActions.Add(new GetStringAction("Convert to Regular Truth Table", "Covert External Truth Table to regular Truth Table", "Edit", new InvokeServiceParamMethod<string>((context, id, answer) =>
                            {
                                TruthTableExternalDataEngine.ConvertToTruthTable(id, answer);

                            }), "Convert to Truth Table", "New Truth Table Name", rule.Name, GetTextType.RequiredText)
                            { OkActionName = "CONVERT", CancelActionName = null });
                        }

                        // Save Aware behavior
                        var behavior = rule.GetRuleBehavior();
                        if (behavior is ISaveAwareRuleBehavior)
                        {

                            var more = ((ISaveAwareRuleBehavior)behavior).GetAdditionalActions(this, rule);
                            // A null result from the behaviour is replaced by an empty array
                            // before appending.
                            permanentActions.AddRange(more ?? new BaseActionType[0]);
                        }
                        // The behaviour selector appears only when the current behaviour allows
                        // changing it.
                        if (behavior.CanChangeBehavior)
                        {
                            var allBehaviorTypes = TorveNor.Design.EntityActions.RuleBehaviorHelper.MakeUserSettableRuleBehaviorsList();
                            var currentBehaviorType = new TypeDisplayItem(behavior.GetType(), behavior.Name);
                            // The chosen behaviour is passed to SetRuleBehaviorCallBack, with the
                            // current type preselected in the dropdown.
                            permanentActions.Add(new MakeObjectSelectionAction("Set Rule Behavior", "Sets a rule behavior to this rule", "Edit", new InvokeServiceParamMethod<object>(SetRuleBehaviorCallBack),
                               MakeSelectionType.DropDown, "Set Rule Behavior", "Select a rule behavior", "Set", currentBehaviorType, allBehaviorTypes){ SubCategory = "Advanced"});
                        }
                    }
                }
            }

            /// //////////////////
            /// Matrix Actions
            /// /////////////////

            if (isMatrixRule)
            {
                // Matrix rules can be created by anyone with canDelete. No licence check applies
                // here.
                if (canDelete)
                {
                    permanentActions.Add(new CreateMatrixRuleAction(ComponentRegistrationId, EntityFolderID));
                }
                if (canAdmin)
                {
                    // Debugging is gated on canAdmin, and the label shows whether unit tests
                    // exist.
                    UnitTest[] unitTests = MatrixRuleDebugService.Instance.GetUnitTests(UserContextHolder.GetCurrent(), componentRegistrationId);
                    permanentActions.Add(new DebugRuleAction(unitTests.IsEmpty() ? "Debug Matrix Rule" : "Debug Matrix Rule (Run Unit Tests)", componentRegistrationId) { SubCategory = "Debugging"});
                }
                if (canView)
                {
                    // The edit action is primary, uncategorised and the default grid action. It
                    // needs only canView, with no components-folder or licence check.
                    permanentActions.Add(new EditMatrixRuleAction(componentRegistrationId) {DisplayType = ActionDisplayType.Primary, Category = null, Order=1, IsDefaultGridAction = true});
                    permanentActions.Add(new AddMatrixRuleUnitTest(componentRegistrationId){SubCategory = "Debugging"});
                }
                if (HasConfiguratonData && GetData(false) != null)
                {
                    MatrixRule matrixRule = null;
                    try
                    {
                        // Load errors are swallowed as for flows and rules, leaving matrixRule
                        // null.
                        matrixRule = MatrixRuleEngine.GetMatrixRuleById(ComponentRegistrationId);
                    }
                    catch
                    {
                        // Handled in the main nav actions permission side
                    }

                    if (matrixRule != null)
                    {
                        var behavior = matrixRule.GetBehavior();
                        // The as cast yields null for behaviours that are not save-aware, and the
                        // null-coalescing keeps AddRange working with an empty array.
                        permanentActions.AddRange((behavior as ISaveAwareMatrixRuleBehavior)?.GetAdditionalActions(this, matrixRule) ?? new BaseActionType[0]);
                    }
                }
            }

            /// ///////////////////
            /// Text Merge Actions
            /// ///////////////////
            if (isTextMerge)
            {
                // Editing a text merge needs components-folder use and the text merge licence.
                // Preview below has no permission gate.
                if (canEditComponentsFolder && LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.TextMergeDesigner))
                {
                    permanentActions.Add(new EditTextMergeAction(componentRegistrationId) { IsDefaultGridAction = true});
                }
                permanentActions.Add(new PreviewTextMergeAction(componentRegistrationId, SubElementType));
                // The Cell sub-element type gets a second preview that opens the cells view in a
                // new window.
                if (SubElementType == "Cell")
                {
                    permanentActions.Add(new PreviewTextMergeAction(componentRegistrationId, SubElementType) { ViewCellsInMVC = true, Name = "Open Cells View in New Window" });
                }

                if (HasConfiguratonData && GetData(false) != null)
                {
                    // The stored bytes are deserialized into a text merge so its behaviour can
                    // contribute actions. GetData is called a second time here after the null
                    // check.
                    var tm = ObjectGraphSerializer.Deserialize<AbstractTextMerge>(GetData(false),Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.Inherit);
                    var behavior = tm.GetTextMergeBehavior();
                    if (behavior != null)
                    {
                        // Behaviour actions are appended only when the array is non-null and
                        // non-empty.
                        var actions = behavior.GetAdditionalActions(this, tm);
                        if (actions != null && actions.Length > 0)
                        {
                            permanentActions.AddRange(actions);
                        }
                    }
                }
            }

            /// <summary>
            /// COMMON ACTIONS
            /// </summary>
            if (canView)
            {
                // The template toggle is skipped for input-data elements.
                if (!isInputData)
                {
                    // Templates
                    if (isFlow || isForm || isEndForm || isFormBackground || isPage || isReport || isAgentFlow || isRule || isTextMerge || isMatrixRule)
                    {
                        // Exactly one of Make Template or Remove Template Marker is offered,
                        // depending on whether the element is currently a template. Both ask for
                        // confirmation.
                        if (isTemplate)
                        {
                            permanentActions.Add(new ConfirmAction("Remove Template Marker", "Unmarks current item as a template", UnMakeTemplate, "Remove template marker", "Are you sure you want to remove template marker on this item?", "Yes", "No"){Category = "Edit", SubCategory = "Advanced"});
                        }
                        else
                        {
                            permanentActions.Add(new ConfirmAction("Make Template", "Marks current item as a template", MakeTemplate, "Make current item a template", "Are you sure you want to make this item a template?", "Yes", "No"){Category = "Edit", SubCategory = "Advanced"});
                        }
                    } 
                }


                // Naming
                permanentActions.Add(new GetTitleAndDescriptionAction("Set Name and Description", "Set Name and Description", "Edit", new InvokeServiceParamMethod<TitleAndDescription>((usercontext, registrationID, titleAndDescription) =>
                    {
                        // The callback copies the entered description and title onto this
                        // registration and saves it with the invoking user context.
                        // EnsureTitleNotEmpty rejects a blank name.
                        EntityDescription = titleAndDescription.Description;
                        EntityName = titleAndDescription.Title;
                        ConfigurationStorageService.Instance.Save(usercontext, this);
                    }),
                    "Set Name and Description", "Name", new TitleAndDescription(){Description = EntityDescription, Title = EntityName}, TextType.HTML
                ){EnsureTitleNotEmpty = true, OkActionName = "SAVE", CancelActionName = null});

                // Flow unit tests are offered for both flows and rules.
                if (isFlow || isRule)
                {
                    permanentActions.Add(new AddFlowUnitTest(componentRegistrationId) { SubCategory = "Debugging"});
                }
            }

            // The preview image viewer needs CanAdd and an existing preview image for this
            // element.
            if (canAdd && ConfigurationStorageService.Instance.HasPreviewImage(userContext, ComponentRegistrationId))
            {
                permanentActions.Add(new ViewElementPreviewAction());
            }

            // Archived elements and elements with a history folder take mutually exclusive
            // branches. An archive never gets the history navigation and revert actions.
            if (canView && isArchive)
            {
                Folder.Folder folder = GetFolder();
                // Restore is offered only when the archive sits in a folder with history behaviour
                // and no deployment lock is on.
                if (folder != null && folder.GetFolderBehavior() is HistoryFolderBehavior && !deploymentLock)
                {
                    permanentActions.Add(new ConfirmAction("Restore From Backup", "Restores select backup", RestoreBackup, "Restore from backup", "Are you sure you want to replace the current version with the backed up one?", "Yes", "No"));
                }

                // The preview image document id is the registration id followed by ".preview".
                if (DocumentService.Instance.Exists(userContext, ComponentRegistrationId + ".preview"))
                {
                    Document.Document doc = DocumentService.Instance.GetByID(userContext, ComponentRegistrationId +".preview");
                    // The document's own actions are borrowed only when the document is in a
                    // folder.
                    if (!String.IsNullOrEmpty(doc.EntityFolderID))
                    {
                        // Each borrowed action is retargeted to the preview document. Matching is
                        // by substring and in order: a name containing "View" becomes View Preview
                        // Image (order 100) even if it also contains "Download". Other actions are
                        // kept only when they have a category other than Manage, and they are
                        // moved to Preview Actions. The rest are dropped.
                        foreach (BaseActionType action in doc.GetActions(userContext, types))
                        {
                            action.InvokeEntityId = doc.DocumentID;
                            action.InvokeEntityType = doc.GetType().FullName;
                            if (action.Name.Contains("View"))
                            {
                                action.Name = "View Preview Image";
                                action.Order = 100;
                                permanentActions.Add(action);
                            }
                            else if(action.Name.Contains("Download"))
                            {
                                action.Name = "Download Preview Image";
                                action.Order = 101;
                                permanentActions.Add(action);
                            }
                            else if(action.Category != null && action.Category != "Manage")
                            {
                                action.Category = "Preview Actions";
                                permanentActions.Add(action);
                            }
                        }

                    }
                }
            }
            else if (canView && !string.IsNullOrWhiteSpace(HistoryFolderID))
            {
                // Runs only for non-archive elements that have a history folder id.
                ORM<Folder.Folder> folderORM = new ORM<Folder.Folder>();
                Folder.Folder historyFolder = folderORM.Fetch(HistoryFolderID);
                if (historyFolder != null)
                {
                    // Make sure its up to date
                    if (historyFolder.EntityFolderID != this.EntityFolderID)
                    {
                        // The history folder is moved to follow the element's folder. Only the
                        // entity_folder_id column is written.
                        historyFolder.EntityFolderID = this.EntityFolderID;
                        folderORM.Store(historyFolder, false, false, "entity_folder_id");
                    }

                    // Now goto folder
                    permanentActions.Add(new NavigateToFolderAction("Open/View", "Goes to history folder of selected element", null, HistoryFolderID){AllowGroupActions = false, Order = 10, Category = "History/Documentation Actions" });
                    // And add the revert option
                    ElementRegistration[] allElements = historyFolder.GetEntitiesOfType<ElementRegistration>();
                    // Revert needs at least one archived registration and no deployment lock.
                    if (allElements != null && allElements.Length > 0 && !deploymentLock)
                    {
                        // Compile list

                        List<string> elementNames = new List<string>();
                        // Only versions that carry configuration data are listed. Names are sorted
                        // with the default string comparer.
                        foreach (ElementRegistration registration in allElements)
                        {
                            if (registration.HasConfiguratonData)
                            {
                                elementNames.Add(registration.Name);
                            }
                        }
                        elementNames.Sort();
                        // Add option
                        if (elementNames.Count > 0)
                        {
                            // The selected version name is passed to RevertToVersionByName.
                            permanentActions.Add(new MakeStringSelectionAction("Revert To Version", "Reverts To A Version", RevertToVersionByName, MakeSelectionType.ListBox, "Revert To Version", "Versions", "Revert", null, elementNames.ToArray()) { Category = "Manage"});
                        }
                    }

                }
            }

            // Dependency actions use the raw CanView bit, so they appear even under the deployment
            // or element lock and outside the studio portal.
            if ((perm & FolderPermission.CanView) == FolderPermission.CanView)
            {
                // Dependency
                string dependentOn = RenroNix.ModuleResourceDependency.GetDependienciesToObjectDescription(GetType().FullName, componentRegistrationId);
                // The label carries a line count, so a three-line description yields "Used By
                // Entities (3)". The dialog only displays the text, and DoNothing handles the OK.
                if (!string.IsNullOrEmpty(dependentOn))
                {
                    permanentActions.Add(new GetStringAction("Used By Entities (" + StringUtils.CountLines(dependentOn).ToString() + ")", "", "Dependencies",
                        new  InvokeServiceParamMethod<string>(DoNothing),
                        "Uses", "Entities", dependentOn, GetTextType.LongText){OkActionName = "DONE", CancelActionName = null});
                }
                // Dependencies
                string DependienciesTo = RenroNix.ModuleResourceDependency.GetDependienciesFromObjectDescription(GetType().FullName, componentRegistrationId);
                if (!string.IsNullOrEmpty(DependienciesTo))
                {
                    permanentActions.Add(new GetStringAction("Uses Entities (" + StringUtils.CountLines(DependienciesTo).ToString() + ")", "", "Dependencies", 
                        new InvokeServiceParamMethod<string>(DoNothing),
                        "Used By", "Entities", DependienciesTo, GetTextType.LongText){OkActionName = "DONE", CancelActionName = null});
                }
                // The graph browser is added when either direction has any non-whitespace
                // description.
                if (!String.IsNullOrWhiteSpace(dependentOn) || !String.IsNullOrWhiteSpace(DependienciesTo))
                {
                    // For the graph view
                    permanentActions.Add(new BrowseDependenciesAction(this.GetType().FullName, this.ComponentRegistrationId));
                }


                // Renders inputs and outcome scenarios as indented JSON inside pre tags.
                // Default-valued properties are omitted, and each scenario's exit point name is a
                // key whose value is its outputs or the text "[null]".
                permanentActions.Add(new DisplayHtmlTextAction("View Inputs / Outputs", "", "Manage", new InvokeServiceMethodWithAnyReturn((context, id) =>
                {
                    // Build the output
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<pre>");
                    // The JSON writer writes into the same StringBuilder, so its output follows
                    // the opening pre tag.
                    using (JsonWriter writer = new JsonTextWriter(new StringWriter(sb)))
                    {
                        writer.Formatting = Newtonsoft.Json.Formatting.Indented;

                        writer.WriteStartObject();

                        JsonSerializer defaultSerializer = new JsonSerializer();
                        defaultSerializer.DefaultValueHandling = DefaultValueHandling.Ignore;

                        writer.WritePropertyName("Inputs");
                        defaultSerializer.Serialize(writer,InputData);
                        writer.WritePropertyName("Outcome Scenarios");                        
                        // With no outcome scenarios the property value is the literal string
                        // "[null]" rather than an object.
                        if (OutcomeData != null && OutcomeData.Length > 0)
                        {
                            writer.WriteStartObject();
                            foreach (OutcomeScenarioData scenario in OutcomeData)
                            {
                                writer.WritePropertyName(scenario.ExitPointName);
                                if (scenario.OutputData != null && scenario.OutputData.Length > 0)
                                {
                                    defaultSerializer.Serialize(writer, scenario.OutputData);
                                }
                                else
                                {
                                    // A scenario without outputs still gets its key, with "[null]"
                                    // as the value.
                                    writer.WriteValue("[null]");
                                }
                            }
                            writer.WriteEndObject();
                        }
                        else
                        {
                            writer.WriteValue("[null]");
                        }

                        writer.WriteEndObject();
                        // Closing the writer flushes it before the closing pre tag is appended to
                        // the builder.
                        writer.Close();
                    }
                    sb.Append("</pre>");
                    
                    return sb.ToString();
                })));
            }

            // Replacing data inside the configuration needs canAdmin, stored configuration data
            // and no deployment lock.
            if (canAdmin && HasConfiguratonData && !deploymentLock)
            {
                permanentActions.Add(new EditProviderAction("Replace Data In Configuration (Advanced)", null, "Manage", new ReflectionContextProvider(new RenameVariables()), (sender, args) =>
                {
                    // Nothing happens unless the dialog was saved and the user ticked
                    // UnderstandRisk on the rename options.
                    if (args.Result == EditCompleteType.Saved)
                    {
                        var target = (sender as ReflectionContextProvider)?.Target as RenameVariables;
                        if (target != null && target.UnderstandRisk)
                        {
                            // A backup labelled with the current time is created before the bytes
                            // are changed.
                            ElementRegistrationBackup.CreateBackup(userContext, this, $"Backup before rename {DateTime.Now}", null, null, null);

                            byte[] data = GetData(false);
                            var dict = new Dictionary<string, string>();
                            // Exactly one mapping is applied, from FromName to ToName.
                            dict[target.FromName] = target.ToName;
                            // References in the stored bytes are rewritten through WritableHelper,
                            // and the result replaces the element's data.
                            data = WritableHelper.ReplaceReferences(data, dict, this, false);
                            SetData(data);

                            // The completion popup goes to the root user's account, sent under a
                            // system context, and only when that account id can be resolved.
                            if (UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID != null)
                            {
                                NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID, UserIdentifierType.AccountID, new NotificationMessage($"Rename Data In {EntityName} Completed", "Backup created prior to rename.")
                                    { PopupLocation = PopupLocation.Side });
                            }
                        }
                    }
                }){OkActionName = "RENAME DATA", CancelActionName = null});
            }

            if (canView)
            {
                // Setting the owner needs canView, and the chosen account id is passed to
                // SetOwner.
                permanentActions.Add(new SelectAccountAction("Set Owner", "", "Manage", new InvokeServiceParamMethod<string>(SetOwner)));
            }

            // The accumulated list, including base, behaviour and borrowed actions, is copied to
            // an array.
            return permanentActions.ToArray();
        }
    }
}
