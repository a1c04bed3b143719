/*
 * Configures a page button that links to a folder and a page. FolderId and PageName hold the
 * target, and FolderName and FolderPath are persisted read-only display values. The Has… flags are
 * computed from the raw fields and feed PropertyHiddenByValue attributes, which decide what the
 * property editor shows. ShowInNewWindow and ShowAlternateViews are editable options, and the
 * second one's visibility is tied to the first. GetElementUsages adds the folder to whatever
 * usages the base class reports.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using Welnotec.Components.Page.Components;

namespace Welnotec.Components.Page.ActionButtons
{
    public sealed  class NavigateButton : ActionButtonBase
    {
        string folderId;
        string pageName;
        /// <summary>
        /// New-window display defaults to false and alternate views default to true.
        /// </summary>
        bool showInNewWindow = false;
        bool showAlternateViews = true;
        string cssClass;

        [PropertyHidden]
        [WritableValue]
        public string FolderId
        {
            get { return folderId; }
            set
            {
                // Skips the assignment and the notification when the id is unchanged; HasFolderId
                // reads this field directly.
                if (folderId == value)
                    return;
                folderId = value;
                OnPropertyChanged("FolderId");
            }
        }
        [PropertyHiddenByValue("HasFolderId", true)]
        [PropertyClassification(10, "Folder Name", "Link Information")]
        [ReadonlyEditor]
        [WritableValue]
        public string FolderName { get; set; }
        [PropertyHiddenByValue("HasFolderId", true)]
        [PropertyClassification(15, "Path", "Link Information")]
        [ReadonlyEditor]
        [WritableValue]
        public string FolderPath { get; set; }
        [PropertyHidden]
        public bool HasFolderId => !string.IsNullOrWhiteSpace(folderId);

        [PropertyHiddenByValue("HasPageName", true)]
        [PropertyClassification(20, "Page Name", "Link Information")]
        [ReadonlyEditor]
        [WritableValue]
        public string PageName
        {
            get { return pageName; }
            set
            {
                if (pageName == value)
                    return;
                pageName = value;
                OnPropertyChanged("PageName");
                // HasPageName is computed from pageName, so its notification is raised alongside
                // the property's own.
                OnPropertyChanged("HasPageName");
            }
        }

        [PropertyHidden]
        public bool HasPageName => !string.IsNullOrWhiteSpace(pageName);

        [WritableValue]
        [PropertyClassification(30, "Show In New Window", "Link Information")]
        public bool ShowInNewWindow
        {
            get { return showInNewWindow; }
            set
            {
                if (showInNewWindow == value)
                    return;
                showInNewWindow = value;
                OnPropertyChanged("ShowInNewWindow");
            }
        }
        [WritableValue]
        [PropertyClassification(40, "Show Alternate Views", "Link Information")]
        [PropertyHiddenByValue("ShowInNewWindow", true)]
        public bool ShowAlternateViews
        {
            get { return showAlternateViews; }
            set
            {
                if (showAlternateViews == value)
                    return;
                showAlternateViews = value;
                OnPropertyChanged("ShowAlternateViews");
            }
        }
        [WritableValue]
        [SelectStringEditor("CssClassList")]
        [PropertyClassification(-5, "Css Class", "View")]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // There is no equality guard here, so every assignment raises CssClass, even with
                // the same value; the editor's choices come from the list named CssClassList.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public override ElementUsageData[] GetElementUsages()
        {
            // Starts from the base usages and treats a null result as empty, so the entry added
            // below never meets a null list.
            List<ElementUsageData> result = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            // Only a non-blank id is recorded: with no base usages and FolderId "f1" the result is
            // one Folder entry for "f1", while FolderId "  " leaves it empty.
            if (!string.IsNullOrWhiteSpace(this.FolderId))
                result.Add(new ElementUsageData
                {
                    ToEntityId = FolderId,
                    Role = ElementUsageRole.Folder
                });
            return result.ToArray();
        }
    }
}
