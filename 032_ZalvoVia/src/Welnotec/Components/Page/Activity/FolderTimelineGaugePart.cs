/*
 * Holds the settings of a folder timeline gauge: a data name, an optional switch to update the
 * data from a named selection bus, and a CSS class. Each setter stores the value and raises
 * OnPropertyChanged with the property's name, without an equality check.
 */
using System;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage;
using NorbeTix.UI.Forms;
using System.Linq;




namespace Welnotec.Components.Page.Activity
{
	public class FolderTimelineGaugePart : SilverPart
	{	    
        private string dataName;
        private bool updateDatafromSelectionBus;
        private string selectionBusName;
        private string cssClass;

        /// <summary>
        /// DataName sits in the Settings category while the bus options sit in Data Settings, so
        /// they show under separate groups.
        /// </summary>
        [WritableValue,PropertyClassification(0, "Data Name", new String[]{ "Settings"})] 
        public string DataName {
            get { return dataName; } 
            set {
                dataName = value;
                OnPropertyChanged("DataName");
            } 
        }

        [WritableValue, PropertyClassification(1 , "Update Data from Selection Bus", new string[] { "Data Settings" })]
        public bool UpdateDatafromSelectionBus {
            get { return updateDatafromSelectionBus; } 
            set {
                updateDatafromSelectionBus = value;
                OnPropertyChanged("UpdateDatafromSelectionBus");    
            } 
        }

        /// <summary>
        /// Visibility follows UpdateDatafromSelectionBus through PropertyHiddenByValue; the name is
        /// stored either way and starts null.
        /// </summary>
        [WritableValue, PropertyClassification(2 , "Selection Bus Name", new string[] { "Data Settings"})]
        [PropertyHiddenByValue("UpdateDatafromSelectionBus", true, false)]
        public string SelectionBusName {
            get { return selectionBusName; } 
            set {
                selectionBusName = value;
                OnPropertyChanged("SelectionBusName");    
            } 
        }

        /// <summary>
        /// This is the only setting in the View category, and it is chosen from the CssClassList
        /// dropdown.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new String[] { "View" })]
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
	}
}
