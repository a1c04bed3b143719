/*
 * A sealed form component whose only added setting is a CSS class, picked from a dropdown in the
 * designer.
 */
using NorbeTix.UI.Forms;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties.Attributes;


namespace Welnotec.Components.Page.ImageFolder
{
    public sealed class ImageFolderViewer : SilverFormComponentBase
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5,"Css Class",new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList,true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // The field is written before the notification, so listeners reading CssClass get
                // the new value.
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }
    }
}
