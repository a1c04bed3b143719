/*
 * Sealed form component whose only setting is a CSS class picked from a dropdown list; the setter
 * stores it and raises a change notification on every assignment, even an unchanged one.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.Controls;
using TorveNor.Design.Form.Interfaces;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page.ImageFolder
{
    public sealed class ImageFolderViewer : SilverFormComponentBase
    {
        string cssClass;


        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged(nameof(CssClass));
            }
        }
    }
}
