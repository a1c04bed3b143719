/*
 * Flow step that calls a public instance method, picked by type full name, method name and a list
 * of parameter type names, on an object supplied as "OnObject". GetMethodType and GetTargetMethod
 * resolve the type and method again on every use. InputData and OutcomeScenarios describe the step
 * from the method's signature, and Run invokes the method with inputs matched to parameter names.
 * When the method returns its own declaring type and that type is a value type or string, the
 * result is reported as "ChangedTargetObject". Otherwise a non-null return is reported as
 * "Result".
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.Flow.StepImplementations {

    [Writable]
    public class InvokeMethodOnDataMemberStep : BaseFlowAwareStep, ISyncStep, IDataConsumer {
        [WritableValue]
        private string typeName;
        [WritableValue]
        private string methodName;
        [WritableValue]
        private string parmTypes;

        public InvokeMethodOnDataMemberStep() { }

        /// <summary>
        /// Only the type's full name is stored and resolved again later; parms should match
        /// ParmTypesToString output for the wanted overload.
        /// </summary>
        public InvokeMethodOnDataMemberStep(Type type, string methodName, string parms) {
            this.typeName = type.FullName;
            this.methodName = methodName;
            this.parmTypes = parms;
        }

        public override OutcomeScenarioData[] OutcomeScenarios {
            get {
                Type returnType = GetMethodType();
                MethodInfo method = GetTargetMethod();

                // If the type or method cannot be resolved, the step offers one "Done" outcome
                // carrying no data.
                if (method == null || returnType == null) {
                    return new OutcomeScenarioData[]
                        { new OutcomeScenarioData("Done") };
                }

                List<DataDescription> output = new List<DataDescription>();

                // If a change is made, return it
                if (ShouldReturnChangedVal(method, returnType))  {
                    output.Add(new DataDescription(returnType, "ChangedTargetObject"));
                } else if (method.ReturnType != typeof(void)) {
                    output.Add(new DataDescription(method.ReturnType, "Result"));
                }

                return new OutcomeScenarioData[] { new OutcomeScenarioData
                                ("Done", output.ToArray()) };
            }
        }

        /// <summary>
        /// For example, DateTime.AddDays on DateTime returns DateTime, so this is true and the
        /// value is returned as ChangedTargetObject; string.Split on string returns string[], which
        /// does not match, so the value goes out as Result.
        /// </summary>
        public static bool ShouldReturnChangedVal(MethodInfo method, Type methodType) {
            return method.ReturnType != null
                && method.ReturnType == methodType
                && (methodType.IsValueType
                    || methodType.IsPrimitive
                    || methodType == typeof(DateTime)
                    || methodType == typeof(TimeSpan)
                    || methodType == typeof(string)
                    || methodType.IsEnum);
        }

        public ResultData Run(StepStartData data) {
            MethodInfo method = GetTargetMethod();
            Type methodType = GetMethodType();
            List<object> parms = new List<object>();

            // Inputs are matched to parameters by name against the start data keys, and any
            // parameter with no matching key is passed null.
            foreach (ParameterInfo pi in method.GetParameters()) {
                if (data.Keys.Contains(pi.Name)) {
                    parms.Add(data[pi.Name]);
                } else {
                    parms.Add(null);
                }
            }

            // The instance comes from the OnObject key that InputData declares first.
            object result = method.Invoke(data["OnObject"], parms.ToArray());

            // If a change is made, return it
            if (ShouldReturnChangedVal(method, methodType)) {
                return new ResultData("Done", new KeyValuePair<string, object>("ChangedTargetObject",
                                                        result));
            }

            // if nothing was changed, check the return type
            if (result == null) {
                return new ResultData("Done");
            }

            return new ResultData("Done", new KeyValuePair<string, object>("Result",
                                                        result));
        }

        public DataDescription[] InputData {
            get {
                List<DataDescription> output = new List<DataDescription>();
                if (GetTargetMethod() != null) {
                    output.Add(new DataDescription(TypeUtilities.FindTypeByFullName(this.typeName, true), 
                                                    "OnObject"));

                    // Array parameters are described by their element type with the third argument
                    // set to true; other parameters use their own type.
                    Array.ForEach(GetTargetMethod().GetParameters(), p => {
                        output.Add(new DataDescription(
                                p.ParameterType.IsArray ? p.ParameterType.GetInnerType() : p.ParameterType, 
                                p.Name, p.ParameterType.IsArray));
                    });
                }

                return output.ToArray();
            }
        }

        private MethodInfo GetTargetMethod() {
            Type t = GetMethodType();
            if (t == null) {
                return null;
            }
            // Candidates are the public non-static methods with the stored name, including
            // inherited public ones.
            MethodInfo[] methods = t.GetMethods()
                .Where(m => m.IsPublic && m.Name == this.methodName && !m.IsStatic)
                .ToArray();
            if (methods.Length == 0) {
                return null;
            } else if (methods.Length > 1 ) {
                // With overloads such as Foo(Int32) and Foo(String), a stored parmTypes of
                // "String" picks the second; if no list matches, null is returned.
                return methods.FirstOrDefault(m => ParmTypesToString(m.GetParameters()) == this.parmTypes);
            }
            // A single candidate is returned without comparing it to parmTypes.
            return methods[0];
        }

        private Type GetMethodType() {
            if (string.IsNullOrEmpty(this.typeName)) { return null; }
            return TypeUtilities.FindTypeByFullName(this.typeName, true);
        }
        /// <summary>
        /// Uses short type names, so (int count, string name) gives "Int32, String", or "count
        /// Int32, name String" with includeNames.
        /// </summary>
        public static string ParmTypesToString(ParameterInfo[] parms, bool includeNames = false) {
            if (includeNames) {
                return string.Join(", ", parms.Select(p => p.Name + " " + p.ParameterType.Name)); 
            }
            return string.Join(", ", parms.Select(p => p.ParameterType.Name));
        }
    }

    public class DoNotAllowMethodInvoke : Attribute {}

    [AttributeUsage(AttributeTargets.Parameter)]
    public class IgnoreMappingDefaultAttribute : Attribute { }
}
