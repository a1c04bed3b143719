/*
 * Builds the action list for a data form project folder. Actions from the base designer folder are
 * kept but moved under a Designer Actions category as secondary, non-default actions. Navigation,
 * data structure editing and form editing actions are then added from the structures and form
 * registrations found in the folder. A single structure or form gets a plain action name; with
 * several, one action per item is named after that item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    public class DataFormFolderBehavior : DesignerProjectFolder
    {
        public static string FLOW_ID = "f3811c40-2fb3-11e5-b682-5c514f4fe6c3";

        public static string FORM_ID = "d80ff0ce-0a74-49bf-8cb8-6faac8411bbd";

        public override string GetFolderShortTypeName(Folder f)
        {
            return "Data Form Project";
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            BaseActionType[] baseActions = base.GetFolderActions(folder, proposedActions, types);

            List<BaseActionType> actions = new List<BaseActionType>();
            actions.AddRange(baseActions);

            //Move all the Design Tool Actions to the Designer Actions category
            Array.ForEach(actions.Where(aa => aa.SubCategory != null).ToArray(), a => a.Name = a.SubCategory + " - " + a.Name);
            Array.ForEach(actions.Where(aa => aa.Category != null).ToArray(), a => a.SubCategory = a.Category);
            Array.ForEach(actions.ToArray(), a => a.Category = "Designer Actions");
            Array.ForEach(actions.ToArray(), a => a.DisplayType = ActionDisplayType.Secondary);
            Array.ForEach(actions.ToArray(), a => a.IsDefaultGridAction = false);

            actions.Add(new NavigateToFolderAction("Open Data Form Project", null, null, folder.FolderID));
            DataFormStructure[] dataFormStructureArr = Folder.GetEntitiesInFolder<DataFormStructure>(folder.FolderID);

            if (dataFormStructureArr != null)
            {
                if (dataFormStructureArr.Length == 1)
                {
                    DataFormStructure dataFormStructure = dataFormStructureArr[0];
                    dataFormStructure.GetActions(UserContextHolder.GetCurrent(), types);
                    // The structure's own Store method is passed to the edit action, with SAVE as
                    // the OK action name and a null cancel action name.
                    actions.Add(new EditObjectAction(dataFormStructure.GetType(), "Edit Data Structure", null, null, dataFormStructure, dataFormStructure.Store) { DisplayType = ActionDisplayType.Primary, Order = 1, OkActionName = "SAVE", CancelActionName = null });

                    // The extension navigation is offered only when the folder holds exactly one
                    // structure.
                    if (dataFormStructure.ExtensionFolderId != null)
                    {
                        actions.Add(new NavigateToFolderAction("Open Data Structure Extension", null, null, dataFormStructure.ExtensionFolderId) { DisplayType = ActionDisplayType.Primary });
                    }
                }
                else
                {
                    // With zero structures nothing is added here; with several, none of the edit
                    // actions is marked primary.
                    Array.ForEach(dataFormStructureArr, s => actions.Add(new EditObjectAction(s.GetType(), "Edit Data Structure: " + s.EntityName, null, null, s, s.Store) { Order = 1, OkActionName = "SAVE", CancelActionName = null }));
                }
            }

            IEnumerable<ElementRegistration> formList = Folder.GetEntitiesInFolder<ElementRegistration>(folder.FolderID).Where(el => el.ElementAttribute.Contains(ElementType.Form));
            if (formList != null)
            {
                // An empty form list falls to the else branch and adds nothing. Form actions get
                // Order 0 and structure actions Order 1.
                if (formList.Count() == 1)
                {
                    ElementRegistration form = formList.First();
                    actions.Add(new EditFormAction(form.ComponentRegistrationId) { DisplayType = ActionDisplayType.Primary, Name = "Edit Form", Order = 0});
                }
                else
                {
                    Array.ForEach(formList.ToArray(), s => actions.Add(new EditFormAction(s.ComponentRegistrationId) { DisplayType = ActionDisplayType.Primary, Name = "Edit Form: " + s.EntityName, Order = 0 }));
                }
            }
            
            return actions.ToArray();
        }
    }
}
