/*
 * Declares a designer form component whose data type is AccountAndGroupList and which takes all
 * its behaviour from DataContentBase.
 */
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Components
{
    public class AccountAndGroupListControl : DataContentBase<object, AccountAndGroupList>
    {
    }
}
