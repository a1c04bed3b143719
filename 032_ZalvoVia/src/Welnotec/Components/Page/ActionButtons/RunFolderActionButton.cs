/*
 * Configures a page button that targets an action in a folder. FolderId and ActionUniqueName are
 * hidden stored keys. FolderName, FolderPath, PageName and ActionName are persisted read-only
 * values for the editor. Their visibility follows HasFolderId, HasPageName and HasActionName, each
 * computed from its raw field. GetElementUsages reports only the folder, not the page or the
 * action.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Components.Page.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Welnotec.Components.Page.ActionButtons
{
    public sealed  class RunFolderActionButton : ActionButtonBase
    {
        string folderId;
        string pageName;
        string actionUniqueName;
        string actionName;


        [PropertyHidden]
        [WritableValue]
        public string FolderId
        {
            get { return folderId; }
            set
            {
                // Repeated values skip the notification; this setter does not notify HasFolderId.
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
                // HasPageName depends on pageName, so it is notified together with it.
                OnPropertyChanged("HasPageName");
            }
        }

        [PropertyHidden]
        public bool HasPageName => !string.IsNullOrWhiteSpace(pageName);

        [PropertyHidden]
        [WritableValue]
        public string ActionUniqueName
        {
            get { return actionUniqueName; }
            set
            {
                // ActionUniqueName is hidden from the editor and, unlike ActionName, has no Has
                // flag; both are persisted.
                if (actionUniqueName == value)
                    return;
                actionUniqueName = value;
                OnPropertyChanged("ActionUniqueName");
            }
            
        }

        [PropertyHiddenByValue("HasActionName", true)]
        [PropertyClassification(30, "Action Name", "Link Information")]
        [ReadonlyEditor]
        [WritableValue]
        public string ActionName
        {
            get { return actionName; }
            set
            {
                if (actionName == value)
                    return;
                actionName = value;
                OnPropertyChanged("ActionName");
                // HasActionName is computed from actionName, so its notification follows the
                // property's own.
                OnPropertyChanged("HasActionName");
            }
        }

        [PropertyHidden]
        public bool HasActionName => !string.IsNullOrWhiteSpace(actionName);

        public override ElementUsageData[] GetElementUsages()
        {
            // Builds on the base usages, reading a null base as an empty list.
            List<ElementUsageData> result = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            // Only a non-blank FolderId yields an entry: FolderId "f7" with ActionName "Run" adds
            // one Folder entry for "f7" and nothing for the action.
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
