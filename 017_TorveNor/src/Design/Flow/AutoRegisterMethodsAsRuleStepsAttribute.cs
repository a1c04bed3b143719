using  System.Collections.Generic;
using  System.Linq;
using  TorveNor.Data.ORMapper;
using  TorveNor.Design.ConfigurationStorage;
using  TorveNor.Design.ConfigurationStorage.Attributes;
using  TorveNor.Design.Flow.Mapping;
using  TorveNor.Design.Flow.CoreRuleSteps;
using  TorveNor.ServiceLayer.Services.Folder;
using  System.Reflection;
using  TorveNor.Utilities;
using  System;
using  TorveNor.ServiceLayer;
using  TorveNor.ServiceLayer.Utilities;
using  TorveNor.ServiceLayer.Services;
using  TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An attribute that can be applied to a class to automatically register its methods as IRuleSteps when all assemblies are loaded.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AutoRegisterMethodsAsRuleStepsAttribute : AutoRegisterElementAttribute, IRegisterElementAttribute
    {
        /// <summary>
        /// Shared across all instances and all registered types.
        /// </summary>
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        private static Log log = new Log("AutoRegisterMethodsAsRuleStepsAttribute");

        /// <summary>
        /// Indicates whether this attribute should register all methods of the class. By default this is off.
        /// Otherwise, methods need to have an {AutoRegisterMethodAsRuleStep} attribute on them to register them.
        /// </summary>
        public bool AutoRegisterAllMethods { get; private set; }

        /// <summary>
        /// The list of categories path to be registered in.  Each category path is in the format of "/Top/Next/Next".
        /// </summary>
        public string[] Categories { get; private set; }

        /// <summary>
        /// Creates a new AutoRegisterMethodsAsRuleStepsAttribute without automatically registering the IRuleStep methods.
        /// </summary>
        public AutoRegisterMethodsAsRuleStepsAttribute()
        {
        }

        /// <summary>
        /// Creates a new AutoRegisterMethodsAsRuleStepsAttribute.
        /// </summary>
        /// <param name="autoRegisterAllMethods">Indicate whether this attribute should register all methods of the class.</param>
        /// <param name="categories">The list of categories paths to register in. Each category path is in the format of "/Top/Next/Next".</param>
        public AutoRegisterMethodsAsRuleStepsAttribute(bool autoRegisterAllMethods, params string[] categories)
        {
            // Categories may be null when the attribute is written with only the flag; DoRegister
            // treats that as an empty list.
            this.AutoRegisterAllMethods = autoRegisterAllMethods;
            this.Categories = categories;
        }

        /// <summary>
        /// Registers methods of a given class as rule steps.
        /// </summary>
        /// <param name="userContext">The user context under which to perform the work.</param>
        /// <param name="typeToRegister">The type whose methods are registered.</param>
        public void DoRegister(AbstractUserContext userContext, Type typeToRegister)
        {
            // Types that are themselves rule steps are rejected, since registering their methods
            // as steps would duplicate them.
            if (typeof(IRuleStep).IsAssignableFrom(typeToRegister))
            {
                throw new LoggedException("Cannot register methods of an IRuleStep as rule steps. (you probably meant to use the AutoRegisterRuleStep attribute)");
            }
            
            // Snapshot of the current rule step registrations for this class; any not matched
            // again during the scan are deleted at the end.
            ElementRegistration[] existing = EntityCache<ElementRegistration>.GetCache().AllEntities.Where(e =>
            e.ElementAttribute.Contains(ElementType.RuleStep) && e.ClassName == typeToRegister.FullName).ToArray();
            var exists = new List<ElementRegistration>();

            // DeclaredOnly keeps inherited methods, including those of object, out of the scan.
            foreach (MethodInfo m in typeToRegister.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // method must return a bool, take parameters and have no 'Out' parameters
                if (m.ReturnType != typeof(bool) || (m.GetParameters() ?? new ParameterInfo[0]).Length == 0 || (m.GetParameters() ?? new ParameterInfo[0]).Any(p => p.IsOut)) continue;

                // ignore method if it has exclude attribute
                object[] excludeAttributes = m.GetCustomAttributes(typeof(ExcludeMethodOnAutoRegisterAttribute), true);
                if (excludeAttributes != null && excludeAttributes.Length > 0)
                {
                    continue;
                }

                // A method attribute with an empty name counts as absent here, so it registers
                // only when AutoRegisterAllMethods is set.
                var methodAttributes = (AutoRegisterMethodAsRuleStepAttribute[])m.GetCustomAttributes(typeof(AutoRegisterMethodAsRuleStepAttribute), false);

                string name;
                if (methodAttributes.Length == 0 || string.IsNullOrEmpty(methodAttributes[0].Name))
                {
                    if (!this.AutoRegisterAllMethods)
                        continue;
                    // The display name comes from the method name split at case changes.
                    name = StringUtils.SplitCamelCaseString(m.Name);
                }
                else
                {
                    name = methodAttributes[0].Name;
                }

                if (!string.IsNullOrEmpty(name))
                {
                    // register the method with the configuration service.
                    IEnumerable<string> categories = Categories ?? new string[0];
                    // A non-empty method category overrides the class categories.
                    if (methodAttributes.Length > 0 && methodAttributes[0].Category.IsNotEmpty())
                    {
                        categories = methodAttributes[0].Category;
                    }
                    if (categories == null || categories.Count() == 0)
                    {
                        categories = Categories ?? new string[0];
                    }
                    string category = string.Join("/", categories);
                    // An empty category stops the whole registration for this type, not just this
                    // method, and the final cleanup is skipped too.
                    if (string.IsNullOrEmpty(category))
                    {
                        log.Warn("Empty category found in BaseAutoRegisterElementStepAttribute on type '{0}'", typeToRegister);
                        return;
                    }
                    // Creates any missing folders under the components folder; for example "Text"
                    // and "Format" give the path Text/Format.
                    string folderPath = FolderService.CreateSubPath(new SystemUserContext(), "COMPONENTS FOLDER", category, typeof(ComponentsFolder).FullName);
                    var existingInfo = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(
                        userContext, folderPath, name, typeToRegister.FullName, ElementType.RuleStep);
                    // Lookup is by folder, display name and class, so renaming a method or moving
                    // its category creates a new registration and leaves the old one for cleanup.
                    if (existingInfo == null)
                    {
                        // create a new method rule step to get the anchor data
                        var methodRuleStep = new InvokeMethodRuleStep(typeToRegister, m, name);

                        // set start rule step settings
                        var rule = new ElementRegistration
                        {
                            EntityName = name,
                            ClassName = typeToRegister.FullName,
                            MethodName = m.Name,
                            ElementAttribute = new[] { ElementType.Sync, ElementType.RuleStep },
                            EntityFolderID = folderPath,
                            ComponentRegistrationId = Guid.NewGuid().ToString(),
                            InputData = new[] { methodRuleStep.AnchorData }
                        };

                        // save rule step setting along with data
                        ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, rule, ObjectGraphSerializer.Serialize(methodRuleStep));
                    }
                    else
                    {
                        // Matched registrations are kept; only those never matched are deleted
                        // below.
                        exists.Add(existingInfo);
                    }

                    TypeUtilities.RegisterTypesForMethod(m);

                    // Removes any entry left under a previous category so the step does not appear
                    // twice.
                    if (OldCategory != null && OldCategory.Length != 0)
                    {
                        BaseAutoRegisterElementAttribute.RemoveIfExists(OldCategory, name);
                    }
                }
            }
			// Deletes registrations for this class that were not found again in this scan, such as
			// removed or renamed methods.
			Array.ForEach(existing.Where(e =>!exists.Contains(e)).ToArray(), toD => toD.Delete());
        }

    }
}
