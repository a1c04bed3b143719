/*
 * Registers a step class as a component element. DoRegister checks the name, the category and the
 * step interfaces, resolves a folder from the category path under the components root, and merges
 * element-type flags into a cached or new ElementRegistration. The record is stored only when it
 * is new or has changed. After a store, UpdateSearchContents rewrites the search text of the
 * matching entity header so the element can be found by its name and by word prefixes.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;


namespace TorveNor.Design
{
    public abstract class BaseAutoRegisterElementStepAttribute : AutoRegisterElementAttribute, IRegisterElementAttribute
    {
        private readonly Log log = new Log("Design");

        private string name;
        private string[] category;
        /// <summary>
        /// Element type that each subclass adds to its registrations, alongside the Sync or Async
        /// flag.
        /// </summary>
        public abstract ElementType TypeOfElement { get; }


        public BaseAutoRegisterElementStepAttribute(string name, params string[] category)
        {
            this.name = name;
            this.category = category;
        }

        public string Name => name;
        public string[] Category => category;

        /// <summary>
        /// Can run again for a type that is already registered: the existing record is found, only
        /// missing flags are added, and nothing is written if the record ends up unchanged.
        /// </summary>
        public void DoRegister(AbstractUserContext userContext, Type typeToRegister)
        {
            if (String.IsNullOrEmpty(this.Name))
            {
                throw new LoggedException(
                    $"Name was not specified for {nameof(BaseAutoRegisterElementStepAttribute)} on type '{typeToRegister}'");
            }

            // A type with no category is skipped before the interface check, so it need not
            // implement any step interface.
            if (this.Category.IsEmpty())
            {
                return;
            }

            if (!typeof(ISyncStep).IsAssignableFrom(typeToRegister) &&
                !typeof(IAsyncStep).IsAssignableFrom(typeToRegister) &&
                !typeof(ICatchOutcomeStep).IsAssignableFrom(typeToRegister) &&
                !typeof(IEvaluatedStep).IsAssignableFrom(typeToRegister) &&
                !typeof(IExceptionEvaluatedStep).IsAssignableFrom(typeToRegister))
            {
                throw new LoggedException(
                    $"Type '{typeToRegister}' is marked with {nameof(BaseAutoRegisterElementStepAttribute)} but doesn't implement ISyncStep nor IAsyncStep interface");
            }

            string categoryPath = String.Join("/", this.Category);
            // Categories that hold only empty strings, e.g. {""}, join to an empty path and are
            // logged and skipped, while {"Data","Text"} gives "Data/Text".
            if (String.IsNullOrEmpty(categoryPath))
            {
                log.Warn("Empty category found in {0} on type '{1}'", nameof(BaseAutoRegisterElementStepAttribute),
                    typeToRegister);
                return;
            }

            // The folder is resolved under a system context, not the caller's, and its id links
            // the registration to the category path.
            string folderId = FolderService.CreateSubPath(new SystemUserContext(), "COMPONENTS FOLDER", categoryPath,
                typeof(ComponentsFolder).FullName);

            // Matching uses class name plus folder, so one class placed under two category paths
            // gets two registrations; the cached record must also carry the FlowElement flag.
            var registration = EntityCache<ElementRegistration>.GetCache().AllEntities.FirstOrDefault(e =>
                e.ElementAttribute.Contains(ElementType.FlowElement) && e.ClassName == typeToRegister.FullName &&
                e.EntityFolderID == folderId);
            if (registration == null)
            {
                registration = new ElementRegistration();
                registration.EntityName = this.Name;
                registration.ClassName = typeToRegister.FullName;
                registration.EntityFolderID = folderId;
            }

            // Copies the stored flags, treating null as empty, so existing flags survive and only
            // new ones are appended.
            var elementAttributes = new System.Collections.Generic.List<ElementType>(registration.ElementAttribute ?? new ElementType[] { });


            // Every accepted type that does not implement ISyncStep, such as one matched only by
            // an evaluated-step interface, is flagged Async.
            bool isSync = typeof(ISyncStep).IsAssignableFrom(typeToRegister);
            if (isSync && !elementAttributes.Contains(ElementType.Sync))
            {
                elementAttributes.Add(ElementType.Sync);
            }
            else if(!isSync && !elementAttributes.Contains(ElementType.Async))
            {
                elementAttributes.Add(ElementType.Async);
            }

            if (!elementAttributes.Contains(this.TypeOfElement))
            {
                elementAttributes.Add(this.TypeOfElement);
            }

            // Like the checks above, these two adds test for an existing entry first.
            if (typeToRegister.GetCustomAttribute<EmbeddedElementAttribute>() != null && this is AutoRegisterStepAttribute
                && !elementAttributes.Contains(ElementType.AgentFlowElement))
            {
                elementAttributes.Add(ElementType.AgentFlowElement);
            }
            if (typeToRegister.GetCustomAttribute<MatrixRuleStepAttribute>() != null && this is AutoRegisterStepAttribute
                && !elementAttributes.Contains(ElementType.MatrixRuleStep))
            {
                elementAttributes.Add(ElementType.MatrixRuleStep);
            }

            registration.ElementAttribute = elementAttributes.ToArray();
            if (this is AutoRegisterStepAttribute)
            {
                var converted = this as AutoRegisterStepAttribute;
                // AnchorInputType is read through FullName, so it must be set whenever
                // AnchorDataName is.
                if (converted.AnchorDataName != null)
                {
                    registration.AnchorDataName = converted.AnchorDataName;
                    registration.AnchorDataType = converted.AnchorInputType.FullName;
                    registration.AnchorDataIsList = converted.AnchorIsList;
                }
            }

            // Unchanged records cause no store and no reindex.
            if (registration.IsDirty() || registration.IsNew())
            {
                registration.Store();
                UpdateSearchContents(registration);
            }
        }

        /// <summary>
        /// Writes nothing when no entity header shares the registration's primary key.
        /// </summary>
        internal void UpdateSearchContents(ElementRegistration registration)
        {
            ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>();
            EntityHeaderData data = orm.Fetch(registration.GetPrimaryKeyValue(false));
            if (data != null)
            {
                var contents = (new string[] { StringUtils.SplitCamelCaseString(registration.EntityName, false) })
                    .Concat(StringUtils.SplitCamelCaseString(registration.EntityName, false).Split(' ')
                        .SelectMany(word =>
                        {
                            var list = new System.Collections.Generic.List<string>();
                            // Each word adds its prefixes down to three characters, e.g. Customer
                            // gives Custome, Custom, Custo, Cust and Cus. Words of three
                            // characters or fewer add nothing, and whole words come from the first
                            // element, which is the split name itself.
                            while (word.Length > 3)
                            {
                                word = word.Substring(0, word.Length - 1);
                                list.Add(word);
                            }
                            return list.ToArray();  
                        }));
                
                data.SearchContents = string.Join(" ", contents);
                orm.Store(data, false, false, "search_contents");
            }
        }

        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

    }
}
