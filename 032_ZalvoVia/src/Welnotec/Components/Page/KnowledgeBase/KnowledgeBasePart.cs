/*
 * Configures a knowledge base part: whether to use the current folder, a fallback folder id and a
 * CSS class. Through IElementLinkProvider it reports the folder it points at as an element usage.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public class KnowledgeBasePart : SilverPart, IElementLinkProvider
    {

        /// <summary>
        /// Defaults to true. BooleanPropertyHidden on FolderID ties that editor's visibility to
        /// this flag.
        /// </summary>
        bool setCurrentFolder = true;
        string folderId;
        string cssClass;


        [WritableValue]
        [PropertyClassification(new string[] { "Default Folder" }, "Set Current Folder", 0)]
        public bool SetCurrentFolder
        {
            get { return setCurrentFolder; }
            set
            {
                setCurrentFolder = value;
                OnPropertyChanged("SetCurrentFolder");
            }

        }

        [WritableValue]
        [FolderPickerEditor]
        [BooleanPropertyHidden("SetCurrentFolder")]
        [PropertyClassification(new string[] { "Default Folder" }, "Select Default Folder", 1)]
        public string FolderID
        {
            // A null backing field reads as SYSTEM/KNOWLEDGE BASE, so the getter never returns
            // null; it returns an empty or blank string only when one was explicitly set.
            get { return folderId ?? "SYSTEM/KNOWLEDGE BASE"; }
            set
            {
                folderId = value;
                OnPropertyChanged("FolderID");
            }
        }

        #region Control Style

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged(nameof(CssClass));
            }
        }
        #endregion

        public ElementUsageData[] GetElementUsages()
        {
            // Because of the getter's default, only an explicitly set empty or whitespace id
            // reaches this return. A null field still yields a usage for the default folder.
            if (string.IsNullOrWhiteSpace(this.FolderID))
                return null;

            return new ElementUsageData[] {
                new ElementUsageData() {
                     ToEntityId = this.FolderID,
                     Role =ElementUsageRole.Folder
                }
            };
        }
    }
}
