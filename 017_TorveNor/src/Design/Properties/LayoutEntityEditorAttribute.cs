/*
 * Sets up the array editor named "LayoutEntityEditor" for layout entities and adds two flags to
 * the editor data that the base attribute builds.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Internal;


namespace TorveNor.Design.Properties
{
    public class LayoutEntityEditorAttribute : ArrayTypeEditorAttribute
    {
        bool isForRow;
        public LayoutEntityEditorAttribute(bool isForRow) : base("LayoutEntityEditor", "LayoutEntityEditor", false, false, true, false, ArraySortOrder.None)
        {
            this.isForRow = isForRow;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var response = base.GetEditorData(target, member);
            // Written after the base call, so these entries replace any keys of the same name that
            // the base returned.
            response["IsForRow"] = isForRow;
            response["ShowEditDeleteActionsInMenu"] = true;
            return response;
        }
    }
}
