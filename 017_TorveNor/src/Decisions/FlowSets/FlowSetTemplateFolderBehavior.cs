/*
 * Works out the actions, view pages, description and icon for a rule set base folder from the
 * FlowSetTemplateFolderData extension data on that folder. GetFolderActions starts from the base
 * and proposed actions, keeps only certain categories, and then adds setup, create, interceptor
 * and integration actions, depending on the caller's rights and the template settings. The setup
 * action saves through Store, which persists the data and then syncs the flows.
 * GetFolderEntityDescription builds an HTML summary and hands the template fields to
 * GetTemplateDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Data.ORMapper;
using TorveNor;

namespace Decisions.FlowSets
{
    public class FlowSetTemplateFolderBehavior : FlowSetBaseFolderBehavior
    {
        /// <summary>
        /// The order of the list sets its starting order: unit test actions come first, then admin
        /// actions, create, repository, import/export, subfolder navigation, element create,
        /// interceptor and integration actions. Explicit Order values (-101, -100) can reorder some
        /// of them.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // A null result from the base is treated as an empty array, so the Unit Test filter
            // below never dereferences null.
            BaseActionType[] folderActions = base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0];

            actions.AddRange(folderActions.Where(a => a.Category == "Unit Test"));

            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Setup and Manage actions appear only for accounts that hold the portal administrator
            // right or have CanAdministrate permission on this specific folder.
            if (userContext.GetAccount().GetUserRights<PortalAdministratorModuleRight>() != null
                || FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, userContext.GetAccount(), FolderPermission.CanAdministrate))
            {
                var templateData = folder.ExtensionData as FlowSetTemplateFolderData;
                actions.Add(new EditObjectAction(typeof(FlowSetTemplateFolderData), "Setup Rule Set", "", "Setup Rule Set", templateData, null, Store)
                {
                    DisplayType = ActionDisplayType.Secondary,
                    Order = -101,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });

                // Manage
                actions.AddRange(proposedActions.Where(a => a.Category == "Manage"));
            }

            // Without template extension data the folder cannot be described or acted on, so the
            // method stops with an exception that names the folder id.
            FlowSetTemplateFolderData templateFolderData = folder.ExtensionData as FlowSetTemplateFolderData;
            if(templateFolderData == null)
            {
                throw new Exception("FlowSetTemplateFolderData is not set on folder with Id: " + folder.FolderID);
            }

            // Simple rule sets get no "Create …" action. For other types, the label comes from
            // FlowSetTypeName; a type name of "Region", for example, yields "Create Region".
            if (templateFolderData.FlowSetType != FlowSetTemplateType.Simple)
            {
                var data = new AddFlowSetFolderData(folder.FolderID, templateFolderData.FlowSetTypeName);
                string actionName = "Create " + templateFolderData.FlowSetTypeName;
                actions.Add(new EditObjectAction(typeof(AddFlowSetFolderData), actionName, null, actionName, data, data.AddFolderFromData)
                {
                    RefreshScope = ActionRefreshScope.None,
                    DisplayType = ActionDisplayType.Primary,
                    ActionAddsType = typeof(Folder),
                    OkActionName = "CREATE",
                    CancelActionName = null
                });
            }

            actions.AddRange(proposedActions.Where(a => a.Category == "Designer Repository"));
            actions.AddRange(proposedActions.Where(a => a.Category == "Import/Export"));
            // NavigateToFolderAction items are added only if an earlier category filter has not
            // already added them, so a navigation action that is also in, say, Import/Export does
            // not appear twice.
            actions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction && actions.Contains(a) == false)); // Subfolder actions

            // Adds the create actions for set elements of this template, keyed by the template's
            // EntityId.
            actions.AddRange(SetElementActions.GetCreateActions(templateFolderData, templateFolderData.EntityId, false, null));

            if (templateFolderData.InterceptorRules)
            {
                // The confirm callback reruns the interceptor rules for this folder, passing the
                // current local time.
                actions.Add(new ConfirmAction("Run Interceptor Rules", null, "Process Interceptor Data?", "Confirm", () =>
                {
                    RuleSetUtility.RerunInterceptRules(folder.FolderID, DateTime.Now);
                })
                {
                    DisplayType = ActionDisplayType.Primary
                });
            }

            // The integration details action appears only when the folder holds an element
            // registration whose BehaviorType matches RunFlowSetFlowBehavior. It opens that
            // registration's service call API in a new 1200x700 window.
            var integrationStuff = Folder.GetEntitiesInFolder<ElementRegistration>(folder.FolderID);
            if (integrationStuff != null && integrationStuff.Any())
            {
                var stepComponent = integrationStuff.FirstOrDefault(e => e.BehaviorType == typeof(RunFlowSetFlowBehavior).FullName);
                if (stepComponent != null)
                {
                    actions.Add(new ViewServiceCallAPIAction("View Integration Details", "View Integration Details", null, 
                        stepComponent.ComponentRegistrationId, ElementType.Flow)
                    {
                        Height = 700,
                        Width = 1200,
                        OpenInNewWindow = true,
                        DisplayType = ActionDisplayType.Secondary,
                        Order = -100
                    });
                }
            }

            return actions.ToArray();
        }

        public override bool? CanBeRootFolder()
        {
            return true;
        }

        public override string GetFolderShortTypeName(Folder f)
        {
            return "Rule Set Base";
        }

        /// <summary>
        /// Inherited pages whose name contains "Design" (case-sensitive) are dropped, which also
        /// removes names such as "Designer". The visualization page and the set view page are then
        /// appended, and both are available on Silverlight, HTML and tablet displays.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>();

            pages.AddRange(base.GetViewPages(folder).Where(f => !f.ViewPageName.Contains("Design")));
            
            pages.Add(new SilverlightPortalPage(FLOWSET_DESIGNER_PAGENAME, 0, null, FLOWSET_DESIGNER_PAGEID)
            {
                DisplayType = new[] { DisplayType.Silverlight, DisplayType.HtmlWithSilverlight, DisplayType.Html, DisplayType.HtmlTablet }
            });

            pages.Add(new SilverlightPortalPage("Rule/Flow Set View", 0, null, "52a1278c-1402-48fd-9838-cb1dad9d102f")
            {
                DisplayType = new[] { DisplayType.Silverlight, DisplayType.HtmlWithSilverlight, DisplayType.Html, DisplayType.HtmlTablet }
            });
            return pages.ToArray();
        }

        public override Type GetFolderExtensionDataType()
        {
            return typeof(FlowSetTemplateFolderData);
        }

        /// <summary>
        /// Save callback for the "Setup Rule Set" action. The object is stored through DynamicORM
        /// first, and only afterwards does FlowSetTemplateFolderData sync its flows, so syncing
        /// runs against the data that was just saved.
        /// </summary>
        private void Store(AbstractUserContext usercontext, object obj)
        {
            IORMEntity store = obj as IORMEntity;
            DynamicORM orm = new DynamicORM();
            orm.Store(store);

            var templateFolderData = obj as FlowSetTemplateFolderData;
            if (templateFolderData != null)
            {
                templateFolderData.SyncAllFlows();
            }
        }

        /// <summary>
        /// The heading depends on the type: Parameterized and Simple have their own titles, and
        /// every other type is described as a hierarchy set. The entity name is HTML-encoded before
        /// it is inserted.
        /// </summary>
        public override string GetFolderEntityDescription(Folder f, string currentDescription, bool forHeader)
        {
            FlowSetTemplateFolderData data = f.GetExtensionData<FlowSetTemplateFolderData>();

            StringBuilder sb = new StringBuilder();
            if (data.FlowSetType == FlowSetTemplateType.Parameterized)
            {
                sb.AppendLine("<b>Parameterized Rule/Flow Set</b><br/>");
            }
            else if (data.FlowSetType == FlowSetTemplateType.Simple)
            {
                sb.AppendLine("<b>Rule/Flow Set</b><br/>");
            }
            else
            {
                sb.AppendLine("<b>Hierarchy Rule/Flow Set</b><br/>");
            }
            sb.AppendLine("<br/>");
            sb.AppendLine("<b>Name : </b> " + System.Net.WebUtility.HtmlEncode(f.EntityName) + "<br/>");

            sb.AppendLine("<br/>");
            return GetTemplateDescription(sb, data);
        }

        /// <summary>
        /// Appends to the builder the caller passes in and returns the whole builder text, so any
        /// header the caller wrote stays in front of the template details.
        /// </summary>
        internal static string GetTemplateDescription(StringBuilder sb, FlowSetTemplateFolderData d)
        {
            sb.AppendLine("<b>Type: </b> " + d.UsageType.ToString() + "<br/>");
            // The scoring strategy line appears only for Scoring usage, and the rule output line
            // below appears only for DataReturn usage.
            if (d.UsageType == FlowSetTemplateUsage.Scoring)
            {
                sb.AppendLine("<b>Scoring Type: </b> " + d.ScoringStrategy.ToString() + "<br/>");
            }

            sb.AppendLine("<br/>");

            // One list item per flow input. An input named Amount whose type Name is Decimal and
            // whose IsList is false renders as "<li>Amount [Decimal, List:False]</li>". When there
            // are no inputs, no list is written at all.
            if (ArrayUtilities.IsNotEmpty(d.FlowInputs))
            {
                sb.AppendLine("<b>Inputs: </b> <br/>");
                sb.AppendLine("<ul>");
                Array.ForEach(d.FlowInputs, fi => sb.AppendLine($"<li>{fi.Name} [{fi.Type.Name}, List:{fi.IsList}]</li>"));
                sb.AppendLine("</ul>");
            }

            if(d.UsageType == FlowSetTemplateUsage.DataReturn)
            {
                sb.AppendLine("<br/>");
                sb.AppendLine("<b>Rule Output: </b>" + d.RuleOutputType.Name + "<br/>");
            }

            sb.AppendLine("<br/>");
            sb.AppendLine("<b>Service Integration Type: </b> " + d.IntegrationType.ToString() + "<br/>");
            sb.AppendLine("<b>Service Data Format: </b> " + d.ServiceDataFormat.ToString() + "<br/>");
            sb.AppendLine("<b>Service Reference Type: </b> " + d.ServiceReferenceType.ToString() + "<br/>");

            sb.AppendLine("<b>Web/WCF Service: </b> " + d.GenerateService.ToString() + "<br/>");
            // The service and method names are listed only when GenerateService is true, even
            // though the flag itself is always printed.
            if (d.GenerateService)
            {
                sb.AppendLine("  <b>Service Name: </b> " + d.GeneratedServiceName + "<br/>");
                sb.AppendLine("  <b>Service Method Name: </b> " + d.GeneratedServiceMethodName + "<br/>");
            }
            return sb.ToString();
        }

        public override ImageInfo GetIcon()
        {
            return PlatformEntityImageProvision.GetEntityIcon("ruleset-folder");
        }
    }
}
