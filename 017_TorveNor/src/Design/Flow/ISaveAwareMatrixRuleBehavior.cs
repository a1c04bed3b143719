using TorveNor.ServiceLayer.Actions;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Provides for save behaviors on the matrix rule level
    /// </summary>
    public interface ISaveAwareMatrixRuleBehavior : IMatrixRuleBehavior
    {
        /// <summary>
        /// Called when the matrix rule is about to be saved.
        /// </summary>
        void OnSave(ElementRegistration elementRegistration, MatrixRule rule);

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
        BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, MatrixRule rule);
    }
}
