/*
 * Wraps another data description factory so that a native type can show extra members. Read
 * descriptions are the wrapped factory's own plus the outputs of extension rules for the
 * overridden type. All of them then pass through the type's data rules, which can hide members,
 * and the result is sorted by name. Reading a member the wrapped factory knows is delegated to it;
 * any other member runs the matching extension as a synchronous flow. Writes, instance creation
 * and default values are delegated, and writes to extension members are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.ToolboxFilter
{
    class DynamicNativeFactory : DataDescriptionFactory
    {
        private DecisionsType overridenType;
        private readonly bool _isList;
        private DataDescriptionFactory original;

        /// <summary>
        /// Both the wrapped factory and the overridden type are required, because the other methods
        /// dereference them without checking.
        /// </summary>
        public DynamicNativeFactory(DecisionsType overridenType, bool isList, DataDescriptionFactory original)
        {
            if (original == null)
            {
                throw new ArgumentNullException("original");
            }
            if (overridenType == null)
            {
                throw new ArgumentNullException("overridenType");
            }
            this.original = original;
            this.overridenType = overridenType;
            this._isList = isList;
        }

        /// <summary>
        /// Runs the full GetDescriptions, rules and sort included, only to check for at least one
        /// entry.
        /// </summary>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {

            DataDescription[] ddd = GetDescriptions(descriptionType);
            if (ddd == null)
            {
                return false;
            }
            return (ddd.Length > 0);
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {

            // A null result from the wrapped factory becomes an empty list, so the steps below
            // never see null.
            List<DataDescription> ddList = (original.GetDescriptions(descriptionType) ?? new DataDescription[0]).ToList();
            // Names of the members added from extensions; each data rule receives this as its
            // isExtension input.
            List<string> extensionDescriptionNames = new List<string>();

            // get extensions get be invoked on this type.
            if (descriptionType == DataDescriptionType.Read)
            {
                foreach (var rule in DataRulesLoader.GetExtensionsForType(this.overridenType.GetNativeType(), false))
                {
                    // Only an extension with exactly one outcome contributes, and that outcome's
                    // outputs become readable members.
                    if (rule.OutcomeData == null || rule.OutcomeData.Length != 1)
                    {
                        continue;
                    }
                    ddList.AddRange(rule.OutcomeData.FirstOrDefault().OutputData);
                    extensionDescriptionNames.AddRange(rule.OutcomeData.FirstOrDefault().OutputData.Select(s => s.Name));
                }
            }

            // now let's look for any extended prop and/or methods.
            ElementRegistration[] dataRuleRegistrations = DataRulesLoader.GetDataRulesForType(this.overridenType.GetNativeType(), false);
            if (dataRuleRegistrations.Length == 0)
            {
                DataDescription[] noFilter = ddList.ToArray();
                // Orders by name; when either name is null, the pair is treated as equal.
                Array.Sort(noFilter, (d1, d2) =>
                {
                    if (d1.Name != null && d2.Name != null)
                    {
                        return d1.Name.CompareTo(d2.Name);
                    }
                    return 0;
                });

                return noFilter;
            }

            List<DataDescription> filteredList = new List<DataDescription>();


            // A description is dropped only when every rule returns true. The first rule that
            // returns anything else (false, null or a non-bool) keeps it and ends the loop. For
            // example, if two rules return true and then false, the member is kept; if both return
            // true, it is hidden.
            foreach (DataDescription dd in ddList)
            {
                foreach (var rule in dataRuleRegistrations)
                {
                    
                    // Each rule gets the member's type name, list flag and name, and whether it
                    // came from an extension; dataPath is always empty in this call.
                    object result = RuleEngine.RunRule(
                        rule.ComponentRegistrationId,
                        new[]
                        {
                            new DataPair("dataType", dd.Type.GetTypeName()), new DataPair("isList", dd.IsList),
                            new DataPair("dataPath", ""), new DataPair("name", dd.Name),
                            new DataPair("isExtension", extensionDescriptionNames.Contains(dd.Name))
                        });
                    if (result != null && result is bool && (bool)result == true)
                    {
                        continue;
                    }
                    filteredList.Add(dd);
                    break;
                }
            }


            DataDescription[] ret = filteredList.ToArray();
            Array.Sort(ret, (d1, d2) =>
            {
                if (d1.Name != null && d2.Name != null)
                {
                    return d1.Name.CompareTo(d2.Name);
                }
                return 0;
            });

            return ret;
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // Members the wrapped factory can read are read directly; anything else is treated as
            // an extension output.
            if ((original.GetDescriptions(DataDescriptionType.Read) ?? new DataDescription[0]).FirstOrDefault(dd => dd.Name == member) != null)
            {
                return original.GetValue(source, member, throwError);
            }
            // Looks up extensions by the source's runtime type and this factory's list flag, and
            // takes the first one whose first output lists the member.
            ElementRegistration rule = DataRulesLoader.GetExtensionsForType(source.GetType(), _isList)
                .FirstOrDefault(el => 
                    el.Outputs != null 
                    && el.Outputs.FirstOrDefault() != null 
                    && el.Outputs.FirstOrDefault().DataOutputs != null
                    && el.Outputs.FirstOrDefault().DataOutputs.FirstOrDefault(o => o.Name == member) != null);
            if (rule == null)
            {
                throw new Exception("could not find extension element " + member + " on type " + source.GetType().Name);
            }
            // Runs the extension flow with the source bound to the rule's first input, then
            // returns the result named after the member. If there is no such result, it returns
            // the value of a new empty DataPair.
            return (FlowEngine.StartSyncFlow(FlowEngine.GetFlow(rule.ComponentRegistrationId),
                new FlowStateData(new[] { new KeyValuePairDataStructure(rule.Inputs.FirstOrDefault().Name, source) })).ResultData.FirstOrDefault(r => r.Name == member) ?? new DataPair()).OutputValue;
        }

        /// <summary>
        /// Writes go to the wrapped factory first; the member is checked only if that write fails.
        /// </summary>
        internal override object SetValue(object target, string member, object value)
        {
            try
            {
                return original.SetValue(target, member, value);
            }
            catch (Exception ex)
            {
                // If the wrapped factory cannot write the member, as with an extension output, the
                // failure becomes a BusinessRuleException; otherwise the original exception is
                // thrown again.
                if ((original.GetDescriptions(DataDescriptionType.Write) ?? new DataDescription[0]).FirstOrDefault(dd => dd.Name == member) == null)
                {
                    throw new BusinessRuleException("you cannot set a value on a dynamic member: " + member);
                }
                throw ex ;
            }
            
        }

        internal override object CreateInstance(params object[] args)
        {
            return this.original.CreateInstance(args);
        }

        internal override object GetDefaultValue()
        {
            return this.original.GetDefaultValue();
        }
    }
}
