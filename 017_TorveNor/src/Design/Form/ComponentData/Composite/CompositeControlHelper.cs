/*
 * Applies quick-edit text to a component. A composite control gets the text as its Label, and
 * every component's ComponentName becomes the text, a space and its QuickComponentName, so "Age"
 * with "NumberBox" gives "Age NumberBox".
 */
using TorveNor.Design.Form;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public static class CompositeControlHelper
    {
        internal static void SetQuickEditValue(SilverFormComponentBase component, string value)
        {
            ICompositeControl compositeControl = component as ICompositeControl;
            if (compositeControl != null)
            {
                compositeControl.Label = value;
            }
            component.ComponentName = value + " " + component.QuickComponentName;
        }
    }
}
