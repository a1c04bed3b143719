using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// A default folder behavior that insets the user created pages into the interface.
    /// </summary>
    public abstract class UserPagesFolderBehavior : DefaultFolderBehavior
    {
        private readonly Log log = new Log("Service Layer");

        /// <summary>
        /// Get the page name of the default page, called by derived as a fallback.
        /// </summary>
        /// <returns>The element name of the page.</returns>
        protected abstract string GetDefaultPageId();

        /// <summary>
        /// Overridds the base funciton adding the user created page techniquely is view pages at index 0 (the home page) is what the users will consider 'The Default Page'.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            // The base pages are copied into a list so the user page can be inserted and the
            // orders changed.
            List<ViewPageData> viewPages = new List<ViewPageData>(base.GetViewPages(folder));

            string elementID = this.GetDefaultPageId();

            // With no default page id the base pages are returned unchanged and no lookup is made.
            if (elementID == null)
                return viewPages.ToArray();

            //there is already a silverlight page with that element id
            if (viewPages.Exists(x => x is SilverlightPortalPage && (x as SilverlightPortalPage).ConfigurationStorageID == elementID))
                return viewPages.ToArray();

            // The lookup runs as the system user, so the page is found whatever the current user's
            // own rights are.
            ElementRegistration registration = ConfigurationStorageService.GetInternal(new SystemUserContext(), elementID, false);
            if (registration == null)
            {
                return viewPages.ToArray();
            }

            // A registration that exists but is not a page is ignored here without logging, unlike
            // in GetDefaultPageName.
            if (!registration.ElementAttribute.Contains(ElementType.Page)) //its not a page.
            {
                return viewPages.ToArray();
            }

            //its important that user created pages have a unique name, or trying to open it will default to the base page
            //so add s 0 to their names.
            foreach (ViewPageData viewPage in viewPages)
            {
                // A built-in page whose name equals the user page's name is renamed with a
                // trailing "0" (for example "Overview" becomes "Overview0"), so opening the user
                // page by name cannot resolve to the built-in one.
                if (viewPage.ViewPageName == registration.Name)
                {
                    viewPage.ViewPageName += "0";
                }
            }

            // The chosen page goes in at index 0 with order 0 so it becomes the home page, shown
            // ahead of every built-in view and loadable in Html, HtmlWithSilverlight or
            // Silverlight.
            viewPages.Insert(0, new SilverlightPortalPage()
            {
                ConfigurationStorageID = elementID,
                Order = 0,
                ViewPageName = registration.Name,
                DisplayType = new DisplayType[]{DisplayType.Html , DisplayType.HtmlWithSilverlight, DisplayType.Silverlight}
            });

            //this needs to be done because the base page has an order of 0 but we are using index 0 so index 1 will
            //interpret there actual index as 1 from the base and not 0 if we don't update the order of all the rest of the pages.
            for (int i = 1; i < viewPages.Count; i++)
            {
                // Every page after the inserted one moves up by one, so with orders 0,1,2 from the
                // base the list becomes 0 (user page),1,2,3 and order keeps matching list
                // position.
                viewPages[i].Order++;
            }
            return viewPages.ToArray();
        }

        /// <summary>
        /// gets the name of the default page that will load when the folder is selected, for the user created page 
        /// we will get it by the element id.
        /// </summary>
        public override string GetDefaultPageName(Folder folder)
        {
            // Unlike GetViewPages there is no null check on the id here; the null case is left to
            // the lookup.
            string elementID = GetDefaultPageId();
            ElementRegistration registration = ConfigurationStorageService.GetInternal(new SystemUserContext(), elementID, false);
            if (registration == null)
            {
                return base.GetDefaultPageName(folder);
            }

            if (!registration.ElementAttribute.Contains(ElementType.Page)) //its not a page.
            {
                this.log.Warn(string.Format("element configuration '{0}' is not a page", elementID));
                return base.GetDefaultPageName(folder);
            }

            // The returned name matches the ViewPageName given to the inserted page in
            // GetViewPages, so the folder opens on that page.
            return registration.Name;
        }

        public override bool CanBeUnset()
        {
            return true;
        }

        public override bool CanBeSetByUser()
        {
            return true;
        }

    }

    /// <summary>
    /// Generator for a USER PAGES FOLDER BEHAVIOR.
    /// </summary>
    internal class UserPagesFolderBehaviorGenerator
    {
        private static Log log = new Log("Service Layer");
        private const string GENERATOR_ID = "UserPagesFolderBehaviorGenerator";
        private const string DEFAULT_NAMESPACE = "Decisions.Generated.FolderBehaviors";

        private static string[] DotNetReferences = new string[] { "mscorlib.dll", "System.dll", "System.Core.dll", "TorveNor.dll" };

        /// <summary>
        /// called when the user pages folder behavior type has been deleted in the configruation storage.
        /// the class is removed from the code bucket thus, that type of user pages folder behavior will not exist.
        /// </summary>
        /// <param name="info"></param>
        public static void Deleted(UserPagesFolderType info)
        {
            // The file path is built the same way as in GenerateUserPagesFolderBehavior, so
            // deletion removes exactly the file that generation wrote for this EntityName.
            string path = DEFAULT_NAMESPACE + "." +
                StringUtils.StripInvalidCharactersFromLanguageName(info.EntityName) + ".cs";
            CodeBucket.CodeBucketService.Instance.RemoveCodeBucketCodeFiles(UserContextHolder.GetCurrent(),
                GENERATOR_ID, new string[] { path });
        }

        /// <summary>
        /// Called when a new user pages folder behavior has been made in the configration storage, 
        /// this information is used to generate custom code for the new user created folder behavior.
        /// </summary>
        /// <param name="info"></param>
        public static void GenerateUserPagesFolderBehavior(UserPagesFolderType info)
        {
            FileUtilities.CreateTempDirectory();

            HashSet<CodeBucket.AbstractAssemblyReference> references = new HashSet<CodeBucket.AbstractAssemblyReference>();
            foreach (string assemblyName in DotNetReferences)
            {
                references.Add(new CodeBucket.AssemblyNameReference(assemblyName));
            }



            NVelocity.VelocityContext context = new NVelocity.VelocityContext();
            context.Put("info", info);

            // generate the code and content
            string code;
            Data.DataTypes.FileData fileData;

            // The file is keyed only on the stripped EntityName, so two types whose names strip to
            // the same text share one file and the later one overwrites it.
            string path = DEFAULT_NAMESPACE + "." +
                StringUtils.StripInvalidCharactersFromLanguageName(info.EntityName) + ".cs";
            // entity
            code = TorveNor.Utilities.TemplateGenerator.GetCodeFromTemplate(context,
                "TorveNor.Utilities.CodeGeneration.Templates.CustomUserPageFolderBehavior.vm");
            fileData = new Data.DataTypes.FileData(path, Encoding.UTF8.GetBytes(code));

            // Merge mode adds or replaces only this file in the generator's bucket and keeps files
            // generated for other types.
            CodeBucket.CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(),
                GENERATOR_ID, new Data.DataTypes.FileData[] { fileData }, references.ToArray(),
                CodeBucket.BucketUpdateType.Merge);

            // Every code bucket is rebuilt, not just this one, so the new behavior type is
            // available only after this full compile.
            TorveNor.Utilities.CodeGeneration.CodeBucket.CodeBucketHelper.BuildAndCompileAllCodeBuckets();
        }

    }
}
