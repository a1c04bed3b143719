/*
 * Creates report element registrations in configuration storage for a class's public methods that
 * return arrays of a reference type, and deletes registrations for that class that no longer match
 * a method. DoRegister first resolves a folder from Categories and takes a snapshot of the cached
 * ReportElement registrations for the type. It then walks the methods in one of two modes: every
 * qualifying method, or only those marked with AutoRegisterMethodAsDataSourceAttribute, which can
 * also supply their own name and category. Each saved registration carries the bytes produced by
 * CreateInvokeDataSource. Snapshot entries that a pass did not keep are deleted at the end.
 */
using  System;
using  TorveNor.Utilities;
using  System.Linq;
using  System.Reflection;
using  System.Collections.Generic;
using  TorveNor.Data.ORMapper;
using  TorveNor.Design.Report;
using  TorveNor.Design.ConfigurationStorage.Attributes;
using  TorveNor.ServiceLayer;
using  TorveNor.ServiceLayer.Services.ConfigurationStorage;
using  TorveNor.ServiceLayer.Services.Folder;
using  TorveNor.ServiceLayer.Utilities;
using  TorveNor.Design.Flow.CoreRuleSteps;

namespace TorveNor.Design.Flow
{
	public class AutoRegisterMethodsOnClassAsReportSources : AutoRegisterElementAttribute, IRegisterElementAttribute
	{
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();


        /// <summary>
        /// When true, every qualifying method not marked with ExcludeMethodOnAutoRegisterAttribute
        /// is registered; when false, only methods carrying AutoRegisterMethodAsDataSourceAttribute
        /// are.
        /// </summary>
        private bool autoRegisterMethods;
        
        /// <summary>
        /// Folder path parts for the whole class, joined with "/" below the components folder; a
        /// method's own data source attribute can replace them.
        /// </summary>
        private string[] categories;

        /// <summary>
        /// Leaves the flag false and Categories null, so DoRegister takes the attribute-only
        /// branch.
        /// </summary>
        public AutoRegisterMethodsOnClassAsReportSources()
        {
        }

        public AutoRegisterMethodsOnClassAsReportSources(bool autoRegisterMethods, params string[] categories) : this()
        {
            this.autoRegisterMethods = autoRegisterMethods;
            this.categories = categories;
        }

        #region Auto-property handling

        public bool AutoRegisterMethods
        {
            get { return this.autoRegisterMethods; }
        }

        public string[] Categories
        {
            get { return this.categories; }
        }

        #endregion

        public void DoRegister(AbstractUserContext userContext, System.Type typeToRegister)
        {
            string category;
            // With no class categories, the literal root folder name itself is used as the folder
            // ID, without calling CreateSubPath.
            if (ArrayUtilities.IsEmpty(Categories))
            {
                category = "COMPONENTS FOLDER";
            }
            else
            {
                // Empty parts are dropped before joining, so {"Sales", "", "Orders"} becomes
                // "Sales/Orders" rather than "Sales//Orders".
                string[] filteredCategories = Categories.Where(c => !string.IsNullOrEmpty(c)).ToArray();

                category = FolderService.CreateSubPath(
                    new TorveNor.ServiceLayer.Utilities.SystemUserContext(),
                    "COMPONENTS FOLDER", string.Join("/", filteredCategories),
                    typeof(TorveNor.ServiceLayer.Utilities.ComponentsFolder).FullName
                );
            }

            // Snapshot of this type's report registrations; any entry here that neither branch
            // adds to exists is deleted at the end.
            ElementRegistration[] existing = EntityCache<ElementRegistration>.GetCache().AllEntities.Where(
                e => e.ElementAttribute.Contains(ElementType.ReportElement) && e.ClassName == typeToRegister.FullName
                ).ToArray();

            List<ElementRegistration> exists = new List<ElementRegistration>(); ;
            // Names handed out during this call, used to make each new registration name unique
            // for the type.
            List<string> processedNames = new List<string>();

            if (AutoRegisterMethods)
            {
                // Without DeclaredOnly, inherited public methods are included too, which is why
                // methods declared in System.* types are filtered out below.
                foreach (MethodInfo methodInfo in typeToRegister.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    object[] excludeAttributes = methodInfo.GetCustomAttributes(typeof(ExcludeMethodOnAutoRegisterAttribute), true);
                    if (excludeAttributes != null && excludeAttributes.Length > 0)
                    {
                        continue;
                    }
                    if (methodInfo.DeclaringType.FullName.StartsWith("System."))
                        continue;
                    if (methodInfo.ReturnType == null)
                        continue;
                    // Only arrays of reference types qualify: Customer[] passes, while int[], void
                    // and List<Customer> are skipped.
                    if (!methodInfo.ReturnType.IsArray || methodInfo.ReturnType.GetElementType().IsValueType)
                        continue;
                    // Matching is by method name alone, so an already registered method keeps its
                    // registration untouched even if its display name or category changed, and all
                    // overloads of one name share that single registration.
                    ElementRegistration exist = existing.FirstOrDefault(e => e.MethodName == methodInfo.Name);
                    if (exist != null)
                    {
                        exists.Add(exist);
                        continue;
                    }


                    AutoRegisterMethodAttribute[] attributes = (AutoRegisterMethodAttribute[])methodInfo.GetCustomAttributes(typeof(AutoRegisterMethodAttribute), false);
                    string name;
                    if (attributes.Length == 0 || string.IsNullOrEmpty(attributes[0].Name))
                    {
                        name = StringUtils.SplitCamelCaseString(methodInfo.Name);
                    }
                    else
                    {
                        name = attributes[0].Name;
                    }

                    // Appends a counter until the name is unused: if "Orders" is taken, the next
                    // becomes "Orders1", then "Orders2".
                    string temp = name;
                    int i = 1;
                    while (processedNames.Contains(temp))
                    {
                        temp = name + i++;
                    }
                    processedNames.Add(temp);
                    name = temp;

                    // A registration found here is pointed at the current method and added to the
                    // kept list.
                    ElementRegistration existing_info = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(userContext, category, name, typeToRegister.FullName, ElementType.ReportElement);
                    // No registration with this name and class exists in the folder, so a new one
                    // is created with a fresh GUID as its component ID.
                    if (existing_info == null)
                    {
                        // save the registration along with data
                        existing_info = new ElementRegistration()
                        {
                            ComponentRegistrationId = Guid.NewGuid().ToString(),
                            ElementAttribute = new[] { ElementType.ReportElement },
                            EntityName = name,
                            EntityFolderID = category,
                            ClassName = typeToRegister.FullName,
                            MethodName = methodInfo.Name,
                        };

                        ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, existing_info, CreateInvokeDataSource(methodInfo));
                    }
                    else
                    {
                        // Refreshes the method name and data source bytes on the found
                        // registration, then keeps every snapshot entry with the same component ID
                        // so the final cleanup does not delete it.
                        existing_info.MethodName = methodInfo.Name;
                        ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, existing_info, CreateInvokeDataSource(methodInfo));
                        exists.AddRange(existing.Where(e => e.ComponentRegistrationId == existing_info.ComponentRegistrationId));
                    }

                    TypeUtilities.RegisterTypesForMethod(methodInfo);

                    // When OldCategory from the base attribute is set, the same name is also
                    // passed to RemoveIfExists with that old category.
                    if (this.OldCategory != null && this.OldCategory.Length > 0)
                    {
                        BaseAutoRegisterElementAttribute.RemoveIfExists(this.OldCategory, name);
                    }
                }
            }
            else // scan method with attribute AutoRegisterMethodAsDataSource
            {
                // Unlike the other branch, this one does not check
                // ExcludeMethodOnAutoRegisterAttribute; the data source attribute alone decides.
                foreach (MethodInfo methodInfo in typeToRegister.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    if (methodInfo.DeclaringType.FullName.StartsWith("System."))
                        continue;
                    if (methodInfo.ReturnType == null)
                        continue;
                    if (!methodInfo.ReturnType.IsArray || methodInfo.ReturnType.GetElementType().IsValueType)
                        continue;


                    AutoRegisterMethodAsDataSourceAttribute[] attributes =
                        (AutoRegisterMethodAsDataSourceAttribute[])methodInfo.GetCustomAttributes(typeof(AutoRegisterMethodAsDataSourceAttribute), false);

                    if (attributes.Length == 0)
                        continue;

                    // As in the other branch, a snapshot entry with the same method name is kept
                    // as is, and no name or category from the attribute is applied to it.
                    ElementRegistration exits_1 = existing.FirstOrDefault(e => e.MethodName == methodInfo.Name);
                    if (exits_1 != null)
                    {
                        exists.Add(exits_1);
                        continue;
                    }

                    string name;
                    // A null name, as left by the category-only constructor, or an empty name
                    // falls back to a name split from the method name.
                    if (string.IsNullOrEmpty(attributes[0].Name))
                    {
                        name = StringUtils.SplitCamelCaseString(methodInfo.Name);
                    }
                    else
                    {
                        name = attributes[0].Name;
                    }

                    string temp = name;
                    int i = 1;
                    while (processedNames.Contains(temp))
                    {
                        temp = name + i++;
                    }
                    processedNames.Add(temp);
                    name = temp;

                    string categoryPath;
                    // A method-level category replaces the class folder for this method only;
                    // empty parts are filtered the same way as the class categories.
                    if (ArrayUtilities.IsEmpty(attributes[0].Category))
                    {
                        categoryPath = category;
                    }
                    else
                    {
                        string[] filteredCategories = attributes[0].Category.Where(c => !string.IsNullOrEmpty(c)).ToArray();

                        categoryPath = FolderService.CreateSubPath(
                            new TorveNor.ServiceLayer.Utilities.SystemUserContext(),
                            "COMPONENTS FOLDER", string.Join("/", filteredCategories),
                            typeof(TorveNor.ServiceLayer.Utilities.ComponentsFolder).FullName
                        );
                    }

                    // The lookup uses the per-method folder, so the same name in different folders
                    // counts as a different registration.
                    ElementRegistration existing_info = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(userContext, categoryPath, name, typeToRegister.FullName, ElementType.ReportElement);
                    if (existing_info == null)
                    {
                        // save the registration along with data
                        existing_info = new ElementRegistration()
                        {
                            EntityName = name,
                            EntityFolderID = categoryPath,
                            ComponentRegistrationId = Guid.NewGuid().ToString(),
                            ElementAttribute = new[] { ElementType.ReportElement },
                            ClassName = typeToRegister.FullName,
                            MethodName = methodInfo.Name
                        };

                        ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, existing_info, CreateInvokeDataSource(methodInfo));
                    }
                    else
                    {
                        existing_info.MethodName = methodInfo.Name;
                        ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, existing_info, CreateInvokeDataSource(methodInfo));
                        exists.AddRange(existing.Where(e => e.ComponentRegistrationId == existing_info.ComponentRegistrationId));
                    }

                    TypeUtilities.RegisterTypesForMethod(methodInfo);

                    if (this.OldCategory != null && this.OldCategory.Length > 0)
                    {
                        BaseAutoRegisterElementAttribute.RemoveIfExists(this.OldCategory, name);
                    }
                }
            }

            // Deletes registrations for this type whose method no longer exists or no longer
            // qualifies, for example after its data source attribute was removed.
            Array.ForEach(existing.Where(e => !exists.Contains(e)).ToArray(), toD => toD.Delete());
        }

        /// <summary>
        /// Wraps the method in an InvokeMethodReportDataSource and writes it to bytes with
        /// WritableHelper; the bytes are stored as the registration's configuration data.
        /// </summary>
        private byte[] CreateInvokeDataSource(MethodInfo i)
        {
            InvokeMethodReportDataSource rds = new InvokeMethodReportDataSource(i);
            byte[] newBytes = WritableHelper.Write(rds);
            return newBytes;

        }
    }
    /// <summary>
    /// An attribute to mark a method of a type as an report data source so the auto
    /// register attribute will pick than when registering the class.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class AutoRegisterMethodAsDataSourceAttribute : System.Attribute
    {
        /// <summary>
        /// Stays null when the category-only constructor is used.
        /// </summary>
        private string name;
        /// <summary>
        /// Path parts below the components folder; empty strings are skipped when the path is
        /// built.
        /// </summary>
        private string[] category;

        public AutoRegisterMethodAsDataSourceAttribute(string[] category)
        {
            this.category = category;
        }

        public AutoRegisterMethodAsDataSourceAttribute(string name, string[] category)
        {
            this.name = name;
            this.category = category;
        }


        #region Auto-property handling

        public string Name
        {
            get { return this.name; }
        }

        public string[] Category
        {
            get { return this.category; }
        }

        #endregion
    }
}
