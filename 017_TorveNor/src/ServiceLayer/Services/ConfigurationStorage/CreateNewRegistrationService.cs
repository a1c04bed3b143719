using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ComponentData;
using TorveNor.Design.Properties;
using Types = System.Type;
using static TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType;


namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Info about one "new" registration in <see cref="CreateNewRegistrationService.GetRegistrationsByCategory"/> response.
    /// </summary>
    [DataContract]
    public class NewRegistrationItem
    {
        /// <summary>
        /// Unique ID of the registration; prefixed with "template:", "behavior:" or "default:"
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// "behavior", "template" or "default"
        /// </summary>
        [DataMember]
        public string Kind { get; set; }
        /// <summary>
        /// The display name e.g "New Database"
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The suggested new name for the registration to be created, depending on its type and the parent folder
        /// </summary>
        [DataMember]
        public string SuggestedName { get; set; }
        /// <summary>
        /// Either a <see cref="ElementType"/>, or null for an Action item.
        /// </summary>
        [DataMember]
        public ElementType? ElementType { get; set; }

        /// <summary>
        /// The icon to be displayed for this item.
        /// </summary>
        [DataMember]
        public ImageInfo Icon { get; set; }

        /// <summary>
        /// For internal use; action can be used by <see cref="CreateNewRegistrationService"/>.
        /// </summary>
        [DataMember]
        public ActionHeader Action { get; set; }
        /// <summary>
        /// Determines whether this item is favourite and should be grouped accordingly.
        /// </summary>
        [DataMember]
        public bool IsFavorite { get; set; }
        /// <summary>
        /// The description text e.g "Creates a new rule using drag and drop functions"
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Explicit category by which this item should be grouped in the "New..." menu.
        /// </summary>
        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string FactoryName { get; set; }

        [DataMember]
        public int Order { get; set; }

        public NewRegistrationItem()
        {

        }

        public NewRegistrationItem(string factoryName, ElementType elementType, string folderId)
        {
            // Sorts default items ahead of behaviours (which use their DisplayOrder) and templates
            // (int.MaxValue), because int.MinValue is the lowest possible Order.
            Order = int.MinValue;
            ElementType = elementType;
            CategoryName = factoryName;
            FactoryName = factoryName;
            Id = $"default:{elementType}";
            Kind = "default";
            Name = CreateRegistrationHelper.GetNewRegistrationTypeName(elementType);
            SuggestedName = ElementRegistrationUtils.SuggestNewName(elementType, folderId);
            Icon = elementType.GetIcon();
            // Favourites are looked up by the full prefixed Id, such as "default:Flow", so
            // changing the Id format loses existing favourites.
            IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.NewRegistrationTemplate, Id);
            Description = ElementTypeExtensions.GetDescription(elementType);
        }

        internal NewRegistrationItem(string factoryName, ElementType elementType, Types type, string folderId)
        {
            var baseEntityName = type.InvokeInstanceFunc<IDesignerBehavior, string>(i => i.BaseEntityName);
            // Form behaviours report their own basic element type. Every other behaviour keeps the
            // element type of the factory.
            if (typeof(IFormBehavior).IsAssignableFrom(type))
            {
                ElementType = type.InvokeInstanceFunc<IFormBehavior, ElementType>(i => i.BasicElementType);
            }
            else
            {
                ElementType = elementType;
            }
            Order = type.InvokeInstanceFunc<IDesignerBehavior, int>(i => i.DisplayOrder);
            // This uses the factory's elementType and not the ElementType set above, so a form
            // behaviour's suggested name is based on the factory type.
            SuggestedName = ElementRegistrationUtils.SuggestNewName(elementType,folderId, baseEntityName);
            CategoryName = factoryName;
            FactoryName = factoryName;
            // CreateRegistration reads the text after "behavior:" back as the type's FullName, so
            // both places must use the same format.
            Id = $"behavior:{type.FullName}";
            Kind = "behavior";
            Name = type.InvokeInstanceFunc<IDesignerBehavior, string>(i => i.Name);
            Icon = ElementRegistrationUtils.GetBehaviorIcon(type);
            IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.NewRegistrationTemplate, Id);
            Description = type.InvokeInstanceFunc<IDesignerBehavior, string>(i => i.GetDescription());
        }

        public NewRegistrationItem(string factoryName, BaseActionType action)
        {
            CategoryName = factoryName;
            FactoryName = factoryName;
            Id = action.ActionUniqueName;
            Description = action.Description;
            Kind = "action";
            Name = action.Name;
            SuggestedName = "";
            // Placeholder icon. It is replaced below only when the action has a non-blank gallery
            // image.
            Icon = PlatformEntityImageProvision.GetNoPreviewIcon();
            Action = action.GetHeaderData();
            if (!string.IsNullOrWhiteSpace(action.CreateGalleryImage))
            {
                Icon = new ImageInfo()
                {
                    ImageId = action.CreateGalleryImage,
                    ImageType = ImageInfoType.StoredImage
                };
            }
            IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.NewRegistrationTemplate, Id);
        }

        public NewRegistrationItem(string factoryName, ElementType elementType, ElementRegistration registration, string folderId)
        {
            ElementType = elementType;
            string baseEntityName;
            // A template with no designer behaviour falls back to the element type's name and
            // icon.
            if (registration.GetBehaviorType() is IDesignerBehavior designer)
            {
                baseEntityName = designer.BaseEntityName;
                Icon = ElementRegistrationUtils.GetBehaviorIcon(designer.GetType());
            }
            else
            {
                baseEntityName = elementType.ToString();
                Icon = ElementTypeExtensions.GetIcon(elementType);
            }
            //Templates should always be last as they will included in other items if behaviors with the same entity type and element type.
            Order = int.MaxValue;
            SuggestedName = ElementRegistrationUtils.SuggestNewName(elementType, folderId, baseEntityName);
            CategoryName = factoryName;
            FactoryName = factoryName;
            // CreateRegistration strips "template:" and loads the rest as a registration id.
            Id = $"template:{registration.ComponentRegistrationId}";
            Kind = "template";
            Name = registration.EntityName;
            // The description is reduced to ASCII text before it is shown in the menu.
            Description = StringUtils.GetAsciiText(registration.EntityDescription, false, false, false);
            IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.NewRegistrationTemplate, Id);
        }
    }

    /// <summary>
    /// Result model for <see cref="CreateNewRegistrationService.CreateNewRegistration"/> method.
    /// </summary>
    [DataContract]
    public class NewRegistrationResult
    {
        public NewRegistrationResult() { }

        public NewRegistrationResult(string registrationType, string registrationId)
        {
            RegistrationType = registrationType;
            RegistrationId = registrationId;
        }

        /// <summary>
        /// Stores the enum's name as the registration type string.
        /// </summary>
        public NewRegistrationResult(ElementType registrationType, string registrationId) : this(registrationType.ToString(), registrationId) { }

        /// <summary>
        /// Element type: should be either a default element type (<see cref="ElementType"/>) or a behavior element type.
        /// To get the latter, use the attribute of the behavior class, i.e
        /// <code>
        /// Type type = Type.Replace('/', '.');
        /// IElementTypeProvider elementType = (IElementTypeProvider)Attribute.GetCustomAttribute(type, typeof(IElementTypeProvider));
        /// </code>
        /// </summary>
        [DataMember]
        public string RegistrationType { get; set; }
        /// <summary>
        /// The ID (element name) of the registration under the given folder.
        /// </summary>
        [DataMember]
        public string RegistrationId { get; set; }
    }

    /// <summary>
    /// A simple registration that contains factories
    /// </summary>
    public class SimpleRegistrationCategory: INewRegistrationCategory
    {
        /// <summary>
        /// All the registration factories
        /// </summary>
        public List<INewRegistrationFactory> Factories { get; }

        /// <summary>
        /// The name of the category
        /// </summary>
        public string Name { get; }

     
        /// <summary>
        /// A simple registration
        /// </summary>
        /// <param name="name">The name of the category</param>
        public SimpleRegistrationCategory(string name)
        {
            Name = name;
            Factories = new List<INewRegistrationFactory>();
        }

        /// <summary>
        /// Returns the registration factories
        /// </summary>
        public INewRegistrationFactory[] GetRegistrationFactories(AbstractUserContext userContext, string folderId)
        {

            // Returns a copy, so callers cannot change the Factories list through the array. Both
            // arguments are ignored.
            return Factories.ToArray();
        }
    }

    /// <summary>
    /// Builds the default, behaviour and template items for one element type, and creates the item
    /// the user picks.
    /// </summary>
    public class SimpleRegistrationFactory: INewRegistrationFactory
    {
        public readonly ElementType ElementType;
        public bool IncludeTemplates { get; set; } = true;
        public bool IncludeBehaviors { get; set; } = true;
        public bool AllowTemplateEmptyBehavior { get; set; }
        readonly string name;
        readonly Predicate<ElementRegistration> templateFilter;


        /// <summary>
        /// Set this to an alternate category to change the categorization of behavior items
        /// </summary>
        public string ItemCategory { get; set; }

        /// <summary>
        /// Name of the factory which typically comes from the category name above <see cref="SimpleRegistrationCategory.Name"/>
        /// </summary>
        public string Name => name;
        /// <summary>
        /// The new entity name
        /// </summary>

        public string NewEntityName { get; set; }
        /// <summary>
        /// Determines whether a default item for the element type is included.
        /// </summary>
        public bool ForceDefault { get; set; }

        /// <summary>
        /// When set, this replaces the user-settable behaviour list for this element type. It also
        /// limits which templates are offered and which templates can be created.
        /// </summary>
        internal Func<IEnumerable<TypeDisplayItem>> BehavioursListGetter { get; set; }

        public SimpleRegistrationFactory(string name, ElementType elementType, Predicate<ElementRegistration> templateFilter = null)
        {
            this.name = name;
            this.ElementType = elementType;
            this.templateFilter = templateFilter;
            NewEntityName = ElementRegistrationUtils.GetDefaultName(elementType);
        }

        /// <summary>
        /// ItemCategory takes precedence unless it is blank. Otherwise the factory name is used.
        /// </summary>
        string GetItemsCategory()
        {
            if (!string.IsNullOrWhiteSpace(ItemCategory))
                return ItemCategory;
            return Name;
        }

        /// <summary>
        /// Items come out in this order: the default (only if ForceDefault is set), then
        /// behaviours, then templates.
        /// </summary>
        public NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId)
        {
            var regInfo = new List<NewRegistrationItem>();
            if (ForceDefault)
            {
                regInfo.Add(new NewRegistrationItem(Name, ElementType, folderId) { CategoryName = GetItemsCategory() });
            }

            IEnumerable<TypeDisplayItem> behaviours = Array.Empty<TypeDisplayItem>();
            if (IncludeBehaviors)
            {
                // Without a custom getter, the behaviour list falls back to the user-settable
                // behaviours of the element type.
                behaviours = ((BehavioursListGetter == null) ? BehaviorHelper.GetUserSettableBehaviorsList(ElementType) : BehavioursListGetter());
                regInfo.AddRange(behaviours.Select(item => new NewRegistrationItem(Name, ElementType, item.Type, folderId) { CategoryName = GetItemsCategory() }));
            }

            if (IncludeTemplates)
            {
                List<TypeDisplayItem> behaviourList = behaviours.ToList();
                // If behaviours were excluded but a custom getter exists, the getter's list still
                // restricts templates. With an empty list, every template passes the behaviour
                // check.
                if (!behaviourList.Any() && BehavioursListGetter != null)
                {
                    behaviourList.AddRange(BehavioursListGetter());
                }
                regInfo.AddRange(GetTemplates(userContext, behaviourList).Select(template => new NewRegistrationItem(Name, ElementType, template, folderId) { CategoryName = GetItemsCategory() }));
            }

            return regInfo.ToArray();
        }

        public bool HasItems(string folderId)
        {
            return true;
        }

        IEnumerable<ElementRegistration> GetTemplates(AbstractUserContext userContext, IEnumerable<TypeDisplayItem> behaviours)
        {
            // Only registrations tagged as both a template and this element type are searched.
            return ConfigurationStorageService.Instance.FindConfigurations(userContext, new[] { Template, ElementType }).Where(template => IsSuitableTemplate(template, behaviours));
        }

        private bool IsSuitableTemplate(ElementRegistration template, IEnumerable<TypeDisplayItem> behaviours)
        {
            // Exclude the item that is already set as the default
            if (DesignerSettings.GetDefaultTemplateForElementType(ElementType) == template.ComponentRegistrationId)
                return false;

            // The filter defaults to true when none is given. If the behaviour list is empty, any
            // behaviour is accepted. Otherwise the template's behaviour type must exactly match
            // one listed type.
            return (templateFilter?.Invoke(template) ?? true) && (!behaviours.Any() || behaviours.Any(b => b.Type == template.GetBehaviorType()?.GetType()));
        }

        /// <summary>
        /// Returns null when the item does not belong to this factory, so the caller cannot tell a
        /// rejected item from a failed creation.
        /// </summary>
        public NewRegistrationResult CreateRegistration(AbstractUserContext userContext, string folderId, string itemId, string providedName)
        {
            // make sure they are allowed to create one!
            // The provided name has already been validated by the UI typically.
            if (itemId.StartsWith("behavior:"))
            {
                // Make sure the behavior fits this creator!
                string behaviorFullName = itemId.Substring("behavior:".Length);
                // The user-settable list is always used here, even when BehavioursListGetter is
                // set, so a behaviour offered only by the getter is rejected.
                var foundBehavior = BehaviorHelper.GetUserSettableBehaviorsList(ElementType).FirstOrDefault(x => x.Type.FullName == behaviorFullName);
                if(foundBehavior?.Type == null)
                {
                    return null;
                }
            }

            if (itemId.StartsWith("template:"))
            {
                // Check the actual registration and make sure it is allowed
                // This is something that we must do for when it is copying the template since the behavior type
                // will not be known to the service when using that functionality.
                string templateId = itemId.Substring("template:".Length);
                ElementRegistration template = ConfigurationStorageService.GetInternal(userContext, templateId, true);
                // Templates are checked against the getter's list only. The user-settable list is
                // not used here, so without a getter any behaviour type passes.
                var behaviours = BehavioursListGetter?.Invoke() ?? Array.Empty<TypeDisplayItem>();
                if (!IsSuitableTemplate(template, behaviours))
                {
                    return null;
                }
            }
            // Ids with no known prefix, such as "default:" ones, skip both checks.
            return CreateRegistrationHelper.CreateRegistration(ElementType, folderId, itemId, providedName);
        }
    }

    [DataContract]
    public class DefaultHeaderData
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        public DefaultHeaderData()
        {
        }
    }
}
