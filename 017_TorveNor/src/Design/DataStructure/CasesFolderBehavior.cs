/*
 * Defines the folder behavior for per-case-type folders under the cases root. Each such folder
 * carries CasesFolderBehaviorData naming a data type. GetFolderActions matches that name to a
 * CaseDataStructure and promotes the base actions that create that type to primary ones, renaming
 * the main one. GetFolderForCaseType finds a folder by the same name among the children of the
 * cases root.
 */
using System;
using System.Linq;
using System.Collections.Generic;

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
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.DataStructure
{
    public class CasesFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // Fetched once so that the management, navigation and create filters all work on the
            // same action instances.
            BaseActionType[] rawActions = base.GetFolderActions(folder, proposedActions, types);
            actions.AddRange(rawActions.Where(a => a.Category == BaseActionType.ACTION_CATEGORY_MANAGE));

            // Now, set the actions to Secondary.
            Array.ForEach(actions.ToArray(), a =>
            {
                a.DisplayType = ActionDisplayType.Secondary;
            });

            // Now, add in the other "primary" actions.
            actions.AddRange(rawActions.Where(a => a is NavigateToFolderAction && a.Category != BaseActionType.ACTION_CATEGORY_MANAGE));

            // Only folders carrying CasesFolderBehaviorData get create actions; other folders
            // return just management and navigation actions.
            if (folder.ExtensionData != null && folder.ExtensionData is CasesFolderBehaviorData)
            {
                // Takes the first cached definition whose DataTypeFullName equals the folder's
                // stored DataTypeName.
                CaseDataStructure foundCaseDataStructure = EntityCache<CaseDataStructure>.GetCache().AllEntities.FirstOrDefault(cc => cc.DataTypeFullName == folder.GetExtensionData<CasesFolderBehaviorData>().DataTypeName);

                if (foundCaseDataStructure != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(foundCaseDataStructure.DataTypeFullName, true);

                    if(type != null)
                    {
                        // Create actions are base actions whose ActionAddsType has the same full
                        // name as the resolved type.
                        BaseActionType[] possibleCreateActions = rawActions.Where(a => a.ActionAddsType != null && a.ActionAddsType.FullName == type.FullName).ToArray();
                        if (ArrayUtilities.IsNotEmpty(possibleCreateActions))
                        {
                            // Clearing the category lifts these actions out of their grouping, and
                            // Primary makes them prominent.
                            Array.ForEach(possibleCreateActions, a =>
                            {
                                a.Category = null;
                                a.SubCategory = null;
                                a.DisplayType = ActionDisplayType.Primary;
                            });
                        }

                        // Only the action whose name equals the type's short name is renamed, to
                        // "Create " followed by the name as returned by
                        // StringUtils.SplitCamelCaseString.
                        BaseActionType createTopLevelAction = possibleCreateActions.FirstOrDefault(a => a.Name == type.Name);

                        if (createTopLevelAction != null)
                        {
                            createTopLevelAction.Name = "Create " + StringUtils.SplitCamelCaseString(createTopLevelAction.Name);
                        }

                        // Promoted create actions are appended after the navigation actions.
                        actions.AddRange(possibleCreateActions);
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Declares CasesFolderBehaviorData as the extension data that folders using this behavior
        /// carry.
        /// </summary>
        public override Type GetFolderExtensionDataType()
        {
            return typeof(CasesFolderBehaviorData);
        }

        /// <summary>
        /// Returns null when no child of the cases root stores a matching DataTypeName.
        /// </summary>
        public static Folder GetFolderForCaseType(string dataTypeFullName)
        {
            return Folder.GetEntitiesInFolder<Folder>(Constants.CASES_FOLDER_ID).FirstOrDefault((c) =>
            {
                return c.ExtensionData != null && c.ExtensionData is CasesFolderBehaviorData && c.GetExtensionData<CasesFolderBehaviorData>().DataTypeName == dataTypeFullName;
            });
        }
    }
}
