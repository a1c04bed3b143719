/*
 * Exposes design-pattern operations as a registered service. It lists patterns as DTOs, each
 * marked with whether it is the default for a given folder, and creates element registrations from
 * a pattern. It also applies or removes a pattern on an existing registration and runs
 * create-from-pattern actions looked up by unique name. Most methods check their string arguments,
 * then hand the work to DesignPatternUtils, ElementRegistrationUtils or the action object.
 * Removing a pattern also re-serializes the entity and saves it through
 * ConfigurationStorageService.
 */
using System;
using System.Linq;
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using System.Linq.Expressions;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Flat, serializable view of a DeclaredInterface. IsDefaultForFolder depends on the folder
    /// passed in, so the same pattern can be the default in one listing and not in another.
    /// </summary>
    [DataContract]
    public class DeclaredInterfaceDto
    {
        /// <summary>
        /// An empty constructor lets the DTO be created first and filled through its setters.
        /// </summary>
        public DeclaredInterfaceDto()
        {

        }

        public DeclaredInterfaceDto(DeclaredInterface di, string folderId)
        {
            this.Id = di.Id;
            this.Name = di.EntityName;
            this.Description = di.EntityDescription;
            this.InputData = di.InputData;
            // Worked out through DesignPatternUtils when the DTO is built; it is not refreshed if
            // the folder's default changes afterwards.
            this.IsDefaultForFolder = DesignPatternUtils.IsPatternDefaultForFolder(di, folderId);
            this.Image = di.Image;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public DataDescription[] InputData { get; set; }

        [DataMember]
        public bool IsDefaultForFolder { get; set; }

        [DataMember]
        public ImageInfo Image { get; set; }
    }

    [AutoRegisterService("DesignPatternService", typeof(IDesignPatternService))]
    public class DesignPatternService : BaseEntityService<DeclaredInterface>, IDesignPatternService
    {
        /// <summary>
        /// Returns the instance held by ServicesHolder, supplying a factory that constructs a new
        /// DesignPatternService.
        /// </summary>
        public static IDesignPatternService Instance
        {
            get
            {
                return ServicesHolder.GetService<IDesignPatternService>(() => new DesignPatternService());
            }
        }

        /// <summary>
        /// Creates the registration through DesignPatternUtils and returns the element type
        /// together with the new registration's ComponentRegistrationId; userContext is not
        /// consulted.
        /// </summary>
        public NewRegistrationResult CreateElementRegistration(AbstractUserContext userContext, string designPatternId, string folderId, ElementType elementType, string newName)
        {
            ElementRegistration elementRegistration = DesignPatternUtils.CreateElementRegistration(designPatternId,
                folderId, elementType, newName);
            return new NewRegistrationResult(elementType, elementRegistration.ComponentRegistrationId);
        }

        public ValidationIssue[] GetElementRegistrationIssues(AbstractUserContext userContext, string elementName)
        {
            // Checks the proposed element name with a null second argument and returns any issues
            // found as an array.
            return CreateRegistrationHelper.GetValidationIssues(elementName, null);
        }

        public DeclaredInterfaceDto[] GetAllDto(AbstractUserContext userContext, string folderId)
        {
            // Patterns with a null or empty folder id are dropped, and every remaining one is
            // flagged against the same folderId.
            return GetAll(userContext)
                .Where(di => !string.IsNullOrEmpty(di.EntityFolderID))
                .Select(di => new DeclaredInterfaceDto(di, folderId))
                .ToArray();
        }

        public void ApplyDesignPattern(AbstractUserContext userContext, string registrationId, string patternId)
        {
            // An empty string is rejected the same way as null, in both cases with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(registrationId))
            {
                throw new ArgumentNullException("registrationId");
            }
            if (string.IsNullOrEmpty(patternId))
            {
                throw new ArgumentNullException("patternId");
            }
            // The existence check uses GetByID with the caller's context, while the fetch below
            // reads the pattern directly through the ORM.
            if (GetByID(userContext, patternId) == null)
            {
                throw new Exception("Design Pattern is not found by Id: " + patternId);
            }

            ElementRegistration registration = ElementRegistrationUtils.Fetch(registrationId, false, true);
            DeclaredInterface pattern = new ORM<DeclaredInterface>().Fetch(patternId, false, false);
            DesignPatternUtils.ApplyPatternOnRegistration(registration, pattern);
        }

        public void UnApplyDesignPattern(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string registrationId)
        {
            if (string.IsNullOrEmpty(registrationId))
            {
                throw new ArgumentNullException("registrationId");
            }

            ElementRegistration registration = ElementRegistrationUtils.Fetch(registrationId, false, true);
            // A null result stops the method with an exception; the message attributes this to a
            // missing entity or one without design-pattern support.
            IDesignPatternEntity entity = registration.GetObject<IDesignPatternEntity>(false);
            if (entity == null)
            {
                throw new Exception("The entity is missing or does not support Design Patterns");
            }

            // Removes the pattern from the in-memory entity only. The save below is what persists
            // the change, so the two steps must stay in this order.
            entity.UnApplyDesignPattern();

            // The entity is serialized with ObjectGraphSerializer and stored as the registration's
            // configuration data.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext,
                                                                         registration,
                                                                         ObjectGraphSerializer.Serialize(entity));

        }



        public void ProcessCreateFromDesignPatternAction(AbstractUserContext userContext, string actionUniqueName, string elementName)
        {
            if (string.IsNullOrEmpty(actionUniqueName))
            {
                throw new ArgumentNullException("actionUniqueName");
            }
            if (string.IsNullOrEmpty(elementName))
            {
                throw new ArgumentNullException("elementName");
            }

            // Resolves this user's action instance by its unique name and runs it with the given
            // element name.
            CreateFromDesignPatternAction action = ActionIdentifierHelper.GetActionByUniqueName<CreateFromDesignPatternAction>(userContext, actionUniqueName);
            action.Process(elementName);
        }

        /// <summary>
        /// Unlike ProcessCreateFromDesignPatternAction, this method does not check elementName and
        /// passes it to the action's validation unchanged.
        /// </summary>
        public ValidationIssue[] GetCreateFromDesignPatternIssues(AbstractUserContext userContext, string actionUniqueName, string elementName)
        {
            if (string.IsNullOrEmpty(actionUniqueName))
            {
                throw new ArgumentNullException("actionUniqueName");
            }

            CreateFromDesignPatternAction action = ActionIdentifierHelper.GetActionByUniqueName<CreateFromDesignPatternAction>(userContext, actionUniqueName);
            return action.GetValidationIssues(elementName, null);
        }

    }
}
