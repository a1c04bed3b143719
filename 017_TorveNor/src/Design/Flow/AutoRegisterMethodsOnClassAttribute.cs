using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using ArrayUtilities = TorveNor.Utilities.ArrayUtilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This indicates that if the associated class is registered, the methods of that class may also be
    /// registered as IInvokeMethod step types. Specify 'false' for AutoRegisterMethods to only
    /// include methods that are marked with the AutoRegisterMethodAttribute, or specify 'true' to
    /// include all publicly accessible methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterMethodsOnClassAttribute : AutoRegisterElementAttribute, IRegisterElementAttribute
    {
        /// <summary>
        /// Indicate whether the methods should all be automatically registered, 
        /// or only those that are marked with an AutoRegisterMethodAttribute.
        /// </summary>
        private bool autoRegisterMethods;

        /// <summary>
        /// Set this to true to make this work on agents.
        /// </summary>
        public bool RegisterForAgents { get; set; }

        /// <summary>
        /// Specifies the category in the folder structure in which the methods of this class should be registered as IInvokeMethod step types.
        /// If no category is specified, it will register in the components folder. If multiple categories are specified, it will interpret them as a subpath.
        /// </summary>
        private string[] categories;
        
        /// <inheritdoc />
        public void DoRegister(AbstractUserContext userContext, Type typeToRegister)
        {
            // Methods of a step type are never exposed as separate steps; such classes are
            // expected to carry the step attribute instead, so this stops before anything is
            // written.
            if (typeof(IStep).IsAssignableFrom(typeToRegister))
            {
                throw new LoggedException("Cannot register methods of an IStep as flow steps. (you probably meant to use the AutoRegisterStep attribute)");
            }

            // With no categories the steps go straight into the components folder. Otherwise empty
            // entries are dropped and the rest joined as a subpath, so { "Math", "", "Int" }
            // becomes "Math/Int" under the components folder.
            var categoryPath = string.Join("/", (Categories ?? new string[0]).Where(c => !string.IsNullOrEmpty(c)).ToArray());
            var globalCategoryPath = string.IsNullOrEmpty(categoryPath) ? "COMPONENTS FOLDER" : FolderService.CreateSubPath(new SystemUserContext(), "COMPONENTS FOLDER", categoryPath, typeof(ComponentsFolder).FullName);

            // Snapshot of every flow-element registration already stored for this class, taken
            // before any create or update. Anything in it that is not matched again below is
            // deleted at the end.
            var existingRegisteredSteps = EntityCache<ElementRegistration>.GetCache().AllEntities
                .Where(e => e.ElementAttribute.Contains(ElementType.FlowElement) && e.ClassName == typeToRegister.FullName).ToArray();

            var exists = new List<ElementRegistration>();
            var methods = new List<MethodInfo>();
            var methodNames = new List<string>();

            // When true every public instance and static method is a candidate, inherited ones
            // included. When false only methods carrying AutoRegisterMethodAttribute are kept.
            if (this.AutoRegisterMethods)
            {
                methods.AddRange(typeToRegister.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public));
            }
            else
            {
                methods.AddRange(typeToRegister.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public).Where(m => m.GetCustomAttribute<AutoRegisterMethodAttribute>() != null));
            }

            foreach (var method in methods)
            {
                // The exclusion attribute wins over both selection modes, so a method can opt out
                // even when all methods are registered.
                var excludes = method.GetCustomAttributes(typeof(ExcludeMethodOnAutoRegisterAttribute), true);
                if (excludes != null && excludes.Length > 0)
                {
                    continue;
                }

                // Skips methods inherited from framework base types such as ToString, GetHashCode
                // and GetType, which the public-method scan would otherwise pick up.
                if (method.DeclaringType.FullName.StartsWith("System."))
                {
                    continue;
                }

                var autoReg = (AutoRegisterMethodAttribute[])method.GetCustomAttributes(typeof(AutoRegisterMethodAttribute), false);

                // The inherit flag is true here, so a matrix-rule marker on an overridden base
                // method also applies.
                var forMatrixRule = ArrayUtilities.IsNotEmpty(method.GetCustomAttributes(typeof(AutoRegisterMethodForMatrixRuleAttribute), true));

                // An explicit attribute name is used as given. Otherwise the method name is split
                // at camel-case boundaries, for example "AddNumbers" to "Add Numbers".
                var stepName = autoReg.Length == 0 || string.IsNullOrEmpty(autoReg[0].Name) ? StringUtils.SplitCamelCaseString(method.Name, false) : autoReg[0].Name;

                // Handle duplicate names by choosing a new, unique one
                
                // exclude multiple methods with the same name
                var baseName = stepName;
                // Overloads share a name, so later ones get a counter suffix: three "Add" methods
                // become "Add", "Add1" and "Add2". The suffix depends on reflection order, so
                // which overload gets which name is not fixed.
                var nameCt = 1;
                while (methodNames.Contains(stepName))
                {
                    stepName = baseName + (nameCt++);
                }
                // The name is reserved before the validity check, so a rejected overload still
                // uses up its name and suffix.
                methodNames.Add(stepName);

                if (!ConfigurationStorageService.acceptMethod(method))
                {
                    log.Debug("Method {0} could not be registered as a step because it did not pass all of the validity checks.", method.Name);
                    continue;
                }

                // A step is matched by folder, name and class. Renaming a method or changing its
                // category therefore creates a new step, and the old one is removed by the cleanup
                // at the end.
                var pre = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(userContext, globalCategoryPath, stepName, typeToRegister.FullName, ElementType.FlowElement);
                // The embedded-element marker on the class enables agent registration even when
                // RegisterForAgents is false.
                var registerForAgents = typeToRegister.GetCustomAttribute<EmbeddedElementAttribute>() != null || RegisterForAgents;

                if (pre == null)
                {
                    ConfigurationStorageService.CreateInvokeMethodStep(stepName, typeToRegister, method, registerForAgents, globalCategoryPath, forMatrixRule);
                }
                // Otherwise, a step already exists in this folder and name.  Simply update its data.
                else
                {
                    // Only matched registrations are recorded here. Newly created ones are not in
                    // the earlier snapshot, so they cannot be deleted by the cleanup.
                    exists.Add(pre);
                    // no need to re-apply the data to the elements because 
                    // only the typeReference determines data and that never changes
                    // UNLESS there are serious changes to the interfaces.. 
                    ConfigurationStorageService.UpdateInvokeMethodStep(pre.ComponentRegistrationId, typeToRegister, method, registerForAgents, forMatrixRule);
                }

                TypeUtilities.RegisterTypesForMethod(method);

                if (OldCategory != null && OldCategory.Length > 0)
                {
                    // make sure the step isn't in the old location
                    BaseAutoRegisterElementAttribute.RemoveIfExists(OldCategory, stepName);
                }
            }
			// Deletes registrations of this class that no longer match any method, for example a
			// removed method or one now excluded or rejected by the validity check.
			Array.ForEach(existingRegisteredSteps.Where(e => !exists.Contains(e)).ToArray(), toD => toD.Delete());
        }
        
        /// <summary>
        /// Logging.
        /// </summary>
        private static Log log = new Log("JaltaTec");

        
        /// <summary>
        /// Specifies whether the methods on the class should be all exposed as IInvokeMethod step types of those methods.
        /// </summary>
        public AutoRegisterMethodsOnClassAttribute() : base()
        {
            // Agent registration is opt-in; this constructor leaves the method flag false and the
            // categories null.
            this.RegisterForAgents = false;
        }

        /// <summary>
        /// Specifies whether the methods on the class should be all exposed as IInvokeMethod step types of those methods.
        /// </summary>
        /// <param name="autoRegisterMethods">Specifies whether all methods should be registered as steps, or only those that are marked with the AutoRegisterMethod attribute.</param>
        /// <param name="categories">The category in which the step types should be registered, in a available to the 'Steps' palette in the Rule Editor.</param>
        /// 
        public AutoRegisterMethodsOnClassAttribute(bool autoRegisterMethods, params string[] categories) : this()
        {
            this.autoRegisterMethods = autoRegisterMethods;
            this.categories = categories;
        }
        /// <summary>
        /// Indicates whether the methods on the class should be all exposed as IInvokeMethod step types of those methods.
        /// </summary>
        public bool AutoRegisterMethods
        {
            get { return autoRegisterMethods; }
        }

        /// <summary>
        /// Specifies the category in the folder structure in which the methods of this class should be registered as IInvokeMethod step types.
        /// If no category is specified, it will register in the components folder. If multiple categories are specified, it will interpret them as a subpath.
        /// </summary>
        public string[] Categories
        {
            get { return categories; }
        }
    }
}
