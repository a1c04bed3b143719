/*
 * Creates and saves rule registrations from BaseConvertedRule data and turns declared inputs into
 * DataDescription entries. CreateElementRegistration registers the element in the rule's folder,
 * or in a fixed folder id when none is set. It writes the new registration id back into the rule
 * data and lets the rule data configure the Rule object from the registration. It then saves the
 * serialized rule.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow;

namespace TorveNor.ProjectConversion.RuleImport
{
    public static class RuleCreator
    {
        static readonly Log Log = new Log(typeof(RuleCreator));

        public static ElementRegistration CreateElementRegistration(BaseConvertedRule ruleData)
        {
            ElementRegistration ruleRegistration = ElementRegistrationUtils.CreateWithConfigurationData(
                string.IsNullOrEmpty(ruleData.FolderId) ? "MY__DESIGNS__FOLDER__ID" : ruleData.FolderId,
                ruleData.RuleName,
                null,
                ruleData.GetBasicElementType(), 
                ruleData.RuleBehavior,
                null, null, null, false);
            
            // The id is stored before ConfigureRule runs, so the rule data already holds it during
            // configuration.
            ruleData.RuleId = ruleRegistration.ComponentRegistrationId;
            try
            {
                var stepObject = ruleRegistration.GetObject<Rule>(true);
                ruleData.ConfigureRule(stepObject!);
                // Save serialized rule
                ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), ruleRegistration, WritableHelper.Write(stepObject!));
            }
            catch (Exception e)
            {
                Log.Error(e);
                // A failure from configuring or saving is logged and rethrown with its stack
                // trace, so the registration is returned only on success.
                throw;
            }
            
            return ruleRegistration;
        }

        internal static DataDescription[] CleanUpInputs(DataDefinition[]? ruleDataInputData)
        {
            List<DataDescription> inputsData = new();
            // A null input array gives an empty result.
            foreach (DataDefinition data in ruleDataInputData ?? new DataDefinition[0])
            {
                // Legacy names go through SanitizeTypeName: "date" becomes System.DateTime and an
                // empty name becomes System.String. A type that still cannot be found throws,
                // naming both the type and the input.
                var type = TypeUtilities.FindTypeByFullName((RuleImportUtils.SanitizeTypeName(data.FullTypeName)), true);
                if (type == null)
                {
                    throw new Exception("Type '" + data.FullTypeName + "' is not found for Input Data '" + data.Name + "'");
                }
                inputsData.Add(new DataDescription(type, data.Name, data.IsList)
                {
                    CanBeNull = data.CanBeNull,
                });
            }
            
            return inputsData.ToArray();
        }
    }
}
