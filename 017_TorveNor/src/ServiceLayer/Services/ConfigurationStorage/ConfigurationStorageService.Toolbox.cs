using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// The service instance and the helpers its other pieces share: the log, the element lookup
    /// without a permission check, the folder permission filter and the preview document.
    /// </summary>
    public partial class ConfigurationStorageService
    {
        private static readonly Log log = new Log("Configuration Storage");

        public static IConfigurationStorageService Instance
        {
            get
            {
                return ServicesHolder.GetService<IConfigurationStorageService>(() => new ConfigurationStorageService());
            }
        }

        /// <summary>
        /// The element registration with this id, read straight from the ORM. With
        /// errorIfNotFound a missing one throws; else null is returned.
        /// </summary>
        public static ElementRegistration GetInternal(AbstractUserContext userContext, string registrationId, bool errorIfNotFound = false)
        {
            ElementRegistration registration = string.IsNullOrEmpty(registrationId) ? null : new ORM<ElementRegistration>().Fetch(registrationId);
            if (registration == null && errorIfNotFound)
            {
                throw new EntityNotFoundException(string.Format("Element registration with id = '{0}' was not found.", registrationId))
                    { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = registrationId };
            }
            return registration;
        }

        /// <summary>
        /// The folders the calling account may view; administrators see them all.
        /// </summary>
        private static Folder.Folder[] VerifyPermissions(Folder.Folder[] folders)
        {
            Account account = UserContextHolder.GetCurrent().GetAccount();
            if (folders == null || account == null)
            {
                return new Folder.Folder[0];
            }
            if (account.IsAdministrator())
            {
                return folders;
            }
            return folders.Where(f => FolderPermissionHelper.VerifyAccountPermission(f.FolderID, account, FolderPermission.CanView, false)).ToArray();
        }

        /// <summary>
        /// The preview document of an element, kept under the element's id plus ".preview".
        /// </summary>
        private static Document.Document GetPreviewDocument(AbstractUserContext userContext, string registrationId)
        {
            return DocumentService.Instance.GetByID(userContext, registrationId + ".preview");
        }

        /// <summary>
        /// A document can give a thumbnail when it has thumbnail data, or else non-empty contents.
        /// </summary>
        private static bool CanProvideThumbnail(Document.Document document)
        {
            if (document == null)
            {
                return false;
            }
            if (document.ThumbnailData != null)
            {
                return true;
            }
            return document.Data != null && document.Data.GetFileData() != null && ArrayUtilities.IsNotEmpty(document.Data.GetFileData().Contents);
        }

        /// <summary>
        /// The folder under System/Designers/Catalog that holds the toolbox elements.
        /// </summary>
        private const string TOOLBOX_CATALOG_FOLDER_ID = "COMPONENTS FOLDER";

        /// <summary>
        /// Offers the class, under this name, in the toolboxes of the given element types, in the
        /// category folder (a path such as "Reports\Charts" or "Data/Advanced") under the
        /// catalog. A class already offered is renamed, moved and given these types.
        /// </summary>
        public static void RegisterToolboxElement(string name, string className, string category, params ElementType[] elementTypes)
        {
            AbstractUserContext systemUser = new SystemUserContext();
            string folderId = GetToolboxCategoryFolderID(systemUser, category);
            ElementRegistration registration = FindToolboxElements(className).FirstOrDefault()
                ?? new ElementRegistration { ComponentRegistrationId = Guid.NewGuid().ToString(), ClassName = className };
            registration.Name = name;
            registration.ElementAttribute = elementTypes;
            registration.EntityFolderID = folderId;
            log.Debug("registering toolbox element '{0}' ({1}) in '{2}'", name, className, category);
            new ORM<ElementRegistration>().Store(registration);
        }

        public static void UnRegisterToolboxElement(string name, string className, string category, params ElementType[] elementTypes)
        {
            UnRegisterToolboxElement(className, elementTypes);
        }

        /// <summary>
        /// Takes the class out of the toolboxes of the given element types; a registration left
        /// with no element type is deleted.
        /// </summary>
        public static void UnRegisterToolboxElement(string className, params ElementType[] elementTypes)
        {
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            foreach (ElementRegistration registration in FindToolboxElements(className))
            {
                ElementType[] remaining = (registration.ElementAttribute ?? new ElementType[0]).Except(elementTypes ?? new ElementType[0]).ToArray();
                if (remaining.Length == 0)
                {
                    log.Debug("unregistering toolbox element '{0}'", className);
                    orm.Delete(registration.ComponentRegistrationId);
                }
                else if (remaining.Length != registration.ElementAttribute.Length)
                {
                    registration.ElementAttribute = remaining;
                    orm.Store(registration);
                }
            }
        }

        private static ElementRegistration[] FindToolboxElements(string className)
        {
            return new ORM<ElementRegistration>().Fetch(new WhereCondition[] { new FieldWhereCondition("class_name", QueryMatchType.Equals, className) });
        }

        /// <summary>
        /// The folder of the category path under the catalog, made where missing.
        /// </summary>
        private static string GetToolboxCategoryFolderID(AbstractUserContext systemUser, string category)
        {
            string folderId = TOOLBOX_CATALOG_FOLDER_ID;
            foreach (string segment in (category ?? string.Empty).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Folder.Folder folder = FolderService.Instance.GetFolderByParentIDAndName(systemUser, folderId, segment);
                folderId = folder != null ? folder.FolderID : FolderService.Instance.CreateSubFolder(systemUser, Guid.NewGuid().ToString(), segment, null, folderId);
            }
            return folderId;
        }
    }
}
