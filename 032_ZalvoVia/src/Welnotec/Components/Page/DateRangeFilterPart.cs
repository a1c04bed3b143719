/*
 * Configures a date range filter part with a CSS class, a hidden list of part ids named
 * RefreshPartIds, a default ReportDateRange, and label texts for the from-date and number-of-days
 * inputs. The class carries the Writable attribute. Its CSS class, part id list and default value
 * sit on explicit backing fields, while the two label texts are auto-properties, and all five are
 * marked WritableValue.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps.Metro;
using Plugin = NorbeTix.UI.Controls.SilverPart;

namespace Welnotec.Components.Page
{
    [Writable]
    public class DateRangeFilterPart : Plugin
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
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    
        /// <summary>
        /// Carries PropertyHidden and no PropertyClassification; null and empty arrays are both
        /// stored as given.
        /// </summary>
        string[] refreshPartIds;
        [WritableValue]
        [PropertyHidden]
        public string[] RefreshPartIds
        {
            get { return refreshPartIds; }
            set
            {
                refreshPartIds = value;
                OnPropertyChanged("RefreshPartIds");
            }
        }

        ReportDateRange defaultFilterValue;
        [WritableValue]
        [PropertyClassification(1, "Default Value", new string[] {"Date Range Setup"})]
        public ReportDateRange DefaultFilterValue
        {
            get { return defaultFilterValue; }
            set
            {
                defaultFilterValue = value;
            }
        }
        
        /// <summary>
        /// The two label properties are auto-properties with no change notification and share order
        /// 2 in the Date Range Setup category.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "From Date Label Text", new string[] {"Date Range Setup"})]
        public string FromDateLabelText
        {
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(2, "Number Of Days Label Text", new string[] {"Date Range Setup"})]
        public string NumberOfDaysLabelText
        {
            get;
            set;
        }
    }
}
