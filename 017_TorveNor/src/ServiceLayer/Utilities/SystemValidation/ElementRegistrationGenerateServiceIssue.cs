/*
 * Exposes an issue entity for one element registration whose generate-service flag is set, letting
 * a user clear that flag or reach the registration's edit actions. The registration is loaded by
 * ElementRegistrationId each time actions are requested, so the offered actions follow its current
 * stored state.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public class ElementRegistrationGenerateServiceIssue : IPlatformEntity
    {
        public string ElementRegistrationId { get; set; }

        ORM<ElementRegistration> registrationORM = new ORM<ElementRegistration>();

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            string id = ElementRegistrationId;
            
            ElementRegistration elem = registrationORM.Fetch(id);
            
            List<BaseActionType> retVal = new List<BaseActionType>();
            // A missing registration, or one whose flag is already off, yields an empty action
            // list.
            if (elem != null && elem.ShouldGenerateService)
            {
                retVal.Add(new ConfirmAction("Resolve Issue", null, "Resolve Issue",
                    "Turn Off Generate Service Option", delegate
                    {
                        // Runs only when the user confirms; storing the cleared flag means the
                        // next full check no longer reports this registration.
                        elem.ShouldGenerateService = false;
                        elem.Store();
                    }));

                // Reuses the registration's own actions, keeping only uncategorized ones whose
                // name starts with Edit; a null result falls through to the empty array on the
                // next line.
                var editActions = ((IPlatformEntity)elem).GetEntityActions(userContext, types)?.OfType<RegistrationElementAction>()
                    .Where(act => string.IsNullOrEmpty(act.Category) && act.Name.StartsWith("Edit")).ToArray();
                retVal.AddRange(editActions ?? new BaseActionType[0]);
            }

            return retVal.ToArray();
        }

        public string GetEntityDescription()
        {
            return "ElementRegistrationGenerateServiceIssue";
        }

        public string GetEntityShortName()
        {
            return "ElementRegistrationGenerateServiceIssue";
        }
    }
}
