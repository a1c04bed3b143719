/*
 * Flow step that calls a .NET method through reflection, chosen by class name, method name and
 * parameter signature. GetMethodInfo resolves the MethodInfo and caches it, loading the recorded
 * assembly when the class is not found. When several overloads share the name, it matches the
 * signature built by GetParmString, which BeforeWrite refreshes before the step is written.
 * InputData, DefaultInputs and OutcomeScenarios describe the method's parameters and return value
 * to the designer. Run pulls each argument by parameter name from the step data, converts it if
 * needed, invokes the method and returns any result as "Output" under the "Done" outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties.Attributes;
using ExceptionUtilities = TorveNor.ExceptionUtilities;
using System.ServiceModel;
using System.Runtime.ExceptionServices;

namespace TorveNor.Design.Flow.StepImplementations
{
    /// <summary>
    /// Only the WritableValue fields are persisted; methodInfo, inputsCache and target are filled
    /// lazily in this class from that persisted state.
    /// </summary>
    [Writable]
    public class InvokeMethodStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataConsumerMetadataProvider, IHandlesCreationInfo, IDefaultInputMappingStep, IBeforeWrite
    {

        /// <summary>
        /// Full assembly name recorded by the constructor; GetMethodInfo loads it when className
        /// cannot be found among loaded types.
        /// </summary>
        [WritableValue]
        private string assemblyName;

        [WritableValue]
        private string className;

        [WritableValue]

        private string methodName;

        private readonly Log log = new Log("FlowStep");

        /// <summary>
        /// When true, Run calls InvokeMethodUtility.ThrowErrorIfNullIsNotAllowed on the arguments
        /// before invoking.
        /// </summary>
        [WritableValue]

        private bool throwErrorIfNullIsNotExpected;

        /// <summary>
        /// Parameter signature in the GetParmString format, used only to choose between overloads
        /// with the same name.
        /// </summary>
        [WritableValue]
        private string parmSignature;


        public InvokeMethodStep() { }

        /// <summary>
        /// Rejects empty names and resolves the class immediately so its assembly's full name can
        /// be stored; throws if the class cannot be found.
        /// </summary>
        public InvokeMethodStep(string className, string methodName, string parmString)
        {
            if (string.IsNullOrEmpty(className)) throw new ArgumentException("className cannot be null nor empty", "className");
            if (string.IsNullOrEmpty(methodName)) throw new ArgumentException("methodName cannot be null nor empty", "methodName");
            this.className = className;
            this.methodName = methodName;
            // parmString may be null; GetMethodInfo then takes the first overload with a matching
            // name.
            this.parmSignature = parmString;
            Type type = TypeUtilities.FindTypeByFullName(className, true);
            if (type == null) throw new Exception(string.Format("class '{0}' was not found", className));
            this.assemblyName = type.Assembly.GetName().FullName;
        }

        /// <summary>
        /// Returns an empty array when the method cannot be resolved, so callers' loops over the
        /// parameters do nothing.
        /// </summary>
        private System.Reflection.ParameterInfo[] GetParametersInfo()
        {
            MethodInfo methodInfo = GetMethodInfo();
            if (methodInfo == null) return new ParameterInfo[0];
            return methodInfo.GetParameters();
        }

        /// <summary>
        /// Only non-null lookup results are stored here, so a failed lookup is retried on every
        /// GetMethodInfo call.
        /// </summary>
        private MethodInfo methodInfo = null;

        [EmptyStringRule]
        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string MethodName
        {
            // The setter discards the value, so the name shown in the editor can only come from
            // the constructor or the persisted field.
            get { return methodName; }
            set { }
        }

        [EmptyStringRule]
        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string ClassName
        {
            get { return this.className; } set { }
        }


        [EmptyStringRule]
        [PropertyHidden]
        public string AssemblyName { get { return this.assemblyName; } }

        [PropertyHidden]
        public bool ContainsCanNotBeNullParameter { get => InvokeMethodUtility.ContainsCanNotBeNullParameter(GetMethodInfo()); }

        [PropertyClassification(new string[] { "Settings" }, "Throw Error if Null is Not Expected", 0)]
        [PropertyHiddenByValue(nameof(ContainsCanNotBeNullParameter), true, false)]
        public bool ThrowErrorIfNullIsNotExpected { get => this.throwErrorIfNullIsNotExpected; set => this.throwErrorIfNullIsNotExpected = value; }


        public virtual MethodInfo GetMethodInfo()
        {
            // Once cached, the method is returned without any further type or overload lookup.
            if (methodInfo != null) return methodInfo;

            Type type = TypeUtilities.FindTypeByFullName(className, false);
            if (type == null)
            {
                // try loading the assembly
                if (assemblyName != null)
                {
                    log.Debug("loading assembly '{0}'", assemblyName);

                    // A failure to load the assembly or to find the type afterwards is logged and
                    // returns null without caching.
                    try
                    {
                        Assembly.Load(assemblyName);
                        type = TypeUtilities.FindTypeByFullName(className, true);
                    }
                    catch (Exception)
                    {
                        log.Warn("assembly '{0}' was not loaded", assemblyName);
                        return null;
                    }
                }

                // Reached with a null type when no assembly name is stored or the retried lookup
                // returned null.
                if (type == null)
                {
                    log.Warn("could not find type: {0}", className);
                    return null;
                }
            }


            // Type.GetMethods returns public methods only, so non-public methods with this name
            // are never matched.
            var methodInfoMatches = type.GetMethods().Where(m => m.Name == this.methodName).ToArray();
            if( methodInfoMatches == null || methodInfoMatches.Length == 0)
            {
                // Falls through to return the methodInfo field, which is still null here.
                log.Warn("could not find method on type [{0}] method name: {1}", className, methodName);
            }
            else if (methodInfoMatches.Length == 1)
            {
                // A single match is taken even when its parameters differ from parmSignature.
                this.methodInfo = methodInfoMatches[0];
            }
            else
            {
                // With a stored signature, the first overload whose GetParmString equals it wins,
                // and if none equals it the result stays null. Without a signature, the first
                // overload with this name in GetMethods order is taken.
                foreach (MethodInfo info in type.GetMethods())
                {
                    if (info.Name == this.methodName)
                    {
                        if (!string.IsNullOrWhiteSpace(this.parmSignature))
                        {

                            if (GetParmString(info) == this.parmSignature)
                            {
                                methodInfo = info;
                                break;
                            }
                        }
                        else
                        {
                            methodInfo = info;
                            break;
                        }
                    }
                }
            }

            return methodInfo;
        }

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Starts empty, so an unresolved method or a throwing management method offers no
                // outcomes at all.
                OutcomeScenarioData[] outcomeScenarios = new OutcomeScenarioData[0];

                MethodInfo info = GetMethodInfo();
                if (info != null)
                {
                    if (info.ReturnType == null || info.ReturnType == typeof(void))
                    {
                        // Handle Throw scenarios
                        if (info.DeclaringType.Name == "FlowManagementSteps" && info.Name.Contains("Throw"))
                        {
                            // Outcome scenarios will remain as an empty collection
                        }
                        else
                        {
                            outcomeScenarios = new OutcomeScenarioData[]
                            {
                               new OutcomeScenarioData("Done")
                            };
                        }
                    }
                    else
                    {
                        // The output description uses GetInnerType of the return type, with
                        // IsArray and IsNullable taken from the declared return type.
                        Type retType = info.ReturnType.GetInnerType();
                        DataDescription outcomeData = new DataDescription(retType, "Output", info.ReturnType.IsArray, info.ReturnType.IsNullable(), false);
                        outcomeScenarios = new OutcomeScenarioData[]
                        {
                            new  OutcomeScenarioData("Done", new DataDescription[]{outcomeData})
                        };
                    }
                }

                return outcomeScenarios;
            }
        }

        /// <summary>
        /// Unlike the design-time members, which return null or empty when the method is
        /// unresolved, Run throws.
        /// </summary>
        public virtual ResultData Run(StepStartData data)
        {
            MethodInfo i = GetMethodInfo();

            if (i == null)
            {
                throw new Exception("could not find method on type [" + className + "] method name: " + methodName);
            }

            List<object> parms = new List<object>();
            System.Collections.Generic.IList<KeyValuePairDataStructure> dataVales = data.GetDataValues();
            // With no data values, parms stays empty. A method with parameters then fails in
            // Invoke with TargetParameterCountException, which is reported as "Incorrect Parmater
            // Count".
            if (dataVales != null && dataVales.Count != 0)
            {
                foreach (ParameterInfo info in GetParametersInfo())
                {
                    // look up the value using the parm name
                    object val = data[info.Name];
                    if (val == null)
                    {
                        parms.Add(null);
                    }
                    else
                    {
                        // Values already of the parameter type or assignable to it pass unchanged;
                        // anything else goes through TypeUtilities.ChangeType, which may throw
                        // before the try block.
                        if (val.GetType() == info.ParameterType || info.ParameterType.IsInstanceOfType(val))
                        {
                            parms.Add(val);
                        }
                        else
                        {
                            parms.Add(TypeUtilities.ChangeType(val, info.ParameterType));
                        }
                    }

                }
            }

            object retVal = null;
            try
            {
                if(this.ThrowErrorIfNullIsNotExpected)
                    InvokeMethodUtility.ThrowErrorIfNullIsNotAllowed(i, parms.ToArray());

                // MethodInfo.Invoke returns null for void methods, so they produce no "Output"
                // entry below.
                retVal = i.Invoke(this.GetMethodTarget(i), parms.ToArray());
            }
            catch (TargetParameterCountException e)
            {
                throw new Exception("Incorrect Parmater Count, Data Not Mapped Correctly", e);
            }
            catch (Exception e)
            {
                e = ExceptionUtilities.GetFirstNonReflectionException(e);
                // Business rule and API exceptions, and any exception from a method marked with
                // ThrowsExceptionAttribute, reach the caller as they are. All others are wrapped
                // with the method and class names.
                if (e is BusinessRuleException || e is APIException || i.GetCustomAttribute<ThrowsExceptionAttribute>() != null)
                {
                    // Rethrows the unwrapped exception tested above, keeping its stack trace.
                    ExceptionDispatchInfo.Capture(e).Throw();
                    // Never reached because Capture(...).Throw() does not return; it keeps this
                    // branch ending in a throw so the catch cannot fall through to building a
                    // result.
                    throw;
                }
                else
                {
                    throw new Exception("Exception invoking method " + i.Name + " on class " + i.DeclaringType.Name, e);
                }
            }


            // A null return value leaves the result with the outcome name only and no "Output"
            // key.
            ResultData resultData = new ResultData("Done");
            if (retVal != null)
            {
                resultData.Add("Output", retVal);
            }

            return resultData;
        }

        /// <summary>
        /// Instance methods get one object of the declaring type, created by its parameterless
        /// constructor on first use and reused for every later Run of this step. Static methods get
        /// a null target.
        /// </summary>
        protected virtual object GetMethodTarget(MethodInfo i)
        {
            if (target == null && !i.IsStatic)
            {
                target = Activator.CreateInstance(i.DeclaringType);
            }

            return target;
        }


        private DataDescription[] inputsCache = null;
        private object target = null;

        [PropertyHidden]
        public DataDescription[] InputData
        {
            get
            {
                // Returns null rather than an empty array when the method is unresolved or takes
                // no parameters.
                if (GetMethodInfo() == null) return null;
                else if (GetMethodInfo().GetParameters() == null || GetMethodInfo().GetParameters().Length == 0)
                {
                    return null;
                }
                else
                {
                    // Built once per step instance; later changes to the resolved method do not
                    // refresh it.
                    if (inputsCache != null)
                    {
                        return inputsCache;
                    }
                    else
                    {
                        List<DataDescription> ret = new List<DataDescription>();
                        foreach (ParameterInfo pInfo in GetParametersInfo())
                        {
                            // Out parameters are left out here, but Run still passes a value for
                            // them by name.
                            if (pInfo.IsOut)
                            {
                                // out parameters are not supported, so skip them
                                continue;
                            }

                            Type retType = pInfo.ParameterType.GetInnerType();
                            DataDescription dataD = new DataDescription(retType, pInfo.Name, pInfo.ParameterType.IsArray, pInfo.ParameterType.IsNullable(), false);
                            // The editor attribute is looked up with inheritance, while the
                            // classification attribute below is not.
                            PropertyEditorAttribute editorAtt = pInfo.GetCustomAttributes(typeof(PropertyEditorAttribute), true)
                                .Cast<PropertyEditorAttribute>().FirstOrDefault();

                            if (editorAtt != null) dataD.EditorAttribute = editorAtt;

                            PropertyClassificationAttribute att = pInfo.GetCustomAttributes(typeof(PropertyClassificationAttribute), false)
                                .Cast<PropertyClassificationAttribute>().FirstOrDefault();
                            // OverridePropertyName only changes the displayed name; the data name
                            // stays the parameter name that Run looks up.
                            if (att != null && att.OverridePropertyName != null)
                                dataD.DisplayName = att.OverridePropertyName;

                            ret.Add(dataD);
                        }

                        inputsCache = ret.ToArray();

                        return ret.ToArray();
                    }
                }
            }
        }


        /// <summary>
        /// Returns null when there is nothing to report. Only a name pair that resolves to no
        /// method gives a breaking issue, while an exception during lookup gives a non-breaking one
        /// carrying its message.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            try
            {
                MethodInfo info = null;
                if(!string.IsNullOrEmpty(this.MethodName) && !string.IsNullOrEmpty(this.ClassName))
                {
                    info = GetMethodInfo();
                    if(info == null)
                    {
                        return new[] { new ValidationIssue(this, "could not find method on type [" + this.className + "] method name: " + this.methodName){IsBreakingIssue = true } };
                    }
                }
            }
            catch (Exception e)
            {
                return new[] { new ValidationIssue(this, e.Message) };
            }

            return null;
        }

        /// <summary>
        /// Returns the classification node and order of the parameter whose name matches; null if
        /// no parameter matches or it has no classification node.
        /// </summary>
        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            foreach (ParameterInfo pInfo in GetParametersInfo())
            {
                if (pInfo.Name == data.Name)
                {
                    PropertyClassificationAttribute att = pInfo.GetCustomAttributes(typeof(PropertyClassificationAttribute), false)
                        .Cast<PropertyClassificationAttribute>().FirstOrDefault();
                    if (att == null || att.Node == null) return null;
                    return new DataDescriptionInformation(att.Node, att.Order);
                }
            }
            return null;
        }

        /// <summary>
        /// Other creation info types are ignored. The step must already be attached to its flow
        /// step, because every named pair is added there as an input mapping.
        /// </summary>
        public void Handle(StepCreationInfo rawInfo)
        {
            InvokeMethodStepCreationInfo info = rawInfo as InvokeMethodStepCreationInfo;
            if (info == null) return;

            if (this.FlowStep == null) throw new InvalidOperationException("This step is not yet linked with a flow step.");

            foreach (DataPair pair in info.Params ?? new DataPair[0])
            {
                if (pair == null || string.IsNullOrWhiteSpace(pair.Name))
                {
                    continue;
                }

                this.FlowStep.AddInputMapping(this.CreateMapping(pair.Name, pair.OutputValue));
            }
        }

        private IInputMapping CreateMapping(string dataName, object value)
        {
            // A string prefixed "flow: " (with the space) becomes a path lookup; for example
            // "flow: Order.Id" maps DataPath "Order.Id". Any other value, strings included, is a
            // constant.
            if (value is string && ((string)value).StartsWith("flow: "))
            {
                string path = ((string)value).Substring("flow: ".Length);
                return new SelectValueInputMapping
                {
                    InputDataName = dataName,
                    DataPath = path
                };
            }
            else
            {
                // constant value
                return new ConstantInputMapping
                {
                    InputDataName = dataName,
                    Value = value
                };
            }
        }

        /// <summary>
        /// Joins parameter type short names with commas, appending "[]" for array types. For
        /// example (string s, int n) gives "String,Int32", and a method without parameters gives
        /// "NoParms". Namespaces are not included, so same-named types in different namespaces
        /// produce equal signatures.
        /// </summary>
        public static string GetParmString(MethodInfo mi)
        {
            List<string> retVal = new List<string>();
            foreach (ParameterInfo pInfo in mi.GetParameters())
            {
                if (pInfo.ParameterType.IsArray)
                {
                    retVal.Add(pInfo.ParameterType.Name + "[]");
                }
                else
                {
                    retVal.Add(pInfo.ParameterType.Name);
                }
            }
            if (retVal.Count == 0) return "NoParms";
            return string.Join(",", retVal.ToArray());
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                List<IInputMapping> retVal = new List<IInputMapping>();
                MethodInfo q = GetMethodInfo();
                if (q == null) return new IInputMapping[0];


                if (q.GetParameters() != null)
                {
                    foreach (ParameterInfo parm in q.GetParameters())
                    {
                        // ParameterInfo.DefaultValue is DBNull.Value when a parameter has no
                        // default, so only real non-null defaults become constant mappings.
                        if (parm.DefaultValue != null && parm.DefaultValue.GetType() != typeof(DBNull))
                        {
                            retVal.Add(new ConstantInputMapping()
                            {
                                InputDataName = parm.Name,
                                Value = parm.DefaultValue
                            });
                        }
                        else if (parm.GetCustomAttribute<IgnoreMappingDefaultAttribute>() != null)
                        {
                            retVal.Add(new IgnoreInputMapping() { InputDataName = parm.Name});
                        }

                    }
                }

                return retVal.ToArray();
            }
        }

        /// <summary>
        /// Stores the signature of the method actually resolved, so reading the step back picks the
        /// same overload; an unresolved method keeps the old signature.
        /// </summary>
        public void BeforeWrite()
        {
            if (this.GetMethodInfo() != null) this.parmSignature = GetParmString(GetMethodInfo());
        }

        public override string ToString()
        {
            if (this.MethodName != null)
            {
                return "Invoke " + this.MethodName;
            }
            return base.ToString();
        }
    }
}
