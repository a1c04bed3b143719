using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form.ComponentData.CompositeControls;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Returns null when there is no child info or no form surface. Otherwise it gives the root
        /// container of the child's form surface.
        /// </summary>
        public static SilverFormComponentBase GetRootContainer(this RuntimeChildrenProviderChildInfo childInfo)
        {
            if (childInfo == null || childInfo.FormSurface == null)
            {
                return null;
            }
            return childInfo.FormSurface.RootContainer as SilverFormComponentBase;
        }
    }
}
