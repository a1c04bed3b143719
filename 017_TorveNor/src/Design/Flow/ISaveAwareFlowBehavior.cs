using System.Linq;
using TorveNor.ServiceLayer.Actions;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Provides for save behaviors on the flow level
    /// </summary>
    public interface ISaveAwareFlowBehavior : IFlowBehavior
    {
        /// <summary>
        /// This behavior is called just when we're about to save the Flow.
        /// It's best to filter by elementRegistration.FlowId, since your behavior will be called for embedded flows as well as standalone flows.
        /// 
        /// Now it's possible for <paramref name="flow"/> to be NULL.  This happens when we're making an incremental save.  Your behavior
        /// will be called in this case even if the flow wasn't modified, which is important because this is an opportunity to extract
        /// data from a SQL JSON column, referenced by the <paramref name="elementRegistration"/>, to store in another processing-related table for 
        /// querying and reporting purposes.
        /// </summary>
        /// <param name="elementRegistration">This object just references the flow storage object before saving, not the actual flow itself.  It's an ID-based link where we can access
        /// ElementRegistration.FlowId.  This can be null, which happens whenever we save without an ElementRegistration that tracks the flow.
        /// The <paramref name="flow"/> parameter can also be used to get the flow Id if this value is NULL.
        /// </param>
        /// <param name="flow">This can be null!  If the flow isn't being saved.  Incremental saves don't modify the flow.  We're still
        /// calling save behaviors in this instance in case you want to extract metrics from the SQL JSON column and store it elsewhere in
        /// the DB for processing-related purposes like KPI tracking.
        /// </param>
        void OnSave(ElementRegistration elementRegistration, Flow flow);

        /// <summary>
        /// You may wish to add to the standard flow elements, one or more of the following classes:
        /// <list type="bullet">
        /// <item>ElementOptionsAction</item>
        /// <item>OpenReferencesAction</item>
        /// <item>ExportAction</item>
        /// <item>ViewReferencesAction</item>
        /// <item>OpenContextMenuAction</item>
        /// <item>OpenFlowAction</item>
        /// <item>EditFlowAction</item>
        /// <item>RenameRuleAction</item>
        /// <item>DeleteRuleAction</item>
        /// <item>RunFlowAction</item>
        /// <item>DebugFlowAction</item>
        /// </list>
        /// </summary>
        BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow flow);
    }
}
