/*
 * Holds text block settings bound to folder data. It overrides DataName from SilverTextBlock with
 * its own field backed by an empty string, and adds HTML stripping, selection bus input, a
 * scrollbar setting and a CSS class. Most setters raise OnPropertyChanged with the property's
 * name; StripHTMLFromText is an auto-property and raises nothing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataTextBlock : SilverTextBlock
    {
        private string dataName = string.Empty;

        private bool updateDatafromSelectionBus;
        private string selectionBusName;
        private ScrollBarSetting scrollbarSetting;
        private string cssClass;

        /// <summary>
        /// Overrides the base DataName, so the value lives in this class's own field rather than
        /// the base's. FormDataPickerEditor is added only here.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Data Name", "Data Settings")]
        [FormDataPickerEditor]
        public override string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        /// <summary>
        /// An auto-property, so changing it raises no OnPropertyChanged, unlike the properties
        /// around it. It shares order 1 with UpdateDatafromSelectionBus.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Strip HTML from Text" ,"Data Settings")]
        public bool StripHTMLFromText { get; set; }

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
        /// Tied to UpdateDatafromSelectionBus with the value true and the flag false. It shares
        /// order 2 with ScrollbarSetting.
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
        [PropertyClassification(2, "Scrollbar Setting", "Data Settings")]
        public ScrollBarSetting ScrollbarSetting
        {
            get { return scrollbarSetting; }
            set
            {
                scrollbarSetting = value;
                OnPropertyChanged("ScrollbarSetting");
            }
        }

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
    }
}
