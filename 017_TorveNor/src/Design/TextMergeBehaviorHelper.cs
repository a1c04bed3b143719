/*
 * Lists the user-settable ITextMergeBehavior types offered for text merge elements, with nothing
 * excluded.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class TextMergeBehaviorHelper
    {
        public static TypeDisplayItem[] MakeUserSettableTextMergeBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<ITextMergeBehavior>();
        }
    }
}
