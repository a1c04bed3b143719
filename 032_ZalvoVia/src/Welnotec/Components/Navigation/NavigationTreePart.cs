/*
 * Defines the navigation modes and a part that holds the designer settings for a navigation tree:
 * a data name, an optional root folder, a navigation mode, a window flag and a css class. Every
 * property is marked WritableValue and grouped by PropertyClassification for the designer. Nothing
 * in this class reads the settings back. The root-folder, mode and window setters skip unchanged
 * values, while DataName and CssClass raise a notification on every assignment.
 */
using System;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow;

namespace Welnotec.Components.Navigation
{
    /// <summary>
    /// The explicit values 0 and 1 fix each member's number regardless of declaration order.
    /// Standard is 0, which is also the default of an uninitialised field of this type.
    /// </summary>
    public enum NavigationTreeMode
    {
        [TorveNor.Design.EnumValueDescription("Navigate within main content area")]
        Standard = 0,
        [TorveNor.Design.EnumValueDescription("Open in new window")]
        NewWindow = 1
    }

    public class NavigationTreePart : SilverPart
    {
        private string dataName;
        /// <summary>
        /// The defaults are no root folder, an empty folder id, Standard mode and no in-window
        /// navigation.
        /// </summary>
        private bool specifyRootFolder = false;
        private string rootFolderId = String.Empty;
        private NavigationTreeMode navigationMode = NavigationTreeMode.Standard;
        private bool navigateInWindow = false;
        private string cssClass;

        [WritableValue()]
        [PropertyClassification( 0, "Data Name", new string[] {"Settings"})]
        public string DataName
        {
	        get { return dataName; }
	        // This setter has no equality check, so assigning the same name still raises DataName.
	        set {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        [WritableValue()]
        [PropertyClassification(10, "Specify root folder", new string[] { "Navigation Tree" })]
        public bool SpecifyRootFolder
        {
            get { return this.specifyRootFolder; }
            set
            {
                if (this.specifyRootFolder == value)
                    return;
                this.specifyRootFolder = value;
                this.OnPropertyChanged("SpecifyRootFolder");
            }
        }

        [WritableValue()]
        [PropertyClassification(20, "Root folder", new string[] { "Navigation Tree" })]
        [PropertyHiddenByValue("SpecifyRootFolder", true)]
        [FolderPickerEditor()]
        public string RootFolderId
        {
            get { return this.rootFolderId; }
            set
            {
                if (this.rootFolderId == value)
                    return;
                this.rootFolderId = value;
                this.OnPropertyChanged("RootFolderId");
            }
        }

        [WritableValue()]
        [PropertyClassification(30, "Navigation mode", new string[] { "Navigation Tree" })]
        public NavigationTreeMode NavigationMode
        {
            get { return this.navigationMode; }
            set
            {
                if (this.navigationMode == value)
                    return;
                this.navigationMode = value;
                this.OnPropertyChanged("NavigationMode");
            }
        }

        [WritableValue()]
        [PropertyClassification(40, "Navigate in window", new string[] { "Navigation Tree" })]
        public bool NavigateInWindow
        {
            get { return this.navigateInWindow; }
            set
            {
                if (this.navigateInWindow == value)
                    return;
                this.navigateInWindow = value;
                this.OnPropertyChanged("NavigateInWindow");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
    }
}
