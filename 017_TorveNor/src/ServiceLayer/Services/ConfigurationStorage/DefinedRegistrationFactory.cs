/*
 * Offers one new-registration item for each declared interface given at construction and creates
 * registrations from them. GetRegistrationItems lists the interfaces with an icon and a suggested
 * name. CreateRegistration fetches the chosen interface by id, creates an element of the
 * configured type in the folder, and then lets the optional modifier adjust the stored
 * registration using that interface.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public sealed class DefinedRegistrationFactory : INewRegistrationFactory
    {
        readonly ElementType registrationType;
        readonly string defaultColor;
        readonly string defaultIcon;
        /// <summary>
        /// Optional hook applied to each newly created registration together with the interface it
        /// came from; it may be null.
        /// </summary>
        readonly System.Action<ElementRegistration, DeclaredInterface> registrationModifier;
        readonly System.Collections.Generic.IEnumerable<DeclaredInterface> things;

        public DefinedRegistrationFactory(string name, string newEntityName, ElementType registrationType, string defaultColor, string defaultIcon,
            System.Action<ElementRegistration, DeclaredInterface> registrationModifier, System.Collections.Generic.IEnumerable<DeclaredInterface> things)
        {
            this.Name = name;
            NewEntityName = newEntityName;
            this.registrationType = registrationType;
            this.defaultColor = defaultColor;
            this.defaultIcon = defaultIcon;
            this.registrationModifier = registrationModifier;
            this.things = things;
        }

        public string Name { get; }
        public string NewEntityName { get; }

        public NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId)
        {
            // Item ids are the interface ids, and suggested names prefix the entity name, so an
            // interface named Order suggests "New Order".
            return (from thing in this.things
                    select new NewRegistrationItem()
                    {
                        Id = thing.Id,
                        Name = thing.EntityName,
                        Kind = "declared",
                        // The interface's own image; without one, the default icon of this
                        // factory (or the interface's default image when none is given).
                        Icon = thing.HasImage() || this.defaultIcon == null
                            ? thing.Image
                            : new Image.ImageInfo() { ImageId = this.defaultIcon, ImageType = Image.ImageInfoType.StoredImage },
                        SuggestedName = "New " + thing.EntityName,
                    })
                    .ToArray();
        }

        public bool HasItems(string folderId)
        {
            // The folder id is not consulted, and a null interface list counts as having no items.
            return this.things != null && this.things.Any();
        }

        public NewRegistrationResult CreateRegistration(AbstractUserContext userContext, string folderId, string itemId,
            string providedName)
        {
            DynamicORM dorm = new DynamicORM();
            var thing = dorm.Fetch(typeof(DeclaredInterface), itemId) as DeclaredInterface;
            // An unknown item id yields null instead of a result.
            if (thing != null)
            {
                var registrationId = ConfigurationStorageService.Instance.CreateElement(userContext, folderId, providedName, null, this.registrationType, null, null);

                // The modifier runs only when an element id came back, but the result is returned
                // either way, carrying that id as it is.
                if (!string.IsNullOrWhiteSpace(registrationId))
                {
                    var registration = ConfigurationStorageService.GetInternal(userContext, registrationId, true);
                    this.registrationModifier?.Invoke(registration, thing);
                }
                return new NewRegistrationResult(this.registrationType.ToString(), registrationId);
            }
            return null;
        }
    }
}
