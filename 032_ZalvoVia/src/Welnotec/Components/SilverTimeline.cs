/*
 * Holds the design-time settings for a step timeline: an ordered array of step names, the current
 * step, label font settings and an item CSS class. No logic runs here. Each setter stores its
 * value and raises a change notification. The font flag also notifies LabelAttributes, whose
 * getter depends on it.
 */
using System;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.Data.DataMappings;
using TorveNor.Design.Properties;
using TorveNor.Design.Form.Attributes;
using TorveNor.Security;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Attributes.Validation;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage;
using NorbeTix.UI.Utilities;
using TorveNor.Design;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Model.Form.Data;

namespace Welnotec.Components {
    /// <summary>
    /// Used to display a simple timeline of steps in the current process
    /// </summary>
    public class SilverTimeline : ContentBase<Object>
    {

        [WritableValue]
        [PropertyClassification(0, "Steps", "Timeline Data")]        
        public String[] Steps
        {
            get { return this.steps; }
            set
            {
                // The array reference is stored as given, so null is accepted and later changes to
                // the same array are not announced.
                this.steps = value;
                this.OnPropertyChanged("Steps");
            }
        }
        private string[] steps;
        
        [WritableValue]
        [PropertyClassification(1, "Current step", "Timeline Data")]        
        public String CurrentStep
        {
            get { return this.currentStep; }
            set
            {
                // The value is not checked against Steps, so a name that is not in the array is
                // stored as-is.
                this.currentStep = value;
                this.OnPropertyChanged("CurrentStep");
            }
        }
        private string currentStep;

        #region Label Attributes
        /// <summary>
        /// Gets or sets the Label Attributes
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The attributes come from GetLabelAttributes, which receives the font flag and
                // the field by ref so it can replace the stored value.
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }
        private LabelAttributes labelAttributes;

        /// <summary>
        /// Sets whether to use the font specified in the form
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            set
            {
                // A change of this flag is also announced for LabelAttributes, because that getter
                // reads useFormFont.
                this.ChangeProperty<bool>(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
            get { return this.useFormFont; }
        }
        private bool useFormFont = false;

        #endregion

        #region Css & Other
        [WritableValue]
        [PropertyClassification(-5, "Timeline Item Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string ItemCssClass
        {
            set
            {
                // The value is stored without checking it against CssClassList. That list only
                // feeds the designer's picker.
                this.itemCssClass = value;
                this.OnPropertyChanged("ItemCssClass");
            }
            get { return this.itemCssClass; }
        }
        private string itemCssClass;
        #endregion
    }
}
