using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Attribute used to indicate a class should be auto-registered as a rule that uses an anchor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AutoRegisterRuleStepAttribute : AutoRegisterElementAttribute, IRegisterElementAttribute
    {
        /// <summary>
        /// The name, categories and anchor type are set once by the constructor, which rejects
        /// empty values. DoRegister still re-checks name and categories before using them.
        /// </summary>
        private string _name;
        /// <summary>
        /// Gets or sets the name of the type to be registered.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        private string[] _categories;
        /// <summary>
        /// Gets or sets category of in which the step will be registered.
        /// </summary>
        public string[] Categories
        {
            get { return _categories; }
            private set { _categories = value; }
        }


        private Type _anchorType;
        /// <summary>
        /// Type of anchor step supporting.
        /// </summary>
        public Type AnchorType
        {
            get { return _anchorType; }
            private set { _anchorType = value; }
        }

        private bool _anchorTypeIsList;
        /// <summary>
        /// Should the inputed anchor type be treaded as a list.
        /// </summary>
        public bool AnchorTypeIsList
        {
            get { return _anchorTypeIsList; }
            private set { _anchorTypeIsList = value; }
        }

        private Log log = new Log("AutoRegisterRuleStepAttribute");

        /// <summary>
        /// Creates a new AutoRegisterRuleStepAttribute to be used with rules that have an anchor.
        /// </summary>
        /// <param name="name">Registered name of type.</param>
        /// <param name="anchorType">Anchor type which is stepped against this rule.</param>
        /// <param name="categories">Categories to register this type with in the Rule Editor.</param>
        public AutoRegisterRuleStepAttribute(string name, Type anchorType, params string[] categories) : this(name, anchorType, false, categories) { }

        /// <summary>
        /// Creates a new AutoRegisterRuleStepAttribute to be used with rules that have an anchor.
        /// </summary>
        /// <param name="name">Registered name of type.</param>
        /// <param name="anchorType">Anchor type which is stepped against this rule.</param>
        /// <param name="anchorTypeIsList">
        /// Should the anchor type be treated as a list.
        /// 
        /// IE If input to this step is of anchorType, this field will be false,
        /// and if the input to this step is List of anchorType the field will be
        /// true;
        /// </param>
        /// <param name="categories">Categories to register this type with in the Rule Editor.</param>
        public AutoRegisterRuleStepAttribute(string name, Type anchorType, bool anchorTypeIsList, params string[] categories)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            // At least one category must be non-empty, because a rule step is never registered
            // directly in the root of the components folder.
            if (categories == null || categories.Length == 0 || categories.All((c => string.IsNullOrEmpty(c))))
            {
                throw new ArgumentNullException("categories");
            }
            if (anchorType == null)
            {
                throw new ArgumentNullException("anchorType");
            }
            Name = name;
            AnchorType = anchorType;
            AnchorTypeIsList = anchorTypeIsList;
            Categories = categories;
        }

        /// <inheritdoc />
        public void DoRegister(AbstractUserContext userContext, Type typeToRegister)
        {
            // These checks repeat the constructor's checks and throw a LoggedException, so a
            // failure is recorded against the type being registered.
            if (string.IsNullOrEmpty(Name))
            {
                throw new LoggedException(string.Format("Name was not specified for AutoRegisterRuleStepAttribute on type '{0}'.", typeToRegister));
            }

            if (Categories == null || Categories.Length == 0 || Categories.All(c => string.IsNullOrEmpty(c)))
            {
                throw new LoggedException(string.Format("Categories for AutoRegisterRuleStepAttribute are not specified or invalid on type '{0}'.", typeToRegister));
            }

            // validate type
            if (!typeof(IRuleStep).IsAssignableFrom(typeToRegister))
            {
                throw new LoggedException(string.Format("Type '{0}' is marked with AutoRegisterRuleStepAttribute but doesn't implement IRuleStep interface.", typeToRegister));
            }

            // Empty entries are kept in the join, so { "A", "", "B" } becomes "A//B". This differs
            // from the method registration, which filters empty entries out.
            var category = string.Join("/", Categories);
            if (string.IsNullOrEmpty(category))
            {
                log.Warn("Empty category found in BaseAutoRegisterElementStepAttribute on type '{0}'", typeToRegister);
                return;
            }
            //Create valid subpath.
            var globalCategoryPath = FolderService.CreateSubPath(new SystemUserContext(), "COMPONENTS FOLDER", category, typeof(ComponentsFolder).FullName);
            
            // The lookup is by folder, name and class, so one class can hold separate rule-step
            // registrations for each name and category it is given.
            ElementRegistration registration = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(userContext, globalCategoryPath, Name, typeToRegister.FullName, ElementType.RuleStep);
            if (registration == null)
            {
                // When no registration exists a new entity is created. In both cases every field
                // below is overwritten, so an existing one is fully refreshed.
                registration = new ElementRegistration();
            }

            
            registration.EntityName = Name;
            registration.ClassName = typeToRegister.FullName;
            registration.EntityFolderID = globalCategoryPath;

            // Embedded elements are also made available as agent rule steps.
            if (typeToRegister.GetCustomAttribute<EmbeddedElementAttribute>() != null)
            {
                registration.ElementAttribute = new[] { ElementType.RuleStep, ElementType.Sync, ElementType.AgentRuleStep };
            }
            else
            {
                registration.ElementAttribute = new[] { ElementType.RuleStep, ElementType.Sync };
            }

            // A rule step always has exactly one input, named "Anchor", of the anchor type. When
            // AnchorTypeIsList is true it is a list of that type.
            registration.InputData = new[]{
                new DataDescription(new QuameVex(this.AnchorType), "Anchor", AnchorTypeIsList, false, false)
            };

            

            // turn on if it's marked deleted
            if (registration.Deleted)
            {
                registration.Deleted = false;
                registration.DeletedBy = null;
            }

            ConfigurationStorageService.Instance.Save(userContext, registration);

            // Runs after the save, so the step exists in the new folder before any copy under the
            // old category is removed.
            if (OldCategory != null && OldCategory.Length > 0)
            {
                // make sure the step isn't in the old location
                BaseAutoRegisterElementAttribute.RemoveIfExists(OldCategory, Name);
            }
        }
    }
}
