/*
 * Builds the design pattern actions shown for designer folders and patterns.
 * CreateActionsFromDefaultPatterns walks the default patterns stored in a folder. For each
 * distinct interface it yields an Edit action, then one create action per element type the license
 * allows, as built by GetActionsToCreateFromPattern. The licensed type list is computed once from
 * the license policy and kept in a static field for the life of the process. The smaller helpers
 * supply the names, categories and ordering that CreateFromDesignPatternAction uses.
 */
using TorveNor.Design.Flow;
using TorveNor.LicensingCore;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.DesignPattern
{
    public class DesignPatternActions
    {
        private static readonly Log Log = new Log(typeof(DesignPatternActions));
        
        /// <summary>
        /// Null until the first call of GetElementTypesAllowedByLicense. After that, license
        /// changes no longer affect the list.
        /// </summary>
        private static ElementType[] allowedElementTypes = null;
        
        internal static int GetIndexForCreateAction(ElementType elementType)
        {
            // Position in this list sets the order. Flow is at index 0, so its order is 1;
            // RuleTable is at index 4, order 5; Form gets order 7.
            ElementType[] endOfList = new []
            {
                ElementType.Flow,
                ElementType.SimpleFlow,
                ElementType.Rule,
                ElementType.TruthTable,
                ElementType.RuleTable,
                ElementType.MatrixRule,
                ElementType.Form,
            };
            if (!endOfList.Contains(elementType))
            {
                // Types outside the list get the largest possible order value.
                return int.MaxValue;
            }

            return Array.FindIndex(endOfList, e => e == elementType) + 1;
        }

        internal static CreateFromDesignPatternAction[] GetActionsToCreateFromPattern(DeclaredInterface declaredInterface, Folder designerFolder)
        {
            List<CreateFromDesignPatternAction> list = new List<CreateFromDesignPatternAction>();

            // Every type here must have an entry in DesignPatternUtils.ApplyBehaviors. Otherwise
            // the CreateFromDesignPatternAction constructor throws and no action list is returned.
            foreach (ElementType elementType in GetElementTypesAllowedByLicense())
            {
                list.Add(new CreateFromDesignPatternAction(declaredInterface, elementType, designerFolder));
            }
            
            return list.ToArray();
        }

        private static ElementType[] GetElementTypesAllowedByLicense()
        {
            if (allowedElementTypes != null)
            {
                // Later calls return a copy of the cached array.
                return allowedElementTypes.ToArray();
            }
            // MatrixRule is always included, and the other types depend on the designer licenses
            // below. A license with only RuleDesigner gives MatrixRule, Rule, TruthTable and
            // RuleTable.
            List<ElementType> elementTypes = new List<ElementType>() { ElementType.MatrixRule };

            var policy = LicensePolicyRegistry.GetLicensePolicy();
            if (policy.IsAllowed(LicenseActions.FlowDesigner)) {
                elementTypes.Add(ElementType.Flow); 
                elementTypes.Add(ElementType.SimpleFlow);
            }
            if (policy.IsAllowed(LicenseActions.RuleDesigner))
            {
                elementTypes.Add(ElementType.Rule);
                elementTypes.Add(ElementType.TruthTable);
                elementTypes.Add(ElementType.RuleTable);
            }
            if (policy.IsAllowed(LicenseActions.FormDesigner))
            {
                elementTypes.Add(ElementType.Form);
            }

            allowedElementTypes = elementTypes.ToArray();
            return allowedElementTypes;
        }

        internal static IEnumerable<BaseActionType> CreateActionsFromDefaultPatterns(Folder folder)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            DesignerFolderDesignPattern[] folderPatterns = Folder.GetEntitiesInFolder<DesignerFolderDesignPattern>(folder.FolderID);

            // A folder with no default patterns yields an empty list.
            if (folderPatterns.Length == 0)
            {
                return actions;
            }            
            
            var allAdded = new List<string>();
            foreach(DesignerFolderDesignPattern pattern in folderPatterns)
            {
                try
                {
                    // A second entry for the same interface is logged and skipped, so that
                    // interface's actions appear only once.
                    if(allAdded.Contains(pattern.DeclaredInterfaceId))
                    {
                        Log.Warn($"Folder '{folder.FolderID}' contains more than one reference to design pattern '{pattern.DeclaredInterfaceId}'");
                        continue;
                    }

                    // Entries whose interface cannot be loaded are skipped without being recorded,
                    // so a later entry with the same id is tried again.
                    if (pattern.DeclaredInterface != null)
                    {
                        actions.Add(new EditDeclaredInterfaceAction(pattern.DeclaredInterface)
                        {
                            Name = $"Edit [{pattern.DeclaredInterface.EntityName}]",
                            DisplayType = ActionDisplayType.Secondary,
                            InvokeEntityId = pattern.DeclaredInterfaceId,
                        });
                    
                        actions.AddRange(GetActionsToCreateFromPattern(pattern.DeclaredInterface, folder));
                        allAdded.Add(pattern.DeclaredInterfaceId);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on any one pattern stops the whole build and is rethrown with that
                    // pattern's id.
                    throw new LoggedException($"Error building Edit action for pattern: {pattern.DeclaredInterfaceId}", ex);
                }
            }

            return actions.ToArray();
        }

        internal static string GetShortCreateActionName(ElementType elementType)
        {
            // The element type's enum name, run through SplitCamelCaseString, serves as the action
            // name.
            return elementType.ToString().SplitCamelCaseString();
        }

        internal static string GetCreateCategory(DeclaredInterface di)
        {
            return $"Create {di.EntityName}";
        }
    }
}
