/*
 * Defines the behaviour of the designer folder shown as "My Apps". Initialize renames the folder
 * stored under a fixed ID and binds it to this behaviour type. The other overrides pick the
 * default page, replace the "Start" view page with an App Store page, hide the folder on a
 * designer setting and supply its icon.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.Design
{
    public class AppStoreFolderBehavior : DesignerProjectFolder, IInitializable
    {
        private const string APPSTORE_PAGE_NAME = "App Store";

        public void Initialize()
        {
            Folder designsFolder = new ORM<Folder>().Fetch("MY__DESIGNS__FOLDER__ID");
            if (designsFolder != null)
            {
                // The folder is stored only while it still has the old name or another behaviour
                // type, so later runs find it already updated and write nothing; a missing folder
                // is left alone.
                if (designsFolder.EntityName == "My Designs" || designsFolder.FolderBehaviorType != this.GetType().FullName)
                {
                    designsFolder.EntityName = "My Apps";
                    designsFolder.FolderBehaviorType = this.GetType().FullName;
                    designsFolder.Store();
                }
            }
        }

        public override string GetDefaultPageName(Folder folder)
        {
            if (folder != null)
            {
                var folders = Folder.GetEntitiesInFolder<ElementRegistration>(folder.FolderID);
                // The App Store page is the default unless the folder holds at least one element
                // registration that is not hidden; for example, a folder whose only registrations
                // are hidden still opens on App Store.
                if (ArrayUtilities.IsNotEmpty(folders) && folders.Any(x => !x.Hidden))
                {
                    return base.GetDefaultPageName(folder);
                }
            }

            return APPSTORE_PAGE_NAME;
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> viewPages = new List<ViewPageData>(base.GetViewPages(folder));
            viewPages.RemoveAll(p => p.ViewPageName == "Start");
            // Order -10 sorts the App Store page ahead of pages with higher order values, and it
            // is shown as HTML only.
            viewPages.Add(new SilverlightPortalPage()
            {
                ConfigurationStorageID = "a0791a86-3a66-40d5-a7e2-54a396de47ba",
                ViewPageName = APPSTORE_PAGE_NAME,
                Order = -10,
                DisplayType = new DisplayType[] { DisplayType.Html }
            });
            return viewPages.ToArray();
        }

        public override bool IsVisible(Folder f)
        {
            // The folder is hidden when the base rule hides it or when the HideMyAppsFolder
            // designer setting is on.
            if (!base.IsVisible(f) || DesignerSettings.Instance.HideMyAppsFolder)
            {
                return false;
            }

            return true;
        }

        public override TorveNor.ServiceLayer.Services.Image.ImageInfo GetIcon()
        {
            return PlatformEntityImageProvision.GetEntityIcon("my-apps");
        }
 

    }
}
