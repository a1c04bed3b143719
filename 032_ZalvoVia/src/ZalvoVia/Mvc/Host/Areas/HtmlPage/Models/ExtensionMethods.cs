using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form.ComponentData.CompositeControls;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Returns null when there is no child info or no serialized root container. Otherwise it
        /// deserializes RootContainer with ObjectGraphSerializer.
        /// </summary>
        public static SilverFormComponentBase GetRootContainer(this RuntimeChildrenProviderChildInfo childInfo)
        {
            if (childInfo == null || childInfo.RootContainer == null)
            {
                return null;
            }
            return ObjectGraphSerializer.Deserialize<SilverFormComponentBase>(childInfo.RootContainer);
        }
    }
}
