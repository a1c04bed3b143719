/*
 * Defines the actions, categories and factories that supply the "new registration" lists for a
 * folder, along with a static helper that turns a chosen item into a new element. The category
 * classes ask FolderService for the folder's MVC actions and group them into
 * ActionBasedRegistrationFactory instances. FavoriteRegistrationFactory merges the items of every
 * other factory in its category and keeps only those marked as favorites. CreateRegistrationHelper
 * reads the prefix of an item id to decide whether to create the element from a behavior type,
 * from a template or from defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Action that creates a TextMerge Cells element. Each of its three constructors calls
    /// CreateHandlers, so every instance gets the same client handler name whichever constructor
    /// built it.
    /// </summary>
    [DataContract]
    public sealed class CreateCellsMergeAction : CreateElementWithBehaviorAction
    {
        /// <summary>
        /// Exposes the inherited BehaviorType under its own data member name, so the serialized
        /// contract carries the behavior type through this property.
        /// </summary>
        [DataMember]
        public string CellsMergeBehaviourType
        {
            get => BehaviorType;
            set => BehaviorType = value;
        }

        public CreateCellsMergeAction()
            : base("Create Cells", "Creates cells", "Other", "New TextMerge: Cells")
        {
            DisplayType = ActionDisplayType.Secondary;
            SubCategory = "Text Merge";
            RefreshScope = ActionRefreshScope.TreeAndOwningFolder;
            CreateHandlers();
        }

        private void CreateHandlers()
        {
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateCellsMergeActionHandler");
        }

        /// <summary>
        /// Copy variant: it reuses the "Create Cells" action with a preselected template. Unlike
        /// the parameterless constructor, it leaves DisplayType, SubCategory and RefreshScope as
        /// they are.
        /// </summary>
        public CreateCellsMergeAction(string preselectedTemplateId)
            : base("Copy TextMerge", "Creates a copy of the selected TextMerge", "Edit", "Copy TextMerge")
        {
            PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        public CreateCellsMergeAction(string name, string description, string category, string createDialogTitle, string templateId, string behaviorType)
            : base(name, description, category, createDialogTitle)
        {
            PreselectedTemplateId = templateId;
            BehaviorType = behaviorType;
            CreateHandlers();
        }
    }

    /// <summary>
    /// Category that lists the folder's MVC actions in one action category, with one factory for
    /// each subcategory.
    /// </summary>
    public class ActionBasedRegistrationCategory : INewRegistrationCategory
    {
        public string Name { get; }

        private readonly string actionCategory;

        public ActionBasedRegistrationCategory(string name, string actionCategory)
        {
            Name = name;
            this.actionCategory = actionCategory;
        }

        public INewRegistrationFactory[] GetRegistrationFactories(AbstractUserContext userContext, string folderId)
        {
            // Actions whose SubCategory is null or whitespace are grouped and then dropped, so
            // they never appear. For example, two "Other" actions with subcategory "Text Merge"
            // become a single "Text Merge" factory holding both actions.
            return FolderService.Instance.GetActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Mvc }, typeof(Folder.Folder).FullName, folderId)
                .ToArray()
                .Where(x => x.Category == actionCategory)
                .GroupBy(x => x.SubCategory)
                .Where(x => !string.IsNullOrWhiteSpace(x.Key))
                .Select(g => new ActionBasedRegistrationFactory(g.Key, g.ToArray()))
                .Cast<INewRegistrationFactory>()
                .ToArray();
        }
    }
    /// <summary>
    /// Factory that wraps a fixed set of actions. Each action becomes one item that carries the
    /// factory's name.
    /// </summary>
    public class ActionBasedRegistrationFactory : INewRegistrationFactory
    {
        public string Name { get; }
        public string NewEntityName { get; }

        private readonly BaseActionType[] actions;

        public ActionBasedRegistrationFactory(string name, BaseActionType[] actions)
        {
            Name = name;
            NewEntityName = "n/a";
            this.actions = actions;
        }

        public NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId)
        {
            return actions.Select(a => new NewRegistrationItem(Name, a))
                .ToArray();
        }

        public NewRegistrationResult CreateRegistration(AbstractUserContext userContext, string folderId, string itemId, string providedName)
        {
            // Always throws. Items from this factory are not created through this server path.
            throw new NotSupportedException("This should have been handled on client side.");
        }

        /// <summary>
        /// folderId is ignored here. The result depends only on whether the constructor received
        /// any actions.
        /// </summary>
        public bool HasItems(string folderId)
        {
            return actions.Any();
        }
    }

    [DataContract]
    public class CreateNewRegistrationAction : CreateElementAction
    {
        public CreateNewRegistrationAction(ElementType elementType, Folder.Folder folder)
            : this(elementType.ToString(), folder) { }

        /// <summary>
        /// The gallery order for actionKey sets where this action sorts. The branch below can push
        /// it behind the regular create actions.
        /// </summary>
        public CreateNewRegistrationAction(string actionKey, Folder.Folder folder, string name = null, string description = null)
            : base($"Create {actionKey.Capitalize()}", name ?? $"Creates a new {actionKey.ToLower()}...", null, description ?? $"Create {actionKey.Capitalize()}")
        {
            ActionKey = actionKey;
            MvcActionHandler = new MvcActionHandler("CreateNewRegistrationActionHandler", true);
            DisplayType = ActionDisplayType.Primary;

            // When the folder has a default design pattern and does not require creation from
            // patterns only, the plain create action moves to "Create Other". For example, a
            // gallery order of 5 becomes 1004, and a key of "form" gives the name "Form".
            if (Design.Flow.DesignPatternUtils.HasAnyDefaultPattern(folder) && !Design.Flow.DesignPatternUtils.AllowToCreateFromPatternOnly(folder))
            {
                Category = "Create Other";
                Order = CreateRegistration.GalleryConstants.GetCreateActionOrder(actionKey) + 999;
                Name = $"{actionKey.Capitalize()}";
            }
            else
            {
                Order = CreateRegistration.GalleryConstants.GetCreateActionOrder(actionKey);
            }
        }

        [DataMember]
        public string ActionKey { get; set; }
    }

    internal class CreateRegistrationHelper
    {
        internal static string GetNewRegistrationTypeName(ElementType elementType)
        {
            return StringUtils.SplitCamelCaseString(elementType.ToString());
        }

        /// <summary>
        /// With no filterBehavior, every user-settable behavior is kept. Each behavior's group key
        /// is the Category of an instance of its type, optionally passed through categoryNameFunc.
        /// </summary>
        internal static IEnumerable<IGrouping<string, Folder.TypeDisplayItem>> GetBehaviorsGroupedByCategories(ElementType elementType, Func<string, string> categoryNameFunc = null, Func<Type, bool> filterBehavior = null)
        {
            return Design.BehaviorHelper
                .GetUserSettableBehaviorsList(elementType)
                .Where(item => filterBehavior?.Invoke(item.Type) ?? true)
                .GroupBy(tdi =>
                {
                    var category = tdi.Type.InvokeInstanceFunc<IDesignerBehavior, string>(instance => instance.Category);
                    if (categoryNameFunc == null)
                        return category;

                    return categoryNameFunc(category);
                });
        }

        /// <summary>
        /// itemId must not be null. A recognized prefix ("behavior:", "template:" or the exact
        /// "default:&lt;elementType&gt;") selects how the element is created. Any other id leaves
        /// id null, and null is returned.
        /// </summary>
        internal static NewRegistrationResult CreateRegistration(ElementType elementType, string folderId, string itemId, string providedName)
        {
            AbstractUserContext requestContext = UserContextHolder.GetCurrent();

            string id = null;
            if (itemId.StartsWith("behavior:"))
            {
                // Takes the full type name after the prefix, for example "behavior:A.B.C" gives
                // "A.B.C". If no type matches, the method returns null without creating anything.
                var selectedBehaviorType = TypeUtilities.FindTypeByFullName(itemId.Substring("behavior:".Length));
                if (selectedBehaviorType == null)
                    return null;

                id = ElementRegistrationUtils.CreateWithConfigurationData(folderId, providedName, null,
                    elementType, selectedBehaviorType.FullName, null, null, null)
                    .ComponentRegistrationId;
            }
            else if (itemId.StartsWith("template:"))
            {
                string templateId = itemId.Substring("template:".Length);
                // A template-based element takes the template's stored behavior type, so the copy
                // keeps the template's behavior.
                string behaviorType = ConfigurationStorageService.GetInternal(requestContext, templateId)
                    .BehaviorType;
                id = ConfigurationStorageService.Instance.CreateElement(requestContext, folderId, providedName, templateId,
                    elementType, behaviorType, null);
            }
            else if (itemId == $"default:{elementType}")
            {
                id = ConfigurationStorageService.Instance.CreateElement(requestContext, folderId, providedName, null,
                    elementType, null, null);
            }

            // Returns a result only when the creation path gave back a non-blank id.
            if (!string.IsNullOrWhiteSpace(id))
{
                return new NewRegistrationResult(elementType, id);
            }

            return null;
        }

        /// <summary>
        /// Only the name is checked. A name that is null, empty or whitespace gives one Fatal
        /// issue, and any other name gives an empty array.
        /// </summary>
        internal static ValidationIssue[] GetValidationIssues(string elementName, object source = null)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrWhiteSpace(elementName))
            {
                issues.Add(new ValidationIssue(source, "Name cannot be empty", null, BreakLevel.Fatal));
            }

            return issues.ToArray();
        }

        internal static NewRegistrationItem[] GetRegistrationItems(string folderId, ElementType elementType, Type behaviorType)
        {
            // When a behavior type is already fixed, the helper skips the factory and returns one
            // item whose id comes from SuggestNewName, based on the element type's name.
            if (behaviorType != null)
            {
                var idToAssign = ElementRegistrationUtils.SuggestNewName(elementType, folderId, elementType.ToString());
                return new[] { new NewRegistrationItem(elementType.ToString(), elementType, behaviorType, idToAssign) };
            }

            bool hasBehaviors = Design.BehaviorHelper.GetUserSettableBehaviorsList(elementType).Any();

            // ForceDefault is set when the element type has no user-settable behaviors, so the
            // simple factory is told to offer only its default item.
            return new SimpleRegistrationFactory(elementType.ToString(), elementType)
            {
                ForceDefault = !hasBehaviors
            }.GetRegistrationItems(UserContextHolder.GetCurrent(), folderId);
        }
    }


    /// <summary>
    /// Provides registration factory for Favorites category in NewRegistrationFactories.
    /// </summary>
    public class FavoriteRegistrationFactory : INewRegistrationFactory
    {
        /// <summary>
        /// The category this factory belongs to. It is used to look up and call its sibling
        /// factories through NewRegistrationFactories.
        /// </summary>
        public readonly string CategoryName;
        public string Name => "Favorites";
        public string NewEntityName { get; set; }

        public FavoriteRegistrationFactory(string categoryName)
        {
            CategoryName = categoryName;
            // Splits the camel-case category name and capitalizes it, for example "dataSource"
            // gives "Data source" if Capitalize only raises the first letter.
            NewEntityName = StringUtils.SplitCamelCaseString(categoryName).Capitalize();
        }

        public NewRegistrationResult CreateRegistration(AbstractUserContext userContext, string folderId, string itemId, string providedName)
        {
            var factoryName = GetFactoryNameForNewRegistration(userContext, folderId, itemId);
            return NewRegistrationFactories.CreateNewRegistration(userContext, folderId, CategoryName, factoryName, itemId, providedName);
        }

        public NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId)
        {
            // Collects items from every sibling factory and removes duplicates by Id before
            // keeping only the favorites. The FactoryName of each kept item is then overwritten
            // with "Favorites".
            var items = GetAllFactories(userContext, folderId)
                .SelectMany(factoryName => NewRegistrationFactories
                .GetRegistrationItems(userContext, folderId, CategoryName, factoryName))
                .Distinct(item => item.Id)
                .Where(item => item.IsFavorite)
                .ToArray();
            foreach (var item in items)
            {
                item.FactoryName = Name;
            }
            return items;
        }

        public bool HasItems(string folderId)
        {
            // Builds the full favorites list using the current user context, so this check costs
            // as much as listing the items.
            return GetRegistrationItems(UserContextHolder.GetCurrent(), folderId).Any();
        }

        /// <summary>
        /// Finds the first sibling factory, in GetAllFactories order, that lists this id as a
        /// favorite. If none does, it returns null, and that null is passed on to
        /// CreateNewRegistration.
        /// </summary>
        private string GetFactoryNameForNewRegistration(AbstractUserContext userContext, string folderId, string newRegistrationId)
        {
            foreach (var factoryName in GetAllFactories(userContext, folderId))
            {
                var item = NewRegistrationFactories
                .GetRegistrationItems(userContext, folderId, CategoryName, factoryName)
                .FirstOrDefault(item => item.IsFavorite && item.Id == newRegistrationId);

                if (item != null)
                {
                    return factoryName;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all other factories present in NewRegistrationFactories.
        /// </summary>
        private string[] GetAllFactories(AbstractUserContext userContext, string folderId)
        {
            // Leaves out this factory by its own name, so collecting items or creating
            // registrations does not call back into Favorites.
            return NewRegistrationFactories.GetFactoriesNames(userContext, folderId, CategoryName)
                .Where(factoryName => factoryName != Name).ToArray();
        }
    }
    public class FilteredActionCategory : INewRegistrationCategory
    {
        public string Name { get; }
        /// <summary>
        /// Maps an action to the name of its factory. A null or whitespace result excludes the
        /// action.
        /// </summary>
        private readonly Func<BaseActionType, string> filter;

        public FilteredActionCategory(string name, Func<BaseActionType, string> filter)
        {
            Name = name;
            this.filter = filter;
        }

        public INewRegistrationFactory[] GetRegistrationFactories(AbstractUserContext userContext, string folderId)
        {
            // Unlike ActionBasedRegistrationCategory, this applies no category check. Grouping
            // rests only on the filter, and each non-blank key becomes one factory.
            return FolderService.Instance.GetActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Mvc }, typeof(Folder.Folder).FullName, folderId)
                .GroupBy(x => filter.Invoke(x))
                .Where(x => !string.IsNullOrWhiteSpace(x.Key))
                .Select(g => new ActionBasedRegistrationFactory(g.Key, g.ToArray()))
                .Cast<INewRegistrationFactory>()
                .ToArray();
        }
    }
}
