/*
 * Supplies registration factories built from declared interfaces. The element type, default color,
 * default icon, name suffix and modifier callback are fixed once by the constructor and passed
 * unchanged to every factory. GetRegistrationFactories then reads the declared interface entities
 * and wraps them in DefinedRegistrationFactory instances.
 */
using System;
using System.Linq;

using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public sealed class DefinedRegistrationCategory : INewRegistrationCategory
    {
        private readonly ElementType registrationType;

        private readonly string defaultColor;

        private readonly string defaultIcon;

        private readonly string suffix;

        /// <summary>
        /// This callback is handed to each factory along with its declared interfaces; this class
        /// never invokes it itself.
        /// </summary>
        private readonly Action<ElementRegistration, DeclaredInterface> registrationModifier;

        public DefinedRegistrationCategory(
            string name,
            ElementType registrationType,
            string defaultColor,
            string defaultIcon,
            string suffix,
            Action<ElementRegistration, DeclaredInterface> registrationModifier)
        {
            this.Name = name;
            this.registrationType = registrationType;
            this.defaultColor = defaultColor;
            this.defaultIcon = defaultIcon;
            this.suffix = suffix;
            this.registrationModifier = registrationModifier;
        }

        public string Name { get; }

        /// <summary>
        /// All interfaces land in one group, so the result holds at most one factory. With no
        /// declared interfaces, GroupBy yields no groups and the array is empty. Example: suffix
        /// "Rule" gives the factory name "User Defined [Rule]".
        /// </summary>
        public INewRegistrationFactory[] GetRegistrationFactories(AbstractUserContext userContext, string folderId)
        {
            // Interfaces are read with a system context, not the caller's, so userContext and
            // folderId do not limit the list. Declared interfaces carry no category, so all fall
            // into "User Defined", and the factory is named like "User Defined [suffix]".
            return
                FolderService.Instance.GetTypeEntities(new SystemUserContext(), typeof(DeclaredInterface).FullName)
                    .OfType<DeclaredInterface>()
                    .GroupBy(thing => "User Defined")
                    .Select(
                        group =>
                        new DefinedRegistrationFactory(
                            group.Key + " [" + this.suffix + "]",
                            "[not used]",
                            this.registrationType,
                            this.defaultColor,
                            this.defaultIcon,
                            this.registrationModifier,
                            group))
                    .OfType<INewRegistrationFactory>()
                    .ToArray();
        }
    }
}
