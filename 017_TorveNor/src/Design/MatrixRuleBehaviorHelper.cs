/*
 * Lists the user-settable IMatrixRuleBehavior types for matrix rules, with no exclusions.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class MatrixRuleBehaviorHelper
    {
        public static TypeDisplayItem[] MakeUserSettableRuleBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<IMatrixRuleBehavior>();
        }
    }
}
