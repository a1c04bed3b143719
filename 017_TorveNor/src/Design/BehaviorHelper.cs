/*
 * Builds the lists of behaviour types a designer can choose for each kind of element.
 * GetUserSettableBehaviorsList picks the helper for the element type. Each helper calls
 * MakeUserSettableBehaviorsList with a behaviour interface or base type and an optional set of
 * types to leave out. That method instantiates each concrete candidate to read its name and
 * user-settable flag, then returns display items sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using System.Text.RegularExpressions;
using System.Collections;
using TorveNor.Utilities;

namespace TorveNor.Design
{
    internal static class BehaviorHelper
    {
        private static Log log = new Log(typeof(BehaviorHelper));

        /// <summary>
        /// Turns a type name into a display name. It splits the camel case, removes every
        /// "Behavior" occurrence, collapses whitespace runs to one space and trims, so a split of
        /// "Form Background Behavior" ends as "Form Background".
        /// </summary>
        internal static string GetBehaviorNameFromType(System.Type type)
        {
            return StringUtils
                .SplitCamelCaseString(type.Name, false)
                .Replace("Behavior", "")
                .Let(behaviorName => Regex.Replace(behaviorName, @"\s+", " "))
                .Trim();
        }

        /// <summary>
        /// Element types without a case here get an empty array, not null. MatrixRule and Rule go
        /// to different helper classes that share a method name.
        /// </summary>
        internal static TypeDisplayItem[] GetUserSettableBehaviorsList(ElementType elementType)
        {
            switch (elementType)
            {
                case ElementType.SimpleFlow:
                    return FlowBehaviorHelper.MakeSimpleUserSettableFlowBehaviorsList();
                case ElementType.Flow:
                    return FlowBehaviorHelper.MakeUserSettableFlowBehaviorsList();
                case ElementType.RuleChain:
                    return FlowBehaviorHelper.MakeUserSettableRuleChainBehaviorsList();
                case ElementType.AgentFlow:
                    return FlowBehaviorHelper.MakeUserSettableAgentFlowBehaviorsList();
                case ElementType.Rule:
                    return RuleBehaviorHelper.MakeUserSettableRuleBehaviorsList();
                case ElementType.TruthTable:
                    return TruthTableBehaviorHelper.MakeUserSettableTruthTableBehaviorsList();
                case ElementType.RuleTable:
                    return RuleTableBehaviorHelper.MakeUserSettableRuleTableBehaviorsList();
                case ElementType.TextMerge:
                    return TextMergeBehaviorHelper.MakeUserSettableTextMergeBehaviorsList();
                case ElementType.Form:
                    return FormBehaviorHelper.MakeUserSettableFormBehaviorsList();
                case ElementType.SimpleForm:
                    return FormBehaviorHelper.MakeUserSettableCompositeControlBehaviorList();
                case ElementType.UserControl:
                    return FormBehaviorHelper.MakeUserSettableUserControlBehaviorList();
                case ElementType.UserControlRepeater:
                    return FormBehaviorHelper.MakeUserSettableDataRepeaterBehaviorList();
                case ElementType.EndForm:
                    return FormBehaviorHelper.MakeUserSettableEndFormBehaviorsList();
                case ElementType.FormBackground:
                    return FormBehaviorHelper.MakeUserSettableFormBackgroundBehaviorList();
                case ElementType.SimpleFormRepeater:
                    return FormBehaviorHelper.MakeUserSettableSimpleFormRepeaterFormBehaviourList();
                case ElementType.MatrixRule:
                    return MatrixRuleBehaviorHelper.MakeUserSettableRuleBehaviorsList();
                case ElementType.Report:
                    return ReportBehaviorHelper.MakeUserSettableReportBehaviorsList();
                default:
                    return new TypeDisplayItem[] { };
            }
        }

        /// <summary>
        /// Candidates are the public types found for T. Abstract types are left out, as are types
        /// equal to or derived from any excluded type and types whose construction throws; that
        /// last case is logged at info level.
        /// </summary>
        internal static TypeDisplayItem[] MakeUserSettableBehaviorsList<T>(IEnumerable<Type> excludedTypes = null)
            where T : IDesignerBehavior
        {
            List<TypeDisplayItem> displayTypes = new List<TypeDisplayItem>();
            var namedTypeDictionary = new Dictionary<string, List<Type>>();
            Type[] types = TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(typeof(T));
            foreach (var type in types)
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                if(excludedTypes != null && excludedTypes.Any(item => item.IsAssignableFrom(type)))
                {
                    continue;
                }
                T instance;
                try
                {
                    // Each candidate needs a working parameterless constructor, because an
                    // instance is the only way to read its Name and IsUserSettable.
                    instance = (T)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    log.Info(e, String.Format("{0} error trying to create type '{1}'", typeof(T), type));
                    continue;
                }
                // Types that report themselves as not user-settable are dropped. The rest are
                // grouped by the Name they report, so several types may share one key.
                if (instance.IsUserSettable)
                {
                    if (!namedTypeDictionary.ContainsKey(instance.Name))
                    {
                        namedTypeDictionary.Add(instance.Name, new List<Type>());
                    }
                    namedTypeDictionary[instance.Name].Add(type);
                }
            }
            string[] sortedKeys = namedTypeDictionary.Keys.ToArray();
            // Keys are sorted with the default string comparison, so the list is ordered by
            // display name rather than by discovery order.
            Array.Sort(sortedKeys);
            foreach (var item in sortedKeys)
            {
                var list = namedTypeDictionary[item];
                // A unique name is shown as is. A name shared by several types is replaced by each
                // type's full name so the choices stay distinct: two types both named Default
                // become two items labelled with namespace and class, placed where Default sorts.
                if (list.Count == 1)
                {
                    displayTypes.Add(new TypeDisplayItem(list[0], item));
                }
                else
                {
                    foreach (var type in list)
                    {
                        displayTypes.Add(new TypeDisplayItem(type, type.FullName));
                    }
                }
            }
            return displayTypes.ToArray();
        }
    }
}
