/*
 * Holds the designer settings of a state part: a data name, an option to take data from a named
 * selection bus, label alignment on both axes, and a CSS class. Every setter stores the value and
 * raises OnPropertyChanged with the property's name, even when the value is unchanged.
 * SelectionBusName is tied by PropertyHiddenByValue to UpdateDatafromSelectionBus being true. The
 * alignment getters replace Default with Left or Middle.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;
using Welnotec.Components;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataStateSilverPart : SilverPart
    {
        /// <summary>
        /// Starts as an empty string, so DataName reads as empty rather than null until it is set.
        /// Assigning null is still stored as given.
        /// </summary>
        private string dataName = string.Empty;
        private bool updateDatafromSelectionBus;
        private string selectionBusName;
        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(0, "Data Name", "Data Settings")]
        public string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Update Data from Selection Bus", "Data Settings")]
        public bool UpdateDatafromSelectionBus
        {
            get { return updateDatafromSelectionBus; }
            set
            {
                updateDatafromSelectionBus = value;
                OnPropertyChanged("UpdateDatafromSelectionBus");
            }
        }

        /// <summary>
        /// Its PropertyHiddenByValue uses UpdateDatafromSelectionBus with the value true and the
        /// flag false. The stored bus name is kept whatever that flag is.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Selection Bus Name", "Data Settings")]
        [PropertyHiddenByValue("UpdateDatafromSelectionBus", true, false)]
        public string SelectionBusName
        {
            get { return selectionBusName; }
            set
            {
                selectionBusName = value;
                OnPropertyChanged("SelectionBusName");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Alignment", "View")]
        public LabelAlignment LabelAlignment
        {
            // Example: an alignment set to LabelAlignment.Default is reported as Left, while any
            // other value is returned as stored. The field itself keeps Default.
            get
            {
                if (alignment == LabelAlignment.Default)
                    return LabelAlignment.Left;
                else
                    return alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            // Vertical counterpart: a stored Default reads back as Middle.
            get
            {
                if (labelVerticalAlignment == LabelVerticalAlignment.Default)
                    return LabelVerticalAlignment.Middle;
                else
                    return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get{ return cssClass;}
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
