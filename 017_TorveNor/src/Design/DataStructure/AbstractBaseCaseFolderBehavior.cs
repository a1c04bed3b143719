/*
 * Supplies the shared folder behavior for case folders: how folder states and assignments are
 * cached, which actions a case folder offers, two extra view pages, and the name/value data
 * exposed to page design. GetFolderActions starts from the base action list and renames its
 * add-comment action. It then adds a state-change radio selection whose callback, ChangeState,
 * stores the chosen state. Next come the actions of assignments the current user holds, and, for
 * studio portal administrators, a display action listing the data from
 * GetAdditionalFolderViewData. The case definition is looked up by DefinitionID in the
 * CaseDataStructure entity cache. GetContext exposes the folder's extension data through a
 * reflection-based context provider that is registered before it is returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Comment;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Abstract base for behaviors of folders that each hold a single case, built on the
    /// defined-folder extension behavior.
    /// </summary>
    public abstract class AbstractBaseCaseFolderBehavior : AbstractDefinedFolderExtensionBehavior
    {
        public const string VIEW_PAGE_NAME = "Case View";

        /// <summary>
        /// FolderState and Assignment entities use the default time-based ORM cache configuration;
        /// every other type falls through to the base choice.
        /// </summary>
        protected override string GetCacheConfigurationNameForType(Type t)
        {
            if (t == typeof(FolderState))
                return Constants.DEFAULT_ORM_TIME_CACHE_CONFIG;

            if (t == typeof(Assignment))
                return Constants.DEFAULT_ORM_TIME_CACHE_CONFIG;

            return base.GetCacheConfigurationNameForType(t);
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // The base actions go in first so that the built-in add-comment action can be found
            // among them and relabelled.
            BaseActionType[] builtInActions = base.GetFolderActions(folder, proposedActions, types);
            actions.AddRange(builtInActions);

            // Always show the Add Notes action
            BaseActionType baseAddCommentAction = actions.FirstOrDefault((a) =>
            {
                return a.ActionAddsType == typeof(Comment);
            });

            // The base list may offer no action that adds a Comment, hence the null check;
            // clearing Category and SubCategory takes the action out of any grouping.
            if (baseAddCommentAction != null)
            {
                baseAddCommentAction.Category = null;
                baseAddCommentAction.SubCategory = null;
                baseAddCommentAction.Name = "Add Notes";
            }

            // GetById can return null when the definition is not in the cache, so the state action
            // below checks cds before using it.
            CaseDataStructure cds = EntityCache<CaseDataStructure>.GetCache().GetById(DefinitionID);

            // Show the Actions, if they exist
            if (cds != null && cds.ChangeCaseStateAction && ArrayUtilities.IsNotEmpty(Folder.GetEntitiesInFolder<FolderState>(folder.FolderID)))
            {
                // State names come from ExpectedFolderState entities in the case type's extension
                // folder, sorted by their Order.
                string[] states = GetCaseStates(cds.ExtensionFolderId);
            
                // folder.State is passed as the current selection, and ChangeState is the callback
                // that receives the chosen answer.
                AddStringSelectionAction addFolderAssign = new AddStringSelectionAction("Change State", null, null, ChangeState, MakeSelectionType.RadioGroup, "Change State", "New State", folder.State, states.ToArray(), false);

                addFolderAssign.ProcessButtonText = "Change State";
                addFolderAssign.CancelActionName = null;

                actions.Add(addFolderAssign);
            }

            Assignment[] folderAssignments = Folder.GetEntitiesInFolder<Assignment>(folder.FolderID);

            if (folderAssignments != null)
            {
                foreach (Assignment assignment in folderAssignments)
                {
                    // An assignment adds actions only when it is current, is leased by this user
                    // or unleased, and the root user's account is effectively assigned to it.
                    if (assignment.IsCurrent && assignment.AmILeaseHolderOrUnleased(false) && AssignmentService.Instance.IsAccountEffectivelyAssignedTo(UserContextHolder.GetRootUserContext(), UserContextHolder.GetRootUserContext().GetAccount().AccountID, assignment.AssignmentId))
                    {
                        if (assignment.Handler != null)
                        {
                            foreach (BaseActionType action in assignment.Handler.GetAssignmentActions(UserContextHolder.GetRootUserContext(), assignment))
                            {
                                // The invoke target is set to the assignment rather than the
                                // folder, so the action runs against the assignment.
                                action.InvokeEntityId = assignment.AssignmentId;
                                action.InvokeEntityType = assignment.GetType().FullName;
                                // A "Mark Complete" yes/no action for an assignment named "Review"
                                // becomes "Mark Complete [Review]" under "Assignments", so several
                                // assignments stay apart in the list.
                                if (action is YesNoAction && action.Name.Contains("Mark Complete"))
                                {
                                    action.Category = "Assignments";
                                    action.Name = string.Format("{0} [{1}]", action.Name, assignment.EntityName);
                                }
                                // Every assignment action is shown as Primary, whatever display
                                // type the handler gave it.
                                action.DisplayType = ActionDisplayType.Primary;
                                actions.Add(action);
                            }
                        }
                    }

                }
            }

            // Kept nullable so that a failed lookup leaves it null, and then the data-names action
            // below is not offered.
            FolderPermission? folderPermission = null;
            try
            {
                // The lookup runs under a system user context but checks the current user's
                // account.
                folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
            }
            catch (Exception)
            {

            }
            
            // The bitwise test needs every CanAdministrate bit set in the effective permission,
            // and the user must also be in the studio portal.
            if (UserContextHolder.GetCurrent().StudioPortal && folderPermission != null && ((int)FolderPermission.CanAdministrate & (int)folderPermission) == (int)FolderPermission.CanAdministrate)
            {
                DataPair[] datapairs = GetAdditionalFolderViewData(folder);

                actions.Add(new DisplayStringAction("View Data Names for Page Design", "This action shows you all the data names for this folder that can be used with various page parts to make custom pages.", BaseActionType.ACTION_CATEGORY_MANAGE, GetFolderText(datapairs)));
            }
            return actions.ToArray();

        }

        /// <summary>
        /// Appends two HTML pages after the base pages: "Case View" at Order 0 and the runtime case
        /// part at Order 1, each bound to its own fixed configuration storage ID.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            string configStorageRecId = "33c5426f-a67c-4bb1-910c-aae44499920f";
            string caseConfigStorageRecId = "9cc346b2-2e83-11e8-a26b-c01885cff1d3"; // baked by hard

            CaseDataStructure cds = EntityCache<CaseDataStructure>.GetCache().GetById(DefinitionID);

            List<ViewPageData> pages = new List<ViewPageData>(base.GetViewPages(folder));
            pages.AddRange(new ViewPageData[]
            {
                new SilverlightPortalPage
                {
                    ConfigurationStorageID = configStorageRecId,
                    ViewPageName = VIEW_PAGE_NAME, 
                    Order = 0,
                    DisplayType = new DisplayType[]{DisplayType.Html }
                },
                new SilverlightPortalPage
                {
                    ConfigurationStorageID = caseConfigStorageRecId,
                    ViewPageName = Welnotec.Components.Page.Activity.RuntimeCasePart.NAME,
                    Order = 1,
                    DisplayType = new DisplayType[]{DisplayType.Html }
                }
            });

            return pages.ToArray();
        }
        
        /// <summary>
        /// Order of pairs: the base pairs, then CaseId and each [DataMember] property of case
        /// extension data, then the fixed folder fields; a null folder yields only the base pairs.
        /// </summary>
        public override DataPair[] GetAdditionalFolderViewData(Folder f)
        {
            List<DataPair> ret = new List<DataPair>(base.GetAdditionalFolderViewData(f));

            if (f != null)
            {
                if (f.ExtensionData != null)
                {
                    // Extension data that is not an AbstractDefinedCase skips the case section but
                    // still gets the folder fields below.
                    AbstractDefinedCase abstractCase = f.ExtensionData as AbstractDefinedCase;
                    if (abstractCase != null)
                    {
                        ret.Add(new DataPair("CaseId", abstractCase.CaseId));

                        // Reflection runs over the public properties of the runtime type, so
                        // subclass fields are included when marked with DataMemberAttribute.
                        foreach (PropertyInfo prop in f.ExtensionData.GetType().GetProperties())
                        {
                            if (prop.GetCustomAttribute<DataMemberAttribute>() != null)
                            {
                                // A property whose getter throws is left out instead of failing
                                // the whole list.
                                try
                                {
                                    ret.Add(new DataPair(prop.Name, prop.GetValue(f.ExtensionData)));
                                }
                                catch (Exception)
                                { }
                            }
                        }
                    }
                }

                ret.Add(new DataPair("FolderName", f.FolderName));
                ret.Add(new DataPair("FolderDescription", f.EntityDescription));
                ret.Add(new DataPair("State", f.State));
                ret.Add(new DataPair("CreatedBy", f.CreatedBy));
                ret.Add(new DataPair("CreatedOn", f.CreatedOnDate));
                ret.Add(new DataPair("CaseType", f.FolderTypeName));
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Joins the pairs as "Name: value"; for example, a null CaseId and State "Open" give
        /// "CaseId: [No Value], State: Open".
        /// </summary>
        private string GetFolderText(DataPair[] dataElements)
        {
            string[] elements = dataElements.Select(x => string.Format("{0}: {1}", x.Name, x.OutputValue ?? "[No Value]")).ToArray();
            return string.Join(", ", elements);
        }

        /// <summary>
        /// Sorts ascending by Order, so "Closed" with Order 2 and "Open" with Order 1 give ["Open",
        /// "Closed"].
        /// </summary>
        private string[] GetCaseStates(string caseConfigurationFolderId)
        {
            string[] states = new string[]{};
            IEnumerable<ExpectedFolderState> child = Folder.GetEntitiesInFolder<ExpectedFolderState>(caseConfigurationFolderId);
                    
             return child.OrderBy(efs => efs.Order).Select((efs) => efs.StateName).ToArray();

        }


        /// <summary>
        /// entityid is the folder ID; the folder is loaded under a system context, given the
        /// selected state and stored, and an unknown ID changes nothing.
        /// </summary>
        private void ChangeState(AbstractUserContext usercontext, string entityid, string answer)
        {
            // Construct this folder who is currently selected 
            Folder folderReference = FolderService.Instance.GetByID(new SystemUserContext(), entityid);
            if (folderReference != null)
            {
                folderReference.State = answer;
                folderReference.Store();
            }
        }
        /// <summary>
        /// Case folders are never offered for export.
        /// </summary>
        public override bool IsExportable(Folder f)
        {
            return false;
        }
        /// <summary>
        /// The folder's ExtensionData is wrapped for reflection-based context access and registered
        /// before it is returned to the caller.
        /// </summary>
        public override TorveNor.Design.Properties.IContextProvider GetContext(Folder folder)
        {
            AbstractUserContext currentUser = UserContextHolder.GetCurrent();
            ReflectionContextProvider rcp = new ReflectionContextProvider(folder.ExtensionData);
            ContextProviderRegistration.RegisterContext(rcp);
            return rcp;
        }
    }
}
