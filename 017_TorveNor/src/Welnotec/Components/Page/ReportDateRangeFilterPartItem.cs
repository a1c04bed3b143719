/*
 * A plain settings item that pairs a hidden list of available filter part names with the chosen
 * name. The designer offers that choice as a dropdown drawn from FilterParts.
 */
using TorveNor.Design.Properties;
using System;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components.Page
{
    public class ReportDateRangeFilterPartItem 
    {
       
        public ReportDateRangeFilterPartItem()
        {
        }

        [PropertyHidden]
        [WritableValue]
        public string[] FilterParts
        {
            get { return filterParts; }
            set {filterParts=value;  }
        }

        /// <summary>
        /// Starts as an empty array rather than null. The setter stores any value as given, null
        /// included.
        /// </summary>
        private string[] filterParts = new string[] {};

        [WritableValue]
        [SelectStringEditor("FilterParts", SelectStringEditorType.DropdownList)]
        [PropertyClassification(1, "Select Part Name", new string[] { "Date Range Setup" })]
        public string FilterPartName { get; set; }
    }

}
