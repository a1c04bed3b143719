/*
 * Turns methods and simple checks into boolean rule steps that a rule can evaluate.
 * InvokeMethodRuleStep wraps a public method that returns bool and takes at least one parameter:
 * the first parameter becomes the anchor and the rest become mapped inputs. The step persists only
 * the assembly, class and method names plus a parameter signature, and resolves and caches the
 * MethodInfo lazily through GetMethodInfo, which almost every member calls. Lifecycle hooks keep
 * this state in line: BeforeWrite records the signature, and ReadComplete and BeforeEvaluate
 * rebuild the anchor and verb text. IsBetweenStep compares strings, and the two list steps test
 * whether the anchor list has elements.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Xml.Serialization;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor;
using System.Reflection;
using System.Collections;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ProjectConversion;


namespace TorveNor.Design.Flow.CoreRuleSteps
{
    /// <summary>
    /// The InvokeMethodRuleStep class allows for all public methods on any class-type that return
    ///     boolean values and have at least one argument (first argument is the anchor) to be 
    ///     utilized in design time within rules as a flow step where the first argument will be the anchor
    ///     and the remaining arguments will be resolved as data mapping inputs.
    /// </summary>
    public class InvokeMethodRuleStep : AbstractRuleStep, IReadComplete, IDefaultInputMappingStep, IValidationSource, IBeforeWrite, IBeforeEvaluateStep, IAddedToRule, IExpressionProvider
    {
        /// <summary>
        /// The three name fields below are the persisted identity of the method; GetMethodInfo
        /// rebuilds the MethodInfo from them after the step is read back.
        /// </summary>
        [WritableValue]
        private string assemblyName;
        [WritableValue]
        private string className;
        [WritableValue]
        private string methodName;
        [WritableValue]
        private string verbName;
        /// <summary>
        /// Only consulted by Run, which checks null arguments when it is true; AddedToRule sets it
        /// to true, while the serialization constructor leaves it false.
        /// </summary>
        [WritableValue]
        private bool throwErrorIfNullIsNotExpected;

        /// <summary>
        /// Cache for the resolved method. It is not marked WritableValue, so it starts null after
        /// deserialization and GetMethodInfo fills it on first use.
        /// </summary>
        private MethodInfo methodInfo;
        /// <summary>
        /// Comma-joined parameter type names written by BeforeWrite; GetMethodInfo uses it to
        /// choose among overloads that share methodName.
        /// </summary>
        [WritableValue]
        private string parmSignature;

        private static Log log = new Log("FlowStep");

        /// <summary>
        /// Do nothing, used for serialization
        /// </summary>
        public InvokeMethodRuleStep()
        {
        }

        /// <summary>
        /// Creates a new InvokeMethodRuleStep for that class type, method name
        /// </summary>
        /// <param name="typeFullName"></param>
        /// <param name="methodName"></param>
        public InvokeMethodRuleStep(string typeFullName, string methodName)
            : this(typeFullName, methodName, null)
        {
        }

        /// <summary>
        /// Creates a new InvokeMethodRuleStep for that class type, method name
        /// </summary>
        /// <param name="t"></param>
        /// <param name="mi"></param>
        /// <param name="verbName"></param>
        public InvokeMethodRuleStep(Type t, MethodInfo mi, string verbName)
        {
            // The MethodInfo is cached as given, so this constructor never searches by name;
            // CheckMethodInfoOnConstructor still validates it.
            if (t == null) throw new ArgumentNullException("t");
            if (mi == null) throw new ArgumentNullException("mi");

            this.className = t.FullName;
            this.assemblyName = t.Assembly.GetName().FullName;
            this.methodInfo = mi;
            this.methodName = mi.Name;
            this.verbName = verbName;

            // methodName here is the field just set from mi.Name and is used only in the error
            // message.
            this.CheckMethodInfoOnConstructor(methodName, mi);
        }

        /// <summary>
        /// Creates a new InvokeMethodRuleStep for that class type, method name.  Provides the verbname as the text that will be shown
        ///     in the verb position on the rule step.  If verb names are left empty, they will default to the camel cased version of the
        ///     method name.
        /// </summary>
        /// <param name="typeFullName"></param>
        /// <param name="methodName"></param>
        /// <param name="verbName"></param>
        public InvokeMethodRuleStep(string typeFullName, string methodName, string verbName)
        {
            if (string.IsNullOrEmpty(typeFullName)) throw new ArgumentNullException("typeFullName");
            if (string.IsNullOrEmpty(methodName)) throw new ArgumentNullException("methodName");

            this.className = typeFullName;
            this.methodName = methodName;
            this.verbName = verbName;

            // Resolves the type once to learn its assembly name, which GetMethodInfo later needs
            // for Assembly.Load when the type is not yet available.
            var t = TypeUtilities.FindTypeByFullName(className, true);
            if (t == null) throw new ArgumentException(string.Format("Type not found: '{0}'.", className), "typeFullName");
            assemblyName = t.Assembly.GetName().FullName;

            // No signature has been recorded yet, so if the type has overloads with this name, the
            // first one GetMethods returns is taken.
            var mi = GetMethodInfo();
            this.CheckMethodInfoOnConstructor(methodName, mi);
        }

        /// <summary>
        /// Shared validation for both constructors: the method must exist, return exactly
        /// System.Boolean and take at least one parameter, because that parameter becomes the
        /// anchor. Once the checks pass, it fills AnchorData and VerbInfo from the given method.
        /// </summary>
        private void CheckMethodInfoOnConstructor(string methodName, MethodInfo methodInfo)
        {
            if (methodInfo == null)
                throw new LoggedException("could not find method on type [" + this.className + "] method name: " + methodName);

            if (methodInfo.ReturnType != typeof(bool))
                throw new ArgumentException("Only methods that return System.Boolean can be registered as a rule step.", "methodName");

            if ((methodInfo.GetParameters() ?? new ParameterInfo[0]).Length == 0)
                throw new ArgumentException("Only methods that have at least one parameter can be registered as a rule step.", "methodName");

            this.RefreshAnchorData(methodInfo);
        }

        /// <summary>
        /// Flag to determine whether or not the method contains a can't be null parameter
        /// </summary>
        [PropertyHidden]
        public bool ContainsCanNotBeNullParameter
        {
            get
            {
                // Resolves the method on every read; PropertyHiddenByValue on
                // ThrowErrorIfNullIsNotExpected depends on this value.
                return InvokeMethodUtility.ContainsCanNotBeNullParameter(GetMethodInfo());
            }
        }

        /// <summary>
        /// Flag to determine whether a method that contains a can't be null parameter should throw an error if the argument is null
        /// </summary>
        [PropertyClassification(new string[] { "Settings" }, "Throw Error if Null is Not Expected", 0)]
        [PropertyHiddenByValue("ContainsCanNotBeNullParameter", true, false)]
        public bool ThrowErrorIfNullIsNotExpected
        {
            get
            {
                return throwErrorIfNullIsNotExpected;
            }
            set
            {
                this.throwErrorIfNullIsNotExpected = value;
            }
        }

        /// <summary>
        /// Gets the name of the method to invoke.
        /// </summary>
        [EmptyStringRule]
        [PropertyHidden]
        public string MethodName { get { return methodName; } }

        /// <summary>
        /// Gets the full name of the Type containing the method.
        /// </summary>
        [EmptyStringRule]
        [PropertyHidden]
        public string ClassName { get { return className; } }

        [EmptyStringRule]
        [PropertyHidden]
        public string AssemblyName { get { return assemblyName; } }

        [PropertyHidden]
        public string VerbName { get { return verbName; } }

        /// <summary>
        /// Lists every method parameter after the first, because the first is the anchor and is
        /// described by AnchorData. For example, bool M(string a, int b, int c) yields inputs b and
        /// c. If the method cannot be resolved, or resolving throws, the list is empty rather than
        /// failing.
        /// </summary>
        [PropertyHidden]
        public override DataDescription[] InputData
        {
            get
            {
                try
                {
                    if (GetMethodInfo() == null)
                    {
                        return new DataDescription[0];
                    }

                    return
                        (GetMethodInfo().GetParameters() ?? new ParameterInfo[0])
                        .Skip(1)
                        .Select(p =>
                        {
                            DataDescription anchor = GetInputDataDescription(p);

                            return anchor;
                        }).ToArray();
                }
                catch
                {
                    return new DataDescription[0];
                }
            }
        }

        /// <summary>
        /// After deserialization only the names are present, so the anchor and verb text are
        /// rebuilt from the resolved method.
        /// </summary>
        public void ReadComplete()
        {
            RefreshAnchorData();
        }

        public void BeforeEvaluate()
        {
            try
            {
                // The flag is set around the refresh and cleared in finally, so it is reset even
                // if the refresh throws.
                skipPropertyChangedNotification = true;
                RefreshAnchorData();
            }
            finally
            {
                skipPropertyChangedNotification = false;
            }
        }

        /// <summary>
        /// Reports a single issue when the names are set but no method resolves, or when resolution
        /// throws, using the exception message. Returns null, not an empty array, when there is
        /// nothing to report.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            try
            {
                if (!string.IsNullOrEmpty(MethodName) &&
                    !string.IsNullOrEmpty(ClassName) && GetMethodInfo() == null)
                {
                    return new ValidationIssue[]
                    {
                        new ValidationIssue(this, "could not find method on type [" + this.className + "] method name: " + this.methodName)
                    };
                }
            }
            catch (Exception ex)
            {
                return new ValidationIssue[]
                {
                    new ValidationIssue(this, ex.Message)
                };
            }

            return null;
        }

        /// <summary>
        /// Resolution order: cached MethodInfo, then the type by full name, then Assembly.Load on
        /// the stored assembly name followed by a second lookup. Returns null, and logs a warning,
        /// if the assembly fails to load or the type is still missing. A failed lookup is not
        /// cached, so later calls retry the search.
        /// </summary>
        public virtual MethodInfo GetMethodInfo()
        {
            if (this.methodInfo != null)
            {
                return methodInfo;
            }

            Type t = TypeUtilities.FindTypeByFullName(className, false);

            if (t == null)
            {
                if (assemblyName != null)
                {
                    log.Debug("loading assembly '{0}'", assemblyName);

                    try
                    {
                        var x = System.Reflection.Assembly.Load(assemblyName);
                        t = TypeUtilities.FindTypeByFullName(className, true);
                    }
                    catch
                    {
                        log.Warn("assembly '{0}' was not loaded", assemblyName);

                        return null;
                    }
                }

                if (t == null)
                {
                    log.Warn("could not find type: " + className);

                    return null;
                }
            }

            // Only public methods are considered, since GetMethods without binding flags returns
            // public instance and static methods.
            var methodFound = t.GetMethods().Where(m => m.Name == this.methodName).ToArray();

            if (methodFound == null || methodFound.Length == 0)
            {
                // Nothing is assigned here, so the method returns the still-null cache.
                log.WarnFilteredForDuplicates("could not find method on type [{0}] method name: {1}", className, methodName);
            }
            else if (methodFound.Length == 1)
            {
                methodInfo = methodFound[0];
            }
            else
            {
                // Several overloads share the name. With a stored signature, only an exact
                // GetParmString match is accepted, and if none matches the result stays null.
                // Without a signature, the first overload in GetMethods order wins.
                foreach (var m in t.GetMethods())
                {
                    if (m.Name == this.methodName)
                    {
                        //there were more than one, so lets try to find it by parameter signature
                        if (!string.IsNullOrWhiteSpace(parmSignature))
                        {
                            //only choose as winner if parm strings are a match.  
                            if (GetParmString(m) == parmSignature)
                            {
                                methodInfo = m;
                                break;
                            }
                        }
                        else
                        {
                            // go for the first one
                            methodInfo = m;
                            break;
                        }
                    }
                }
            }

            return methodInfo;
        }

        /// <summary>
        /// Builds the overload key stored in parmSignature from each parameter type's short Name,
        /// not its full name. Array parameter types get "[]" appended to that Name. For example,
        /// bool M(string a, int b) gives "String,Int32", and a method with no parameters gives
        /// "NoParms".
        /// </summary>
        public static string GetParmString(MethodInfo mi)
        {
            List<string> parms = new List<string>();

            foreach (var p in mi.GetParameters())
            {
                if (p.ParameterType.IsArray)
                {
                    parms.Add(p.ParameterType.Name + "[]");
                }
                else
                {
                    parms.Add(p.ParameterType.Name);
                }
            }

            if (parms.Count == 0)
            {
                return "NoParms";
            }
            else
            {
                return string.Join(",", parms.ToArray());
            }
        }

        /// <summary>
        /// Describes one parameter for the designer: its name, whether its type is an array (a list
        /// input), and whether the type is nullable (the canBeNull flag).
        /// </summary>
        private DataDescription GetInputDataDescription(ParameterInfo param)
        {
            if (param == null) throw new ArgumentNullException("param");

            DecisionsType dt = (QuameVex)param.ParameterType.GetInnerType();

            return new DataDescription(
                   dt,
                   name: param.Name,
                   isList: param.ParameterType.IsArray,
                   canBeNull: param.ParameterType.IsNullable());
        }

        /// <summary>
        /// Refreshes the anchor data and verb info.
        /// </summary>
        /// <param name="mi">The method info to update from.  If not provided will invoke GetMethodInfo</param>
        private void RefreshAnchorData(MethodInfo mi = null)
        {
            // The mi argument lets the constructors refresh from the method they just validated,
            // without going through the cache lookup.
            var methodInfo = mi ?? GetMethodInfo();

            if (methodInfo == null)
            {
                // With no method, the anchor is cleared and the verb shows a placeholder, so the
                // step still renders.
                AnchorData = null;
                this.VerbInfo = "[no method info]";
                return;
            }

            // An explicit verbName wins; otherwise the method name is split by
            // StringUtils.SplitCamelCaseString.
            this.VerbInfo = string.IsNullOrEmpty(verbName) ? StringUtils.SplitCamelCaseString(methodInfo.Name, false) : verbName;

            var parms = methodInfo.GetParameters() ?? new ParameterInfo[0];
            var first = parms.FirstOrDefault();

            // The first parameter always supplies the anchor description. Its name is also the key
            // Run uses to fetch the anchor value from the execution data.
            this.AnchorData = first == null
                ? null
                : GetInputDataDescription(first);


        }

        /// <summary>
        /// Builds the value text shown after the verb. With no extra parameters it returns an empty
        /// string. With one, it shows just that input's mapping text. With several, each name is
        /// shown in brackets followed by its mapping text, or "---" if unmapped. For example,
        /// (anchor, min, max) with only min mapped gives "[min] &lt;min text&gt; [max] ---".
        /// </summary>
        public override string GetValueInfo(IInputMapping[] mappings)
        {
            var methodInfo = GetMethodInfo();
            if (methodInfo == null)
            {
                return "[invalid mappings]";
            }

            var parms =
                (methodInfo.GetParameters() ?? new ParameterInfo[0])
                .Skip(1)
                .ToArray();

            if (parms.Length == 0)
            {
                return "";
            }
            else if (parms.Length == 1)
            {
                var mapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == parms[0].Name);

                return this.GetValueInfo(mapping);
            }
            else
            {
                List<string> vals = new List<string>();

                foreach (var parm in parms)
                {
                    vals.Add(string.Format("[{0}]", parm.Name));

                    var mapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == parm.Name);
                    if (mapping != null)
                    {
                        vals.Add(this.GetValueInfo(mapping));
                    }
                    else
                    {
                        vals.Add("---");
                    }
                }

                return string.Join(" ", vals);
            }
        }

        /// <summary>
        /// Reports true when the method cannot be resolved. Otherwise it is true only if the method
        /// takes parameters beyond the anchor, which are the only values the user can edit.
        /// </summary>
        public override bool HasEditableValue
        {
            get
            {
                var mi = GetMethodInfo();

                if (mi == null)
                {
                    return true;
                }

                var parms = (mi.GetParameters() ?? new ParameterInfo[0])
                            .Skip(1)
                            .ToArray();

                return parms.Length != 0;
            }
        }

        /// <summary>
        /// Evaluates the rule by calling the method. Every parameter, the anchor included, is read
        /// from the execution data under its parameter name and converted to the parameter type; a
        /// failed conversion produces the formatted message.
        /// </summary>
        public override bool Run(RuleStepExecutionData data)
        {
            MethodInfo method = GetMethodInfo();

            if (method == null)
            {
                throw new LoggedException("could not find method " + methodName);
            }

            object[] args = (methodInfo.GetParameters() ?? new ParameterInfo[0]).Select(param => TypeUtilities.ChangeTypeWithMessage(
                                                                                    data.GetData<object>(param.Name),
                                                                                    param.ParameterType,
                                                                                    "Error invoking method {0}.  Parameter {1} is of type {2} and value {3} cannot be set on it",
                                                                                    method.Name,
                                                                                    param.Name,
                                                                                    param.ParameterType.Name,
                                                                                    data.GetData<object>(param.Name) ?? "null")).ToArray();

            object instance = null;
            // Instance methods run on a new object of the declaring type, created through
            // Activator.CreateInstance, so that type needs a public parameterless constructor.
            // Static methods are invoked with a null target.
            if (!method.IsStatic)
            {
                instance = Activator.CreateInstance(method.DeclaringType);
            }

            if (this.ThrowErrorIfNullIsNotExpected)
            {
                // Null arguments are checked before the call, and only when the setting is on.
                InvokeMethodUtility.ThrowErrorIfNullIsNotAllowed(method, args, null);
            }

            // The constructors only accept methods that return bool, so the boxed result is cast
            // to bool.
            return (bool)method.Invoke(instance, args);
        }

        /// <summary>
        /// Gives each input a constant mapping. When the parameter declares a default value it is
        /// pre-filled with that value; otherwise the mapping holds null. ParameterInfo.DefaultValue
        /// is DBNull when no default is declared, which is why DBNull is excluded.
        /// </summary>
        public IInputMapping[] DefaultInputs
        {
            get
            {
                List<IInputMapping> mappings = new List<IInputMapping>();

                foreach (var input in this.InputData)
                {
                    // If the method cannot be resolved mid-loop, the whole result is an empty
                    // array rather than a partial list.
                    if (GetMethodInfo() == null)
                    {
                        return new IInputMapping[0];
                    }

                    var param = GetMethodInfo().GetParameters().Where(p => p.Name == input.Name).FirstOrDefault();

                    if (param != null && param.DefaultValue != null && param.DefaultValue.GetType() != typeof(DBNull))
                    {
                        mappings.Add(new ConstantInputMapping(input.Name, input.Type?.GetTypeName(), input.IsList, param.DefaultValue));
                    }
                    else
                    {
                        mappings.Add(new ConstantInputMapping(input.Name, input.Type?.GetTypeName(), input.IsList, null));
                    }
                }

                return mappings.ToArray();
            }
        }

        /// <summary>
        /// Records the overload signature just before the step is written, so GetMethodInfo can
        /// choose the same overload after it is read back.
        /// </summary>
        public void BeforeWrite()
        {
            if (GetMethodInfo() != null)
            {
                this.parmSignature = GetParmString(GetMethodInfo());
            }
        }

        /// <summary>
        /// Steps newly placed on a rule start with null checking turned on.
        /// </summary>
        public void AddedToRule()
        {
            throwErrorIfNullIsNotExpected = true;
        }

        /// <summary>
        /// Builds an expression string from the method's ExportAsExpressionVerbAttribute and the
        /// step's constant inputs named "value1" and "value2". It throws if the method or the
        /// attribute is missing. Both values pass through DmnConversion, and the final Trim drops
        /// the outer spaces when a side converts to an empty string.
        /// </summary>
        public string GetExpression(RuleStep step)
        {
            MethodInfo method = GetMethodInfo();
            if(method == null)
            {
                throw new LoggedException("could not find method " + methodName);
            }

            var exportAsVerb = (ExportAsExpressionVerbAttribute)Attribute.GetCustomAttribute(method, typeof(ExportAsExpressionVerbAttribute));
            if(exportAsVerb == null)
            {
                throw new LoggedException("could not find expression");
            }

            string value1 = TruthTableHelper.GetRuleStepConstantValue(step, "value1")?.ToString();
            string value2 = TruthTableHelper.GetRuleStepConstantValue(step, "value2")?.ToString();

            value1 = DmnConversion.GetDmnExpressionText(value1);
            value2 = DmnConversion.GetDmnExpressionText(value2);
            return (value1 + " " + exportAsVerb.Verb + " " + value2).Trim();
        }
    }

    #region Is Between

    /// <summary>
    /// Registered as a text rule with a string anchor. It also lists "List Rules" as a category and
    /// keeps "Text Rules" as its OldCategory.
    /// </summary>
    [AutoRegisterRuleStep("Is Between", typeof(string), new string[]
                          {
                              "Text Rules",
                              "List Rules"
                          }, OldCategory = new string[]
                                           {
                                               "Text Rules"
                                           })]
    public sealed class IsBetweenStep : AbstractRuleStep, IDefaultInputMappingStep
    {
        // ANCHOR_DATA_NAME is not referenced in this class; Run reads the anchor through
        // AnchorData.Name.
        public const string ANCHOR_DATA_NAME = "Anchor";

        public IsBetweenStep()
        {
            this.VerbInfo = "is Between";
        }

        // The two bounds are fixed string inputs, named After (the lower bound) and Before (the
        // upper bound).
        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[2]
                       {
                           new DataDescription(new QuameVex(typeof(string)), "After"),
                           new DataDescription(new QuameVex(typeof(string)), "Before")
                       };
            }
        }

        // Shows the text as "<After> and <Before>", with an empty string for any bound that has no
        // mapping.
        public override string GetValueInfo(IInputMapping[] mappings)
        {
            string beforeInfo = "";
            IInputMapping beforeMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == "Before");
            if (beforeMapping != null)
                beforeInfo = GetValueInfo(beforeMapping);

            string afterInfo = "";
            IInputMapping afterMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == "After");
            if (afterMapping != null)
                afterInfo = GetValueInfo(afterMapping);

            return string.Format("{0} and {1}", afterInfo, beforeInfo);
        }

        // Returns true only when the anchor sorts strictly between the bounds: after After and
        // before Before. Values equal to either bound give false. String.Compare without options
        // is culture-sensitive, and it orders null before any string. For example, "m" with After
        // "a" and Before "z" is true.
        public override bool Run(RuleStepExecutionData data)
        {
            var beforeValue = data.GetData<string>("Before");
            var afterValue = data.GetData<string>("After");
            var anchor = data.GetData<string>(AnchorData.Name);

            return String.Compare(anchor, beforeValue) < 0 && String.Compare(anchor, afterValue) > 0;
        }

        // InputData always has two entries, so the guard never fires. Both bounds start as empty
        // constant mappings typed System.String.
        public IInputMapping[] DefaultInputs
        {
            get
            {
                if (this.InputData.FirstOrDefault() == null)
                {
                    return new IInputMapping[0];
                }

                return new IInputMapping[]
                {
                    new ConstantInputMapping("Before", typeof (string).FullName, false, null),
                    new ConstantInputMapping("After", typeof (string).FullName, false, null)
                };
            }
        }

        // A change of anchor also raises a property-changed notification for InputData, so the
        // designer re-reads the bound inputs.
        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);
            OnPropertyChanged("InputData");
        }
    }

    #endregion

    #region List Is Empty step

    /// <summary>
    /// ListIsEmptyRuleStep has no inputs of its own; it tests only the anchor value.
    /// </summary>
    [Writable]
    public class ListIsEmptyRuleStep : AbstractRuleStep
    {
        public ListIsEmptyRuleStep()
        {
            this.VerbInfo = "List Is Empty";
        }

        /// <summary>
        /// A null anchor counts as empty. ICollection is checked before Array, though every array
        /// also implements ICollection. Any other type, including a non-collection IEnumerable,
        /// throws.
        /// </summary>
        public override bool Run(RuleStepExecutionData data)
        {
            var anchor = data.Data[this.AnchorData.Name];
            if (anchor == null) return true;

            if (anchor is ICollection)
            {
                return ((ICollection)anchor).Count == 0;
            }
            if (anchor is Array)
            {
                return ((Array)anchor).Length == 0;
            }
            throw new LoggedException("variable " + this.AnchorData.Name + " is not a list");
        }
    }

    #endregion

    #region List Not Empty step

    /// <summary>
    /// ListIsNotEmptyRuleStep is the counterpart of ListIsEmptyRuleStep and likewise tests only the
    /// anchor value.
    /// </summary>
    [Writable]
    public class ListIsNotEmptyRuleStep : AbstractRuleStep
    {
        public ListIsNotEmptyRuleStep()
        {
            this.VerbInfo = "List Is Not Empty";
        }

        /// <summary>
        /// A null anchor counts as not empty and returns false. The type checks and the exception
        /// for non-list values mirror ListIsEmptyRuleStep.
        /// </summary>
        public override bool Run(RuleStepExecutionData data)
        {
            var anchor = data.Data[this.AnchorData.Name];
            if (anchor == null) return false;

            if (anchor is ICollection)
            {
                return ((ICollection)anchor).Count > 0;
            }
            if (anchor is Array)
            {
                return ((Array)anchor).Length > 0;
            }
            throw new LoggedException("variable " + this.AnchorData.Name + " is not a list");
        }
    }

    #endregion
}
