using System.Collections.Generic;
using Decisions.FlowSets;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.RuleSet
{
    /// <summary>
    /// The "create" actions of a rule/flow set: one per kind of set element (flows, rules, tables,
    /// matrix and tree rules) that the set's template options allow.
    /// </summary>
    public static class SetElementActions
    {
        private static ORM<Folder> folderORM = new ORM<Folder>();

        /// <summary>
        /// Builds the create actions for the set described by data. Elements are created in
        /// folderId, or in targetFolder when that names an existing folder (callers may pass the id
        /// of the entity the actions are shown on, which is then not a folder). A folder other than
        /// the template folder itself gets the child behaviors. With allowGenericCreate set, kinds
        /// that the template options do not switch on are offered too.
        /// </summary>
        public static BaseActionType[] GetCreateActions(FlowSetTemplateFolderData data, string folderId, bool allowGenericCreate, string targetFolder)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (data == null)
                return actions.ToArray();

            string createInFolderId = folderId;
            if (!string.IsNullOrEmpty(targetFolder) && folderORM.Fetch(targetFolder) != null)
                createInFolderId = targetFolder;

            bool childFolder = createInFolderId != data.EntityId;
            int order = 0;
            foreach (KeyValuePair<SetElementType, bool> kind in GetAllowedElements(data))
            {
                order++;
                if (!kind.Value && !allowGenericCreate)
                    continue;

                System.Type behaviorType = RuleSetUtility.GetBehaviorForElement(kind.Key, childFolder, false);
                if (behaviorType == null)
                    continue;

                string displayName = GetDisplayName(kind.Key);
                actions.Add(new SimpleCreateElementAction("Create " + displayName, "Creates a new " + displayName.ToLower() + " in this set",
                    Constants.ACTION_CATEGORY_CREATE_RULE, "New " + displayName, kind.Key.ToElementType(), createInFolderId,
                    behaviorType.FullName, RuleSetUtility.GetDefaultName(kind.Key))
                {
                    Order = order,
                    DisplayType = ActionDisplayType.Primary,
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Every set element kind with whether the template options switch it on. Evaluation rules
        /// have no option and are always allowed; external truth tables follow truth tables.
        /// </summary>
        private static IEnumerable<KeyValuePair<SetElementType, bool>> GetAllowedElements(FlowSetTemplateFolderData data)
        {
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.EvaluationRule, true);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.EvaluationFlow, data.EvaluationFlows);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.TransformDataFlow, data.DataChangeFlows);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.DataAdditionFlow, data.DataAdditionFlows);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.ActionRule, data.ActionRules);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.InterceptRule, data.InterceptorRules);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.TruthTable, data.TruthTables);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.ExternalTruthTable, data.TruthTables);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.RuleTable, data.RuleTables);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.MatrixRule, data.MatrixRules);
            yield return new KeyValuePair<SetElementType, bool>(SetElementType.TreeRule, data.TreeRules);
        }

        private static string GetDisplayName(SetElementType setElementType)
        {
            switch (setElementType)
            {
                case SetElementType.EvaluationFlow: return "Evaluation Flow";
                case SetElementType.TransformDataFlow: return "Transform Data Flow";
                case SetElementType.DataAdditionFlow: return "Data Addition Flow";
                case SetElementType.EvaluationRule: return "Evaluation Rule";
                case SetElementType.ActionRule: return "Action Rule";
                case SetElementType.InterceptRule: return "Interceptor Rule";
                case SetElementType.TruthTable: return "Truth Table";
                case SetElementType.RuleTable: return "Rule Table";
                case SetElementType.ExternalTruthTable: return "External Data Truth Table";
                case SetElementType.MatrixRule: return "Matrix Rule";
                case SetElementType.TreeRule: return "Tree Rule";
            }
            return setElementType.ToString();
        }
    }
}
