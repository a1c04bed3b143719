/*
 * Registers element types in configuration storage from attributes on their classes. Process scans
 * every type in an assembly and passes each AutoRegisterElementAttribute that also implements
 * IRegisterElementAttribute to DoRegister, along with the user context captured once at the start.
 * DoRegister turns the category path into nested component folders, saves a new
 * ElementRegistration only when no match exists, and can delete same-named items left under an old
 * category path.
 */
using System;
using System.Reflection;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design
{
    public abstract class AutoRegisterElementAttribute : Attribute
    {
        public string[] OldCategory { get; set; }
    }

    public static class AutoRegisterElementHelper
    {
        private static readonly Log log = new Log("Design");

        public static void Process(Assembly asm)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();

            foreach (Type t in asm.GetAllTypes(true))
            {
                // Only attributes declared directly on the type count, because inherited ones are
                // excluded by the false argument.
                if ((t.GetCustomAttributes(typeof(AutoRegisterElementAttribute), false) is AutoRegisterElementAttribute[] ara) && ara.Length > 0)
                {
                    foreach (AutoRegisterElementAttribute a in ara)
                    {
                        if(a is IRegisterElementAttribute)
                        {
                            (a as IRegisterElementAttribute).DoRegister(userContext, t);
                        }
                    }
                }
            }
        }

    }

    public abstract class BaseAutoRegisterElementAttribute : AutoRegisterElementAttribute, IRegisterElementAttribute
    {
        private readonly Log log = new Log("Design");

        private string name;
        private string[] category;

        public abstract ElementType TypeOfElement { get; }

        public BaseAutoRegisterElementAttribute(string name, params string[] category)
            : base()
        {
            this.name = name;
            this.category = category;
        }

        public string Name { get { return name; } }
        public string[] Category { get { return category; } }
        /// <summary>
        /// This hides the base OldCategory; DoRegister reads this property, so a value set through
        /// the base attribute type is not seen here.
        /// </summary>
        public new string[] OldCategory { get; set; }

        public void DoRegister(AbstractUserContext userContext, Type typeToRegister)
        {
            if (string.IsNullOrEmpty(Name)) //Throw exception - all these must have a name. Where would it be stored otherwise?
                throw new LoggedException(string.Format("Name was not specified for BaseAutoRegisterElementAttribute on type '{0}'", typeToRegister));

            string folderId = GetFolderId(Category);

            // A match needs the same folder, name, class name and element type, so registration is
            // skipped when the element already exists and running Process again adds no duplicate.
            var findExisting = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(userContext, folderId, Name, typeToRegister.FullName, TypeOfElement);
            if (findExisting == null)
            {
                ElementRegistration newElement = new ElementRegistration();
                newElement.EntityName = Name;
                newElement.ClassName = typeToRegister.FullName;
                newElement.EntityFolderID = folderId;
                
                // The synchronous step check comes first, so a type that implements both step
                // interfaces is marked Sync only.
                if (typeof(TorveNor.Design.Flow.ISyncStep).IsAssignableFrom(typeToRegister))
                {
                    newElement.ElementAttribute = new ElementType[] { TypeOfElement, ElementType.Sync };
                }
                else if (typeof(TorveNor.Design.Flow.IAsyncStep).IsAssignableFrom(typeToRegister))
                {
                    newElement.ElementAttribute = new ElementType[] { TypeOfElement, ElementType.Async };
                }
                else
                {
                    newElement.ElementAttribute = new ElementType[] { TypeOfElement };
                }

                // The new registration is saved under the caller's user context, while the folders
                // above were resolved with a system user context.
                ConfigurationStorageService.Instance.Save(userContext, newElement);
            }
            
            // Cleanup runs whether or not a new registration was saved.
            if (OldCategory != null && OldCategory.Length != 0)
            {
                RemoveIfExists(OldCategory, Name);
            }
        }

        //All these items will be inserted into this order
        private static string GetFolderId(string[] cat)
        {
            const string COMPONENTS_FOLDER_ID = "COMPONENTS FOLDER";

            string folderId = COMPONENTS_FOLDER_ID;

            // Each category segment is resolved under the previous one, so ("Data", "Sql") yields
            // the Sql folder inside Data inside the components folder; a null or empty category
            // leaves the components folder itself.
            if (cat != null && cat.Length > 0)
            {
                foreach (string folderName in cat)
                {
                   if(string.IsNullOrEmpty(folderName))
                        throw new LoggedException("Empty Category Found");

                   folderId = FolderService.CreateSubPath(new SystemUserContext(), folderId, folderName, typeof(ComponentsFolder).FullName);
                }
            }

            return folderId;
        }

        public static void RemoveIfExists(string[] path, string name)
        {
            var folderId = GetFolderId(path);

            // Items are matched by name only, so any configuration with this name in the old
            // folder is deleted, whatever its class.
            var items = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(new SystemUserContext(), folderId, name);

            if (items != null)
            {
                DynamicORM configORM = new DynamicORM();
                Array.ForEach(items, d => configORM.Delete(d));
            }
        }
    }
}
