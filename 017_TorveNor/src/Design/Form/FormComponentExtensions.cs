using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace TorveNor.Design.Form
{
    public static class FormComponentExtensions
    {
        /// <summary>
        /// Binds a new component to a data name and returns it, so a control made for a data item
        /// can be created and named in one expression. A component without a data name is returned
        /// unchanged.
        /// </summary>
        public static IFormComponent SetDataName(this IFormComponent component, string dataName)
        {
            if (component is ISilverFormDataName dataNameComponent)
            {
                dataNameComponent.DataName = dataName;
            }
            return component;
        }
    }
}
