/*
 * Supplies the folder behavior for rule/flow set folders: the actions offered, the view pages, an
 * HTML description, and an editable property provider for each element's parameters.
 * GetFolderActions first calls FlowSetFolderData.SyncFlowData so the folder's stored parameter
 * list has an entry for each configurable element. Hierarchy sets then get an "Edit Parameters"
 * action built on GetProvider; other set types get a "Create" action instead. The provider's
 * entries wrap the same FlowParmData and DataPair objects held in the folder's FlowSetFolderData,
 * so edits change them in place and DataSaver.SaveData stores the folder's extension data when
 * editing completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;

namespace Decisions.FlowSets
{
    /// <summary>
    /// GetViewPages and OnBehaviorAssigned call the base class first; the other overrides here
    /// replace the base result outright.
    /// </summary>
    public class FlowSetFolderBehavior : FlowSetBaseFolderBehavior
    {
        /// <summary>
        /// Result order is fixed: the edit or create action, then proposed actions in the
        /// categories Manage, Designer Repository and Import/Export, then any
        /// NavigateToFolderAction, then the element create actions. Proposed actions outside these
        /// are dropped.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> ret = new List<BaseActionType>();

            // Syncing here means the entries GetProvider looks up already exist when the action is
            // built; GetProvider syncs again itself.
            FlowSetFolderData.SyncFlowData(folder.FolderID);
          
            FlowSetTemplateFolderData data = TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataForFolder(folder);
            if (data.FlowSetType == FlowSetTemplateType.Hierarchy)
            {
                var contexts = Folder.GetEntitiesInFolder<ElementRegistration>(TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetFlowSetFolder(folder).FolderID);

                // The action appears only when the set folder holds at least one
                // ElementRegistration. Its completion handler is bound to a DataSaver that
                // captures this folder.
                if (contexts.Length != 0)
                    ret.Add(new EditProviderAction("Edit Parameters", "", GetProvider(folder), new TorveNor.Design.Properties.ContextProviderEditCompleteEventHandler( new DataSaver(folder).SaveData))
                        {DisplayType = ActionDisplayType.Secondary, Order = -100, OkActionName = "SAVE", CancelActionName = null});
            }
            else
            {
                // The container keeps the folder id and type name, and its AddFolderFromData
                // method is the delegate run when the user confirms.
                TorveNor.Design.Flow.RuleSet.AddFlowSetFolderData _createDataContainer = new TorveNor.Design.Flow.RuleSet.AddFlowSetFolderData(folder.FolderID, data.FlowSetTypeName);
                EditObjectAction createAction = new EditObjectAction(typeof(TorveNor.Design.Flow.RuleSet.AddFlowSetFolderData), "Create " + data.FlowSetTypeName, null,
                                                                     "Create " + data.FlowSetTypeName, _createDataContainer,
                                                                     new SimpleDelegate(_createDataContainer.AddFolderFromData))
                    {
                        RefreshScope = ActionRefreshScope.None,
                        DisplayType = ActionDisplayType.Primary,
                        ActionAddsType = typeof (Folder),
                        OkActionName = "CREATE",
                        CancelActionName = null
                    };
                ret.Add(createAction);
            }

            ret.AddRange(proposedActions.Where(a => a.Category == "Manage"));

            ret.AddRange(proposedActions.Where(a => a.Category == "Designer Repository"));
            ret.AddRange(proposedActions.Where(a => a.Category == "Import/Export"));
            ret.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));

            // Create actions for the set's elements, with generic create turned off and no
            // explicit target folder.
            ret.AddRange(
                TorveNor.Design.Flow.RuleSet.SetElementActions.GetCreateActions(data, folder.FolderID,
                    allowGenericCreate: false,
                    targetFolder: null)
            );

            return ret.ToArray();
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> ret = new List<ViewPageData>();

            // Base pages are kept unless their name contains "Design" (a case-sensitive match), so
            // the set designer added below stands in for them.
            ret.AddRange(base.GetViewPages(folder).Where(f => !f.ViewPageName.Contains("Design")));

            // Both set pages are offered for the same four display types.
            ret.Add(new SilverlightPortalPage(FLOWSET_DESIGNER_PAGENAME, 0, null, FLOWSET_DESIGNER_PAGEID) { DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.HtmlWithSilverlight, DisplayType.Html, DisplayType.HtmlTablet } });
            ret.Add(new SilverlightPortalPage("Rule/Flow Set View", 0, null, "52a1278c-1402-48fd-9838-cb1dad9d102f") { DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.HtmlWithSilverlight, DisplayType.Html, DisplayType.HtmlTablet } });
            return ret.ToArray();
        }

        /// <summary>
        /// Folder and template names are HTML-encoded because they go straight into markup. The
        /// builder is then passed on so GetTemplateDescription can append the template data and
        /// return the final text.
        /// </summary>
        public override string GetFolderEntityDescription(Folder f, string currentDescription, bool forHeader)
        {
            FlowSetTemplateFolderData data = TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetDataForFolder(f);
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<b>Rule/Flow Set</b><br/>");
            builder.AppendLine("<br/>");
            builder.AppendLine("<b>Template Name : </b> " + System.Net.WebUtility.HtmlEncode(TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetFlowSetFolder(f).EntityName) + "<br/>");
            builder.AppendLine("<b>Name : </b> " + System.Net.WebUtility.HtmlEncode(f.EntityName) + "<br/>");

              
            builder.AppendLine("<br/>");
                 
            return FlowSetTemplateFolderBehavior.GetTemplateDescription(builder, data);

        }

        public override void OnBehaviorAssigned(Folder f)
        {
            base.OnBehaviorAssigned(f);
            // For Hierarchy sets this runs the run-set rule and data-extension flow lookups for
            // the folder as soon as the behavior is attached.
            FlowSetFolderData.CheckForSetControlRules(f);
        }
        public override Type GetFolderExtensionDataType()
        {
            // GetProvider and DataSaver rely on the folder's extension data being this type.
            return typeof (FlowSetFolderData);
        }

        public override string GetFolderShortTypeName(Folder f)
        {
            return "Rule Set";
        }

        /// <summary>
        /// Holds the folder so a handler with the provider-edit signature can store that folder's
        /// extension data; sender and args are not used.
        /// </summary>
        class DataSaver
        {
            private Folder f;
            public DataSaver(Folder f)
            {
                this.f = f;
            }
            internal void SaveData(TorveNor.Design.Properties.IContextProvider sender, TorveNor.Design.Properties.ContextProviderEditCompleteEventArgs args)
            {

                // With no extension data nothing is written. SetDirty is called before Store so
                // the entity counts as changed.
                if(f.ExtensionData != null)
                {
                    f.ExtensionData.SetDirty();
                    new DynamicORM().Store(f.ExtensionData);
                }
            }
        }

        /// <summary>
        /// Builds one named sub-provider per flow or rule element that has a stored FlowParmData
        /// entry. Each holds a "Run" toggle plus one entry per QuameVex-typed input that has a
        /// stored DataPair of the same name. Elements without an entry get no sub-provider.
        /// </summary>
        public TorveNor.Design.Properties.CompositeContextProvider GetProvider(Folder f)
        {
            FlowSetFolderData.SyncFlowData(f.FolderID);

            // The `as` cast yields null when the extension data is any other type.
            FlowSetFolderData data = f.ExtensionData as FlowSetFolderData;
          var contexts = Folder.GetEntitiesInFolder<ElementRegistration>(TorveNor.Design.Flow.RuleSet.RuleSetUtility.GetFlowSetFolder(f).FolderID);


            TorveNor.Design.Properties.CompositeContextProvider ret = new TorveNor.Design.Properties.CompositeContextProvider();
          
            foreach (var item in contexts)
            {

                // Entries are matched by FlowId against the element's ComponentRegistrationId;
                // only the first match is used.
                var i = data.FlowParameters.FirstOrDefault(fi => fi.FlowId == item.ComponentRegistrationId);
                if (i != null)
                {
                    List<TorveNor.Design.Properties.AbstractDefinedData> definedData = new List<TorveNor.Design.Properties.AbstractDefinedData>();
                    // Bound to the FlowParmData itself, so toggling it sets RunFlow on the stored
                    // entry.
                    definedData.Add(new FlowRunDefinedData(item.EntityName,"Run " + item.EntityName, typeof(bool),false, i));
                    // add the specific items..
                    if (item.ElementAttribute.Contains(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow))
                    {
                        TorveNor.Design.Flow.Flow _flow =  TorveNor.Design.Flow.FlowEngine.GetFlow(item.ComponentRegistrationId);
                        if (_flow.InputData != null)
                        {
                            foreach (TorveNor.Design.Flow.Mapping.DataDescription input in _flow.InputData)
                            {

                                // Only QuameVex-typed inputs become editable; their native type
                                // sets the property type.
                                if (input.Type is TorveNor.Design.Flow.Mapping.QuameVex)
                                {
                                    // Inputs with no stored pair of that name are left out rather
                                    // than added here.
                                    var v = i.Data.FirstOrDefault(d => d.Name == input.Name);
                                    if (v != null)
                                    {
                                        definedData.Add(new DataPairDefinedData(item.EntityName, input.Name,
                                            (input.Type as QuameVex).GetNativeType(), input.IsList, v));
                                    }
                                }
                            }
                        }
                    
                        ret.AddProvider(item.EntityName, new TorveNor.Design.Properties.DefinedDataContextProvider(definedData.ToArray()));
                    }

                    else if (item.ElementAttribute.Contains(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Rule))
                    {
                       var r = TorveNor.Design.Flow.RuleEngine.LoadRuleByID(item.ComponentRegistrationId, false, true,
                            false);
                        // When the rule can't be loaded or has no inputs, the sub-provider still
                        // gets added, holding only the run toggle.
                        if (r != null && r.InputData != null)
                        {
                            foreach (TorveNor.Design.Flow.Mapping.DataDescription input in r.InputData)
                            {

                                if (input.Type is TorveNor.Design.Flow.Mapping.QuameVex)
                                {
                                    var v = i.Data.FirstOrDefault(d => d.Name == input.Name);
                                    if (v != null)
                                    {
                                        definedData.Add(new DataPairDefinedData(item.EntityName, input.Name,
                                            (input.Type as QuameVex).GetNativeType(), input.IsList, v));
                                    }
                                }
                            }
                        }
                        
                        ret.AddProvider(item.EntityName, new TorveNor.Design.Properties.DefinedDataContextProvider(definedData.ToArray()));

                    }



                }
            }


            return ret;
        }

        public override bool? CanBeRootFolder()
        {
            // These folders are never offered as root folders.
            return false;
        }


        public override ImageInfo GetIcon()
        {
            // The icon is looked up by its "ruleset-folder" key.
            return TorveNor.ServiceLayer.PlatformEntityImageProvision.GetEntityIcon("ruleset-folder");
        }

    }
}
