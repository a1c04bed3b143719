/*
 * Holds the settings of a configurable button: its text, a target folder, an optional page name
 * with a show-in-window flag, a display type and a sort index. Setting Folder starts a chain of
 * updates. A blank folder turns ShowPageNameOption off, which clears PageName. The PageName setter
 * then turns ShowInWindowOption1 off, which resets ShowInWindow to false and AlternativeViews to
 * true. Most setters raise PropertyChanged, and GetElementUsages reports the chosen folder as a
 * referenced element.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design;


namespace Welnotec.Components.Page
{
    public class GotoFolder : INotifyPropertyChanged, IElementLinkProvider
    {
        private string buttonText;

        [WritableValue]
        [RequiredProperty("Text Required")]
        [PropertyClassification(0, "Button Text", new string[] { "Specify Action" })]
        public string ButtonText
        {
            get { return buttonText; }
            // Unlike most setters here, this one raises no PropertyChanged, so subscribers are not
            // told when the text changes.
            set { buttonText = value; }
        }

        private int sortIndex;

        private FolderButtonType type;
        private string selectedFolder;
        private bool showPageNameOption;
        private bool showInWindowOption1;
        private string selectedPage;
        private bool showInWindow;

        [WritableValue]
        [RequiredProperty("Folder need to be selected")]
        [FolderPickerEditor]
        [PropertyClassification(1, "Select Folder", new string[] { "Specify Action" })]
        public string Folder
        {
            get
            {
                return selectedFolder;
            }
            set
            {
                selectedFolder = value;
                OnPropertyChanged("Folder");
                // The field is stored before this call so that ShowPageNameProperty tests the new
                // folder value rather than the old one.
                ShowPageNameProperty();

            }
        }

        private void ShowPageNameProperty()
        {
            // A folder that is null, empty or whitespace only counts as blank; for example "  "
            // trims to "" and turns the option off.
            if ((!String.IsNullOrEmpty(Folder)) && (!(String.IsNullOrEmpty(Folder.Trim()))))
            {
                ShowPageNameOption = true;
            }
            else
            {
                // Switching the option off cascades into clearing PageName and, through it, the
                // window options.
                ShowPageNameOption = false;

            }
        }


        [PropertyHidden]
        [WritableValue]
        public bool ShowPageNameOption
        {
            get
            {
                return showPageNameOption;
            }
            set
            {
                showPageNameOption = value;
                OnPropertyChanged("ShowPageNameOption");
                // The notification fires even when the value is unchanged. Only switching off
                // touches PageName; switching on keeps any existing page name.
                if (!showPageNameOption)
                {
                    PageName = string.Empty;
                }
            }
        }




        [PropertyHidden]
        [WritableValue]
        public bool ShowInWindowOption1
        {
            get
            {
                return showInWindowOption1;
            }
            set
            {
                showInWindowOption1 = value;
                OnPropertyChanged("ShowInWindowOption1");
                // With no page name set, the window choice is forced back to false and
                // AlternativeViews back to its initial value of true.
                if (!showInWindowOption1)
                {
                    ShowInWindow = false;
                    AlternativeViews = true;
                }
            }
        }

        /// <summary>
        /// Starts as true, the same value that is restored whenever ShowInWindowOption1 turns off.
        /// </summary>
        private bool alternativeViews = true;


        [WritableValue]
        [PropertyHiddenByValue("ShowPageNameOption", true)]
        [PropertyClassification(2, "Page Name", new string[] { "Specify Action" })]
        public string PageName
        {
            get
            {
                return selectedPage;
            }
            set
            {
                selectedPage = value;
                OnPropertyChanged("PageName");
                // This runs on every assignment, including the reset from ShowPageNameOption, so
                // clearing the folder always ends with the window options reset.
                ShowInWindowOption();
            }

        }

        private void ShowInWindowOption()
        {
            // Uses the same blank test as for Folder.
            if ((!String.IsNullOrEmpty(PageName)) && (!(String.IsNullOrEmpty(PageName.Trim()))))
            {
                ShowInWindowOption1 = true;
            }
            else
            {
                ShowInWindowOption1 = false;

            }
        }

        [WritableValue]
        [PropertyHiddenByValue("ShowInWindowOption1", true)]
        [PropertyClassification(3, "Show InWindow", new string[] { "Specify Action" })]
        public bool ShowInWindow
        {
            get
            {
                return showInWindow;
            }
            set
            {
                showInWindow = value;
                OnPropertyChanged("ShowInWindow");
            }
        }


        [PropertyHidden]
        [WritableValue]
        public bool AlternativeViews
        {
            get
            {
                return alternativeViews;
            }
            set
            {
                // Raises no change notification, unlike most setters.
                alternativeViews = value;
            }
        }


        [WritableValue]
        [PropertyClassification(5, "Display type", new string[] { "Specify Action" })]
        public FolderButtonType Type
        {
            get { return type; }
            set
            {
                // Type and SortIndex notify only on a real change, whereas the chained setters
                // notify on every assignment.
                if (type != value)
                {
                    type = value;
                    OnPropertyChanged("Type");
                }
            }
        }



        [WritableValue]
        [PropertyClassification(6, "Sort index", new string[] { "Specify Action" })]
        public int SortIndex
        {
            get { return sortIndex; }
            set
            {
                if (sortIndex != value)
                {
                    sortIndex = value;
                    OnPropertyChanged("SortIndex");
                }
            }
        }
        public override string ToString()
        {
            // Returns null when no button text has been set.
            return buttonText;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // A whitespace-only folder counts as unset, matching the test in ShowPageNameProperty.
            if (!(String.IsNullOrWhiteSpace(this.Folder)))
            {
                return new ElementUsageData[]
                {
                   new ElementUsageData()
                   {
                       ToEntityId = this.Folder,
                       Role = ElementUsageRole.Folder
                   }
                };
            }
            // Returns null rather than an empty array when no folder is set, so callers must check
            // for null.
            return null;
        }
    }
}
