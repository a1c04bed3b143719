using TorveNor.ServiceLayer.Actions;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Provides more extensive save behaviors on the rule level
    /// </summary>
    public interface ISaveAwareRuleBehavior : IRuleBehavior
    {
        /// <summary>
        /// Called when the rule is about to be saved.
        /// </summary>
        void OnSave(ElementRegistration elementRegistration, Rule rule);

        /// <summary>
        /// You may wish to add to the standard flow elements, one or more of the following classes:
        /// 
        /// ElementOptionsAction
        /// OpenReferencesAction
        /// ExportAction
        /// ViewReferencesAction
        /// OpenContextMenuAction
        /// OpenFlowAction
        /// EditFlowAction
        /// RenameRuleAction
        /// DeleteRuleAction
        /// RunFlowAction
        /// DebugFlowAction
        /// </summary>
        BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Rule rule);
    }
}
