/*
 * Describes and performs one call to a method on a generated web-service client, which is looked
 * up by reflection through ExternalWebServiceHelper. The MethodInfo found for the stored class,
 * method and operation names drives all of it. InputData and OutcomeScenarios derive the
 * designer's inputs and outputs from its parameters. Run maps flow data onto those parameters in
 * order, then maps the helper's result array back by the same parameter walk. The MethodInfo is
 * looked up lazily and cached on the instance, so later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.StepImplementations
{
    /// <summary>
    /// Calls one method of the client generated for a web service (SOAP) reference. Inputs are the
    /// method's non-out parameters; "Done" carries the return value as "Output" and each by-ref
    /// parameter under its own name. A null operation name means the method's default operation.
    /// </summary>
    [Writable]
    public class InvokeExternalWebServiceMethodStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IValidationSource
    {
        /// <summary>
        /// These six fields are the persisted configuration; the constructor requires only the
        /// class and method names to be non-empty.
        /// </summary>
        [WritableValue]
        private string className;

        [WritableValue]
        private string methodName;

        [WritableValue]
        private string operationName;

        [WritableValue]
        private string url;

        [WritableValue]
        private bool shareSession;

        [WritableValue]
        private Credentials defaultCredentials;

        /// <summary>
        /// Lookup cache, not persisted; GetMethodInfo fills it on the first successful lookup.
        /// </summary>
        private MethodInfo methodInfo;

        public InvokeExternalWebServiceMethodStep() { }

        public InvokeExternalWebServiceMethodStep(string className, string methodName, string operationName, string url, bool shareSession, Credentials defaultCredentials)
        {
            if (string.IsNullOrEmpty(className)) throw new ArgumentException("className cannot be null nor empty", "className");
            if (string.IsNullOrEmpty(methodName)) throw new ArgumentException("methodName cannot be null nor empty", "methodName");
            this.className = className;
            this.methodName = methodName;
            this.operationName = operationName;
            this.url = url;
            this.shareSession = shareSession;
            this.defaultCredentials = defaultCredentials;
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string MethodName
        {
            get { return this.methodName; }
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string OperationName
        {
            get { return this.operationName; }
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string ClassName
        {
            get { return this.className; }
            set { }
        }

        [ReadonlyEditor]
        [PropertyClassification("Method Information")]
        public string Url
        {
            get { return this.url; }
            set { }
        }

        /// <summary>
        /// Only a successful lookup is cached. A failing one repeats the lookup and throws on every
        /// call, and Run lets that exception out.
        /// </summary>
        public MethodInfo GetMethodInfo()
        {
            if (methodInfo == null)
            {
                methodInfo = ExternalWebServiceHelper.GetMethodInfo(className, methodName, operationName);
            }
            return methodInfo;
        }

        /// <summary>
        /// Like GetMethodInfo, but null when the client or the method cannot be found, so the
        /// designer still shows the step.
        /// </summary>
        private MethodInfo FindMethodInfo()
        {
            try
            {
                return GetMethodInfo();
            }
            catch (LoggedException)
            {
                // Only LoggedException is turned into null; any other failure from the lookup
                // still propagates to the caller.
                return null;
            }
        }

        private static DataDescription Describe(Type type, string name)
        {
            // The last flag is always false here. The array and nullable flags come from the
            // declared type, and the described type is its GetInnerType result.
            return new DataDescription(type.GetInnerType(), name, type.IsArray, type.IsNullable(), false);
        }

        [PropertyHidden]
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                MethodInfo info = FindMethodInfo();
                if (info == null) return inputs.ToArray();
                foreach (ParameterInfo parameter in info.GetParameters())
                {
                    // Out parameters take no input; the helper passes their default.
                    if (parameter.IsOut) continue;
                    // A ref parameter's type is int& rather than int, so the element type is
                    // described instead; for example, ref int count becomes an int input named
                    // count.
                    Type type = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
                    inputs.Add(Describe(type, parameter.Name));
                }
                return inputs.ToArray();
            }
        }

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                MethodInfo info = FindMethodInfo();
                if (info == null) return new OutcomeScenarioData[0];
                List<DataDescription> outputs = new List<DataDescription>();
                if (info.ReturnType != null && info.ReturnType != typeof(void))
                {
                    outputs.Add(Describe(info.ReturnType, "Output"));
                }
                foreach (ParameterInfo parameter in info.GetParameters())
                {
                    // Out parameters are by-ref too, so both ref and out parameters become
                    // outputs, while only ref parameters also appear among the inputs.
                    if (parameter.ParameterType.IsByRef)
                    {
                        outputs.Add(Describe(parameter.ParameterType.GetElementType(), parameter.Name));
                    }
                }

                // There is always exactly one outcome, Done. For a void method with no by-ref
                // parameters, it carries no data.
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", outputs.ToArray()) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            MethodInfo method = GetMethodInfo();
            ParameterInfo[] parameters = method.GetParameters();

            // The helper takes values for the non-out parameters only, in order.
            List<object> inputs = new List<object>();
            foreach (ParameterInfo parameter in parameters)
            {
                if (!parameter.IsOut)
                {
                    // Values are looked up by parameter name, in the method's parameter order,
                    // matching the names InputData gave the inputs.
                    inputs.Add(data[parameter.Name]);
                }
            }

            // The first result is the return value, then each by-ref parameter in order.
            object[] results = ExternalWebServiceHelper.InvokeMethod(url, null, className, methodName, operationName, shareSession, inputs.ToArray(), defaultCredentials, false);

            ResultData resultData = new ResultData("Done");
            if (method.ReturnType != typeof(void))
            {
                resultData.Add("Output", results[0]);
            }
            // Starts at 1 whether or not the method returns a value, so slot 0 is never read as a
            // parameter. For int F(string a, ref int b, out string c): inputs are [a, b] and
            // results are [return, b, c], giving Output = results[0], b = results[1], c =
            // results[2].
            int resultIndex = 1;
            foreach (ParameterInfo parameter in parameters)
            {
                if (parameter.ParameterType.IsByRef)
                {
                    resultData.Add(parameter.Name, results[resultIndex++]);
                }
            }

            return resultData;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            try
            {
                // A step without both names skips the lookup and reports no issues. Otherwise any
                // lookup failure becomes one breaking issue carrying the exception's message.
                if (!string.IsNullOrEmpty(methodName) && !string.IsNullOrEmpty(className))
                {
                    GetMethodInfo();
                }
            }
            catch (Exception e)
            {
                return new[] { new ValidationIssue(this, e.Message) { IsBreakingIssue = true } };
            }

            return new ValidationIssue[0];
        }

        public override string ToString()
        {
            // Prefers the operation name when set. When both names are unset, the base text is
            // used.
            string name = string.IsNullOrEmpty(this.OperationName) ? this.MethodName : this.OperationName;
            if (name != null)
            {
                return "Invoke " + name;
            }
            return base.ToString();
        }
    }
}
