/*
 * Extension data on an element registration that classifies flow actions and cannot be set by
 * users. SaveDefinedValidStates turns a multi-line answer into the ValidInStates list of the
 * element's ActionClassificationExtension. It reuses the attached extension when there is one,
 * creates a new one otherwise, and then saves the element.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Data.ORMapper;
using Design.ConfigurationStorage.Attributes;
using Design.EntityActions;
using Design.Flow;
using Design.Flow.CoreSteps;
using Design.Flow.StepImplementations;
using Design.Report;
using ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

[DataContract]
[ORMEntity("flow_extension_data")]
[Writable]
[ExtensionForType(typeof(ElementRegistration))]
public class FlowExtensionData : ActionClassificationExtension
{
    public override bool IsUserSettable => false;

    public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
    {
        // Copies the base result into a list and back to an array, so the actions returned are the
        // base ones unchanged.
        var actions = new List<BaseActionType>(base.GetEntityActions(proposedActions, types));
        return actions.ToArray();
    }

    internal static void SaveDefinedValidStates(AbstractUserContext userContext, string entityId, string answer)
    {
        // A null or empty answer leaves the stored states untouched rather than clearing them.
        if (!string.IsNullOrEmpty(answer))
        {
            // Splitting on both CR and LF leaves an empty piece between the two characters of a
            // CRLF pair; the filter drops it, so a, CR, LF, b yields a and b. Whitespace-only
            // lines are kept.
            var lines = answer.Split('\n', '\r').Where(l => !String.IsNullOrEmpty(l));
            var element = ConfigurationStorageService.GetInternal(userContext, entityId);
            ActionClassificationExtension extension = null;
            if(element.ExtensionData != null &&  element.ExtensionData is ActionClassificationExtension)
            {
                extension = element.ExtensionData as ActionClassificationExtension;
            }
            else
            {
                extension = new ActionClassificationExtension();
            }
            // clear the existing values in all cases.
            extension.ValidInStates = lines.ToArray();
            element.ExtensionData = extension;
            ConfigurationStorageService.Instance.Save(userContext, element);
        }
    }
}
