/*
 * Holds the designer settings of a folder filter part: a CSS class, the id string of a refresh
 * part, and a requested size that falls back to 800 by 800 when none is set.
 */
using System;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.DesignerFolder
{
    public class DesignerFolderFilterPart : SilverPart
    {
        private string cssClass;
        private string refreshPartId;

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

        /// <summary>
        /// Unlike CssClass, this property has no PropertyClassification. It still raises
        /// OnPropertyChanged on each set.
        /// </summary>
        [WritableValue]
        public string RefreshPartId
        {
            get
            {
                return refreshPartId;
            }
            set
            {
                refreshPartId = value;
                OnPropertyChanged("RefreshPartId");
            }
        }
      

        public override double RequestedHeight
        {
            get
            {
                // Reading has a side effect. A NaN base height is replaced by 800 and written back
                // to the base, so later reads return the stored 800 until something sets the
                // height again.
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
                // The width follows the same rule: a NaN base width becomes 800 on the first read.
                if (Double.IsNaN(base.RequestedWidth))
                {
                    base.RequestedWidth = 800;
                }
                return base.RequestedWidth;
            }
        }
    }
}
