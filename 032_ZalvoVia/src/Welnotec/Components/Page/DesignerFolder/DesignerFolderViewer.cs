/*
 * Holds the designer settings of a folder viewer part: one CSS class chosen from a dropdown, plus
 * a requested width and height that default to 800 when the base value is NaN.
 */
using System;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.DesignerFolder
{
    public class DesignerFolderViewer : SilverPart
    {
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        
        public override double RequestedHeight
        {
            get
            {
                // The default is stored into the base on the first read, not only returned.
                // Setting the height back to NaN makes the next read store 800 again.
                if (Double.IsNaN(base.RequestedHeight))
                {
                    base.RequestedHeight = 800;
                }
                return base.RequestedHeight;
            }
        }


        public override double RequestedWidth
        {
            get
            {
                if (Double.IsNaN(base.RequestedWidth))
                {
                    base.RequestedWidth = 800;
                }
                return base.RequestedWidth;
            }
        }
    }
}
