/*
 * Pairs a hidden list of part names with a chosen FilterPartName, whose dropdown editor refers by
 * name to the FilterParts property for its options.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page
{
    public class ReportDateRangeFilterPartItem
    {
        /// <summary>
        /// Starts as an empty array, so a fresh item has zero parts rather than null; the setter
        /// still accepts null.
        /// </summary>
        string[] filterParts = new string[0];

        [WritableValue]
        [PropertyHidden]
        public string[] FilterParts
        {
            get { return filterParts; }
            set
            {
                filterParts = value;
            }
        }

        [WritableValue]
        [SelectStringEditor("FilterParts", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(1, "Select Part Name", new string[] {"Date Range Setup"})]
        public string FilterPartName
        {
            get;
            set;
        }
    }
}
