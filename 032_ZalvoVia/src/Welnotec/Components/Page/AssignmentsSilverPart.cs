/*
 * Gives an assignments page part a single designer setting: a CSS class chosen from the
 * CssClassList dropdown.
 */
using System.CodeDom.Compiler;
using System.Web.UI;
using TorveNor;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using Plugin = NorbeTix.UI.Controls.SilverPart;
using System.Xml.Serialization;

using NorbeTix.UI.Controls; 

namespace Welnotec.Components.Page
{
    public class AssignmentsSilverPart : Plugin
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // Raises the inherited OnPropertyChanged through nameof on every assignment,
                // including when the value is unchanged, so listeners may see repeated
                // notifications.
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }
    }
}
