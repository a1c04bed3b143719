/*
 * Builds help for toolbox elements and flow steps. It reads stored help by a key made from the
 * class (and method) name, and gets inputs and outcomes by reflecting over the element's type or
 * from its own data descriptions. When no help text or link is stored yet, it can send a
 * description of the element to a remote help creator through HelpDataServiceRest. It then stores
 * a ToolboxHelp marked WaitingOnData, so later calls skip sending while that request is pending.
 * Most lookup errors are logged and end as a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Http;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.InlineFields;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Help
{
    public static class HelpDataService
    {
        /// <summary>
        /// Shared logger: class lookup failures go to Debug and method lookup failures to Info.
        /// </summary>
        private static Log log = new Log("HelpData");

        /// <summary>
        /// Picks which cache key prefix GetHelpDataForMethod reads, FLOW_METHOD- or RULE_METHOD-.
        /// </summary>
        public enum MethodType
        {
            Flow,
            Rule
        }

        public static ToolboxHelpDisplayData GetHelp(string registrationId)
        {
            return GetHelp(
                new ORM<ElementRegistration>().Fetch(registrationId)
            );
        }

        public static ToolboxHelpDisplayData GetHelp(ElementRegistration registration)
        {
            ToolboxHelpDisplayData helpData = null;
            // A class and a method name ask for method help without submitting, and a class alone
            // asks for class help with submitting allowed. A registration with no class that is a
            // flow, rule, matrix rule or truth table is described from its own data, and anything
            // else gives null.
            if (!string.IsNullOrEmpty(registration.ClassName))
            {
                if (!string.IsNullOrEmpty(registration.MethodName))
                {
                    helpData = GetHelpDataForMethod(registration.ClassName, registration.MethodName, false);
                }
                else
                {
                    helpData = GetHelpDataForClass(registration.ClassName, true);
                }
            }
            else if (registration.IsFlow || registration.IsRule || registration.IsMatrixRule || registration.IsTruthTable)
            {
                helpData = GetHelpForElementRegistration(registration);
            }

            return helpData;
        }

        /// <summary>
        /// Copies the registration's own outcome and input descriptions, with no stored help text
        /// or link.
        /// </summary>
        public static ToolboxHelpDisplayData GetHelpForElementRegistration(ElementRegistration registration)
        {
            return new ToolboxHelpDisplayData
            {
                Outcomes = ConvertToClient(registration.OutcomeData),
                Inputs = ConvertToClient(registration.InputData)
            };
        }

        public static ToolboxHelpDisplayData GetHelpDataForClass(string className, bool submit)
        {
            try
            {
                if (string.IsNullOrEmpty(className))
                    return null;

                // Class help is cached under "CLASS-" plus the full class name, e.g. "CLASS-A.B".
                var cache = EntityCache<ToolboxHelp>.GetCache();
                string helpKey = "CLASS-" + className;
                var help = cache.GetById(helpKey);

                var classType = TypeUtilities.FindTypeByFullName(className, true);
                // The class is built through its parameterless constructor so its inputs and
                // outcomes can be read. If finding or building it throws, the outer catch logs the
                // error and null is returned.
                object instance = Activator.CreateInstance(classType);

                // Stored help counts only when it has a link or text, so a pending placeholder
                // without either falls through.
                if (help != null)
                    if (help.Url != null || help.HelpText != null)
                        return CreateHelpData(help, instance);

                if (submit)
                    if (help == null || !help.WaitingOnData)
                    {
                        if (CanSubmit(classType))
                        {
                            try
                            {
                                if (instance != null)
                                {
                                    PropertyDefinition[] propertyList = GetPropertyDefinitions(instance);
                                    Outcome[] outcomes = GetOutcomes(instance);
                                    string elementType = GetStepName(instance);
                                    var helpSubmitter = new HelpDataServiceRest();
                                    helpSubmitter.CallHelpCreator(helpKey, elementType, classType.Name, propertyList, outcomes);

                                    // This record marks the request as pending, and it also
                                    // becomes the help passed to CreateHelpData below, so the
                                    // result carries its id.
                                    help = new ToolboxHelp
                                    {
                                        ToolboxHelpId = helpKey,
                                        WaitingOnData = true
                                    };
                                    new ORM<ToolboxHelp>().Store(help);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed submission is only logged, and the method still returns
                                // help built from the instance.
                                log.Debug(ex, ex.Message);
                            }
                        }
                    }

                // Reached with stored help lacking text, with the new placeholder or with null;
                // inputs and outcomes still come from the instance in every case.
                return CreateHelpData(help, instance);
            }
            catch (Exception ex)
            {
                log.Debug(ex, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Gets method help when the step wraps an InvokeMethodStep and class help for the wrapped
        /// step's type otherwise, with submission allowed in both cases.
        /// </summary>
        public static ToolboxHelpDisplayData GetHelp(FlowStep step)
        {
            ToolboxHelpDisplayData helpData = null;
            var mis = step.WrappedStep as InvokeMethodStep;
            if (mis != null)
            {
                // When the lookup returns null, a new empty display object receives the step data
                // below.
                helpData = GetHelpDataForMethod(mis.ClassName, mis.MethodName, true) ?? new ToolboxHelpDisplayData();
            }
            else
            {
                helpData = GetHelpDataForClass(step.WrappedStep.GetType().FullName, true) ?? new ToolboxHelpDisplayData();
            }

            // The step's own outcome scenarios and inputs replace whatever the lookup filled in.
            helpData.Outcomes = ConvertToClient(step.OutcomeScenarios);
            helpData.Inputs = ConvertToClient(step.InputData);

            return helpData;
        }

        /// <summary>
        /// Names the element kind sent to the help creator. Checks run in order, so an object
        /// matching several gets the first, and no match gives an empty string.
        /// </summary>
        private static string GetStepName(Object obj)
        {
            string elementType = "";

            if (obj is IStep) elementType = "Step";
            else if (obj is IRuleStep) elementType = "RuleStep";
            else if (obj is Report.IReportDataSource) elementType = "ReportDataSource";
            else if (obj is Report.IReportFilter) elementType = "ReportFilter";
            else if (obj is InlineField) elementType = "InlineField";
            return elementType;
        }

        public static ToolboxHelpDisplayData GetHelpDataForMethod(string className, string methodName, bool submit, MethodType methodType = MethodType.Flow)
        {
            try
            {
                if (string.IsNullOrEmpty(className) || string.IsNullOrEmpty(methodName))
                    return null;

                // Both keys are built up front: class A.B with method Run gives
                // "FLOW_METHOD-A.B.Run" and "RULE_METHOD-A.B.Run", and methodType picks the one
                // that is read.
                string flowKey = $"FLOW_METHOD-{className}.{methodName}";
                string ruleKey = $"RULE_METHOD-{className}.{methodName}";
                string key = null;
                if (methodType == MethodType.Flow)
                    key = flowKey;
                else if (methodType == MethodType.Rule)
                    key = ruleKey;

                var cache = EntityCache<ToolboxHelp>.GetCache();
                var help = cache.GetById(key);

                Type t = TypeUtilities.FindTypeByFullName(className, true);
                // Reflection on the method supplies inputs and the outcome even when stored help
                // exists.
                var methodInfo = GetMethodStepInfo(className, methodName, t);

                if (help != null)
                    if (help.Url != null || help.HelpText != null)
                        return CreateHelpData(help, methodInfo);


                if (submit)
                    if (help == null || !help.WaitingOnData)
                    {
                        if (CanSubmit(t))
                        {
                            var helpSubmitter = new HelpDataServiceRest();
                            // A class can carry both registration attributes, and then both a flow
                            // and a rule description are submitted.
                            if (methodInfo.IsFlowStep)
                            {
                                helpSubmitter.CallHelpCreator(flowKey, "FlowMethod", methodName, methodInfo.PropertiesInfo, new[] { methodInfo.Outcome });
                                new ORM<ToolboxHelp>().Store(new ToolboxHelp
                                {
                                    ToolboxHelpId = key,
                                    WaitingOnData = true
                                });
                            }
                            if (methodInfo.IsRuleStep)
                            {
                                helpSubmitter.CallHelpCreator(ruleKey, "RuleMethod", methodName, methodInfo.PropertiesInfo, new[] { methodInfo.Outcome });
                                new ORM<ToolboxHelp>().Store(new ToolboxHelp
                                {
                                    ToolboxHelpId = key,
                                    WaitingOnData = true
                                });
                            }
                        }
                    }

                return CreateHelpData(help, methodInfo);
            }
            catch (Exception ex)
            {
                // Logs the class and method name with the error, then falls through to return
                // null.
                log.Info(ex, "Could not fetch help for " + className + "." + methodName + ".  " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Lists an element's inputs. Data descriptions from IDataConsumer come first, then public
        /// instance properties that carry PropertyClassificationAttribute and none of the hidden,
        /// hidden-by-value or read-only editor attributes.
        /// </summary>
        public static PropertyDefinition[] GetPropertyDefinitions(object obj)
        {
            List<PropertyDefinition> propertyDefinitions = new List<PropertyDefinition>();
            if (obj is IDataConsumer)
            {
                DataDescription[] inputData = ((IDataConsumer)obj).InputData;
                propertyDefinitions.AddRange(ConvertToClient(inputData));
            }
            // DeclaredOnly leaves out properties inherited from base classes.
            var props = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            foreach (PropertyInfo propInfo in props)
            {
                if (Attribute.IsDefined(propInfo, typeof(PropertyClassificationAttribute)) && !Attribute.IsDefined(propInfo, typeof(PropertyHiddenAttribute))  && !Attribute.IsDefined(propInfo, typeof(ReadonlyEditorAttribute)) && !Attribute.IsDefined(propInfo, typeof(PropertyHiddenByValueAttribute)))
                {
                    PropertyClassificationAttribute attr = (PropertyClassificationAttribute)Attribute.GetCustomAttribute(propInfo, typeof(PropertyClassificationAttribute));
                    // A non-empty OverridePropertyName replaces the property's own name.
                    string name = !string.IsNullOrEmpty(attr.OverridePropertyName) ? attr.OverridePropertyName : propInfo.Name;
                    propertyDefinitions.Add(new PropertyDefinition
                    {
                        PropertyName = name,
                        PropertyType = propInfo.PropertyType.Name,
                        IsArray = propInfo.PropertyType.IsArray
                    });
                }
            }
            return propertyDefinitions.ToArray();
        }

        /// <summary>
        /// Maps data descriptions to client definitions, using the short type name and the list
        /// flag as IsArray.
        /// </summary>
        private static PropertyDefinition[] ConvertToClient(DataDescription[] descriptions)
        {
            return descriptions.Select(p => new PropertyDefinition
            {
                PropertyName = p.Name,
                PropertyType = p.Type.Name,
                IsArray = p.IsList
            }).ToArray();
        }

        /// <summary>
        /// Describes a method for help: its parameters become inputs, and one outcome named
        /// "Output" with a single "Done" entry is built. Empty names or no matching method give
        /// null.
        /// </summary>
        public static MethodStepInfo GetMethodStepInfo(string className, string methodName, Type t)
        {
            if (string.IsNullOrEmpty(className) || string.IsNullOrEmpty(methodName))
                return null;

            // Matches declared public static or instance methods by name, ignoring case, and takes
            // the first match, so overloads are not told apart.
            var methodInfo = t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(z => z.Name.Equals(methodName, StringComparison.InvariantCultureIgnoreCase));
            if (methodInfo == null)
                return null;

            // Both flags read attributes on the class itself, not inherited ones, and decide which
            // submissions GetHelpDataForMethod sends.
            bool isRuleStep = t.GetCustomAttribute(typeof(AutoRegisterMethodsAsRuleStepsAttribute), false) != null;
            bool isFlowStep = t.GetCustomAttribute(typeof(AutoRegisterMethodsOnClassAttribute), false) != null;

            var outcome = new Outcome
            {
                Name = "Output",
                Outputs = new PropertyDefinition[]{
                        new PropertyDefinition
                        {
                            // IsArray comes from the return type, and PropertyType holds the
                            // reflected member kind as text.
                            IsArray = methodInfo.ReturnType.IsArray,
                            PropertyName = "Done",
                            PropertyType = methodInfo.MemberType.ToString()
                        }}
            };

            var parameters = methodInfo.GetParameters();

            return new MethodStepInfo
            {
                PropertiesInfo = parameters.Select(parameter => new PropertyDefinition
                {
                    PropertyName = parameter.Name,
                    PropertyType = parameter.ParameterType.Name,
                    IsArray = parameter.ParameterType.IsArray
                }).ToArray(),
                Outcome = outcome,
                IsRuleStep = isRuleStep,
                IsFlowStep = isFlowStep,
                ClassName = className,
                MethodName = methodName
            };
        }

        public static ToolboxHelpDisplayData GetHelpDataForFormOrPageElement(string[] path, string elementName, bool submit)
        {
            return null;
        }

        /// <summary>
        /// Allows submission only for non-dynamic assemblies. The assembly must be the one defining
        /// IStep, or be loaded from a path containing "modules" with a full name that starts with a
        /// fixed prefix. Because &amp;&amp; binds tighter than ||, the path and name checks form
        /// one alternative.
        /// </summary>
        private static bool CanSubmit(Type t)
        {
            return t != null && !t.Assembly.IsDynamic
           && (t.Assembly == typeof(IStep).Assembly
           || t.Assembly.Location != null &&
           t.Assembly.Location.Contains("modules") && t.Assembly.FullName.StartsWith("Decisions"));
        }

        /// <summary>
        /// Objects that are not IDataProducer give null, so they show no outcomes.
        /// </summary>
        public static Outcome[] GetOutcomes(object obj)
        {
            IDataProducer dataProduce = obj as IDataProducer;
            if (dataProduce == null)
                return null;

            return ConvertToClient(dataProduce.OutcomeScenarios);
        }

        /// <summary>
        /// Keeps one outcome per exit point. A null array gives null, and an outcome without output
        /// data gets null Outputs. Types use the full type text, not the short name used for
        /// inputs.
        /// </summary>
        private static Outcome[] ConvertToClient(OutcomeScenarioData[] outcomes)
        {
            if (outcomes == null)
                return null;

            return outcomes.Select(outcome => new Outcome
            {
                Name = outcome.ExitPointName,
                Outputs = outcome.OutputData == null ? null : outcome.OutputData.Select(pd => new PropertyDefinition
                {
                    PropertyName = pd.Name,
                    PropertyType = pd.Type.ToString(),
                    IsArray = pd.IsList
                }).ToArray()
            }).ToArray();
        }

        /// <summary>
        /// Text and link come from the stored help when present and are null otherwise. The outcome
        /// array always has one slot, which is null when methodInfo is null.
        /// </summary>
        public static ToolboxHelpDisplayData CreateHelpData(ToolboxHelp help, MethodStepInfo methodInfo)
        {
            return new ToolboxHelpDisplayData(help?.HelpText, help?.HelpText, help?.Url, "Documentation")
            {
                Outcomes = new Outcome[] { methodInfo?.Outcome },
                Inputs = methodInfo?.PropertiesInfo,
                ToolboxHelpId = help?.ToolboxHelpId
            };
        }

        /// <summary>
        /// Same shape for class help, with outcomes and inputs read from the element instance.
        /// </summary>
        public static ToolboxHelpDisplayData CreateHelpData(ToolboxHelp help, object obj)
        {
            return new ToolboxHelpDisplayData(help?.HelpText, help?.HelpText, help?.Url, "Documentation")
            {
                ToolboxHelpId = help?.ToolboxHelpId,
                Outcomes = GetOutcomes(obj),
                Inputs = GetPropertyDefinitions(obj)
            };
        }
    }
}
