/*
 * Lists user-settable report behaviours, taking DefaultReportBehavior and the types found for it
 * as candidates, with nothing excluded.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class ReportBehaviorHelper 
    {
        internal static TypeDisplayItem[] MakeUserSettableReportBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<DefaultReportBehavior>();
        }
    }
}
