/*
 * Stores named sets of DataPair values as configuration-storage registrations that are tagged
 * InputData and linked to a flow or rule. Adding a set creates a new registration that copies the
 * related registration's folder and inputs, with a serialized InputData object as its payload.
 * Reading deserializes that payload back. EditInputData copies stored pairs into a context
 * provider. The edited-save and edited-add methods read the pairs back from a
 * DynamicObjectContextProvider's Target. Saving only overwrites the values of pairs that are
 * already stored under the same name.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;

namespace TorveNor.Design.InputData
{
    /// <summary>
    /// This service defines methods for working with InputData </br>
    /// Instance of this class itself can't be used as a service definition. User will receive an instance of IInputDataService 
    /// that doesn't implement context and other service methods. These can be found in IInputDataService </br>
    /// </summary>
    [AutoRegisterService("Inputs Service", typeof(IInputDataService))]
    [RecordReplay]
    [HoldEvents]
    [RegisterUserAttribute]
    [LogCallStart]
    [LogCallEnd]
    public class InputDataService : AuthenticatedService, IInputDataService
    {
        private readonly Log log = new Log(typeof(InputDataService));

        /// <summary>
        /// Gets the shared IInputDataService from ServicesHolder and supplies a factory that
        /// creates an InputDataService.
        /// </summary>
        public static IInputDataService Instance => ServicesHolder.GetService<IInputDataService>(() => new InputDataService());

        public DataPair[] GetInputData(AbstractUserContext userContext, string inputDataId)
        {
            var registration = ConfigurationStorageService.GetInternal(userContext, inputDataId);
            // A missing registration and a registration without configuration data both return
            // null, so callers cannot tell the two apart.
            if (registration == null || !registration.HasConfiguratonData) { return null; }

            var input = registration.CreateObject<InputData>();
            if (input == null) { return null; }

            // A stored InputData whose Data is null gives an empty array, not null.
            return input.Data ?? new DataPair[0];
        }

        public string AddFlowInputData(AbstractUserContext userContext, string flowId, string name, DataPair[] data)
        {
            return AddInputData(userContext, ElementType.Flow, flowId, name, data);
        }

        /// <summary>
        /// The id is passed on as the related entity id under the Rule tag.
        /// </summary>
        public string AddRuleInputData(AbstractUserContext userContext, string flowId, string name, DataPair[] data)
        {
            return AddInputData(userContext, ElementType.Rule, flowId, name, data);
        }

        /// <summary>
        /// Shared by the flow and rule variants, which differ only in the second ElementType tag.
        /// The name must be non-empty, and the related id must resolve to a registration, or an
        /// exception is thrown before anything is saved.
        /// </summary>
        private string AddInputData(AbstractUserContext userContext, ElementType relatedEntityType, string relatedEntityId, string name, DataPair[] data)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("name cannot be null nor empty", nameof(name));

            var relatedReg = ConfigurationStorageService.GetInternal(userContext, relatedEntityId);
            if (relatedReg == null) throw new EntityNotFoundException($"ElementRegistration '{relatedEntityId}' not found")
                {
                    EntityTypeName = typeof(ElementRegistration).FullName,
                    EntityID = relatedEntityId
                };
            // A fresh GUID string becomes the new registration's id and is also the return value.
            // Folder and inputs come from the related registration.
            var registration = new ElementRegistration() { ComponentRegistrationId = Guid.NewGuid().ToString() };
            registration.EntityFolderID = relatedReg.EntityFolderID;
            registration.Inputs = relatedReg.Inputs;
            registration.Name = name;
            // The InputData tag is what SaveInputData checks for before it overwrites a
            // registration.
            registration.ElementAttribute = new[] { ElementType.InputData, relatedEntityType };

            // The related entity id is kept inside the serialized payload, together with the
            // pairs.
            var serialized = ObjectGraphSerializer.Serialize(new InputData { RelatedEntityId = relatedEntityId, Data = data });
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, registration, serialized);

            return registration.ComponentRegistrationId;
        }

        /// <summary>
        /// Must be called when the "Save" button is pressed (or a similiar action) </br>
        /// If "Cancel" was pressed nothing should be done </br>
        /// </summary>
        public void SaveInputData(AbstractUserContext userContext, string inputDataId, DataPair[] data)
        {
            var registration = ConfigurationStorageService.GetInternal(userContext, inputDataId);
            if (registration == null) throw new EntityNotFoundException($"InputData ElementRegistration '{inputDataId}' not found")
                {
                    EntityTypeName = typeof(ElementRegistration).FullName,
                    EntityID = inputDataId
                };
            // Rejects registrations whose attribute list is null or lacks InputData, so only
            // tagged input sets can be overwritten.
            if (registration.ElementAttribute == null || !registration.ElementAttribute.Contains(ElementType.InputData))
            {
                throw new LoggedException($"ElementRegistration '{registration.ComponentRegistrationId}' is not an InputData");
            }

            var input = registration.CreateObject<InputData>();
            // Matching is by Name against the stored pairs. For example, stored {A=1, B=2} with
            // incoming {B=5, C=9} becomes {A=1, B=5}, and C is dropped. Null stored entries are
            // skipped, and a null data array fails on enumeration.
            foreach (var pair in data)
            {
                var find = (input.Data ?? new DataPair[0]).FirstOrDefault(d => d != null && d.Name == pair.Name);
                if (find != null) { find.OutputValue = pair.OutputValue; }
            }
            log.Debug($"saving Input ElementRegistration with data");
            // The whole updated object is reserialized and saved over the same registration.
            var bytes = ObjectGraphSerializer.Serialize(input);

            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, registration, bytes);
        }

        public void EditInputData(AbstractUserContext userContext, string inputDataId, string contextId)
        {
            if(inputDataId == null) throw new ArgumentNullException(nameof(inputDataId));
            if(contextId == null) throw new ArgumentNullException(nameof(contextId));  

            // The stored pairs go into the context named by contextId. A
            // DynamicObjectContextProvider receives them in one UpdateValues call. Any other
            // provider gets one SetValue per pair, with the pair's name as a single-element path.
            var pairs = this.GetInputData(userContext, inputDataId);
            var provider = ContextProviderRegistration.Get(contextId);
            if (provider is DynamicObjectContextProvider dynamicProvider)
            {
                dynamicProvider.UpdateValues(pairs);
            }
            else
            {
                foreach (var pair in pairs)
                {
                    provider.SetValue(new[] { pair.Name }, pair.OutputValue);
                }
            }
        }

        public void SaveEditedInputData(AbstractUserContext userContext, string inputDataId, string contextId)
        {
            // The cast throws InvalidCastException for other provider types. A null provider
            // passes the cast and is caught by the check below.
            var provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId);
            if (provider == null) throw new LoggedException($"provider not found for context '{contextId}'");
            if (provider.Target == null) throw new LoggedException($"Target object is null");

            // Writes the Target's current Data back through SaveInputData, so only names that
            // already exist in the stored set take the edited values.
            this.SaveInputData(userContext, inputDataId, provider.Target.Data);
        }

        public string AddEditedFlowInputData(AbstractUserContext userContext, string flowId, string name, string contextId)
        {
            var provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId);
            if (provider == null) throw new LoggedException($"provider not found for editing context '{contextId}'");
            if (provider.Target == null) throw new LoggedException($"Target object is null");

            // Creates a new flow input set from the edited context data instead of updating an
            // existing one.
            return this.AddFlowInputData(userContext, flowId, name, provider.Target.Data);
        }

		public string AddEditedRuleInputData(AbstractUserContext userContext, string ruleId, string name, string contextId)
		{
			// Uses the same provider lookup and checks as the flow variant, but tags the new set
			// as a rule input.
			var provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId);
			if (provider == null) throw new LoggedException($"provider not found for editing context '{contextId}'");
			if (provider.Target == null) throw new LoggedException($"Target object is null");

			return this.AddRuleInputData(userContext, ruleId, name, provider.Target.Data);
		}
	}
}
