/*
 * Defines a flow step that calls a .NET method through reflection, identified by class full name,
 * method name and an optional parameter-type signature. The constructor resolves the class and
 * records its assembly name. GetMethodInfo finds the method lazily, caches it, loads the assembly
 * when the type is missing and uses the signature to choose among overloads. InputData,
 * OutcomeScenarios, DefaultInputs and GetDataDescriptionInfo all derive their metadata from that
 * method's parameters and return type. Run maps step inputs to parameters by name, converts their
 * types, invokes the method on a static or factory-supplied target and returns a "Done" result.
 * BeforeWrite refreshes the signature from the resolved method, so later lookups pick the same
 * overload.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace TorveNor.Design.Flow.Service.StepFactories {

	/// <summary>
	/// This step holds the information for a full class name and method for an activation.
	/// </summary>
	[Writable]
	public class SpecifiedStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IValidationSource, IDataConsumerMetadataProvider, IHandlesCreationInfo, IDefaultInputMappingStep, IBeforeWrite {

		/// <summary>
		/// The four [WritableValue] fields identify the method; methodInfo, target and inputsCache
		/// are only derived caches.
		/// </summary>
		[WritableValue]
		private string assemblyName;
		[WritableValue]
		private string className;
		[WritableValue]
		private string methodName;
		/// <summary>
		/// Holds a GetParmString result such as "String,Int32" or "NoParms"; it is compared only
		/// when several public methods share the name.
		/// </summary>
		[WritableValue]
		private string parmSignature;//used to differentiate methods with the same name.

		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		/// <value>The name of the method.</value>
		[EmptyStringRule]
		[ReadonlyEditor]
		[PropertyClassification("Method Information")]
		public string MethodName {
			get { return methodName; }
			// Assignments through this property are discarded; methodName is set only by the
			// constructor.
			set { }
		}

		/// <summary>
		/// Gets the full name of the class.
		/// </summary>
		/// <value>The full name of the class.</value>
		[EmptyStringRule]
		[ReadonlyEditor]
		[PropertyClassification("Method Information")]
		public string ClassName {
			get { return className; }
			set { }
		}

		/// <summary>
		/// Gets the name of the assembly.
		/// </summary>
		/// <value>The name of the assembly.</value>
		[EmptyStringRule]
		[PropertyHidden]
		public string AssemblyName { get { return assemblyName; } }
		readonly Log log = new Log("FlowStep");
		/// <summary>
		/// Initializes a new instance of the <see cref="SpecifiedStep"/> class.
		/// </summary>
		public SpecifiedStep() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SpecifiedStep"/> class.
		/// </summary>
		/// <param name="className">Name of the class.</param>
		/// <param name="methodName">Name of the method.</param>
		/// <param name="parmString">The parameters identifier.  Each type is separated by a comma</param>
		public SpecifiedStep(string className, string methodName, string parmString) {

			if (String.IsNullOrEmpty(className))
				throw new ArgumentException("className cannot be null nor empty", "className");

			if (String.IsNullOrEmpty(methodName))
				throw new ArgumentException("methodName cannot be null nor empty", "methodName");


			this.className = className;
			this.methodName = methodName;

			// May be null here; BeforeWrite replaces it once the method resolves.
			this.parmSignature = parmString;

			// An unknown class fails construction, so every constructed step has assemblyName set.
			Type type = TypeUtilities.FindTypeByFullName(className,true);
			if (type == null)
				throw new LoggedException(string.Format("class '{0}' was not found", className));
			this.assemblyName = type.Assembly.GetName().FullName;
		}

		private ParameterInfo[] GetParametersInfo() {

			MethodInfo methodInfo = this.GetMethodInfo();
			if (methodInfo == null)
				return new ParameterInfo[0];

			return methodInfo.GetParameters();
		}

		/// <summary>
		/// Null means either "not looked up yet" or "lookup failed", so a failed lookup is repeated
		/// on every call.
		/// </summary>
		private MethodInfo methodInfo = null;
		/// <summary>
		/// Gets the method info.
		/// </summary>
		/// <returns></returns>
		public virtual MethodInfo GetMethodInfo()
		{
			if (methodInfo != null)
				return methodInfo;

			Type type = TypeUtilities.FindTypeByFullName(this.className, false);
			if (type == null) {
				// The type may belong to an assembly that is not loaded yet; it is loaded by its
				// stored full name and the lookup retried. A load failure makes the method
				// unresolved.
				if (this.assemblyName != null) {
					log.Debug("loading assembly '{0}'", assemblyName);
					try {
						Assembly.Load(this.assemblyName);
						type = TypeUtilities.FindTypeByFullName(this.className, true);
					}
					catch (Exception) {
						log.Warn("assembly '{0}' was not loaded", this.assemblyName);
						return null;
					}
				}
				if (type == null) {
					log.Warn("could not find type: {0}", this.className);
					return null;
				}
			}

			// Only public methods returned by GetMethods are considered, matched by exact name.
			MethodInfo[] methots = type.GetMethods().Where(m => m.Name == this.methodName).ToArray();

			if (methots == null || methots.Length == 0) {
				this.log.Warn("could not find method on type [{0}] method name: {1}", this.className, this.methodName);
			}
			else if (methots.Length == 1) {
				// A single match is taken without checking parmSignature.
				methodInfo = methots[0];
			}
			else {
				//more than 1...has to be overloaded
				foreach (MethodInfo meth in type.GetMethods()) {
					if (meth.Name == this.methodName) {
						// Among overloads, the first whose signature matches wins. With no stored
						// signature, the first by name wins, and with a signature that matches
						// nothing, the method stays null. For example, Foo(String) and Foo(Int32)
						// with "Int32" picks the second.
						if (!String.IsNullOrWhiteSpace(parmSignature)) {
							if (GetParmString(meth) == parmSignature) {
								methodInfo = meth;
								break;
							}
						}
						else {
							methodInfo = meth;
							break;
						}
					}
				}
			}
			return methodInfo;
		}

		/// <summary>
		/// Gets  the outcome scenarios.
		/// </summary>
		/// <value>The outcome scenarios.</value>
		[PropertyHidden]
		public override OutcomeScenarioData[] OutcomeScenarios {
			get {
				OutcomeScenarioData[] scenarios = new OutcomeScenarioData[0];

				MethodInfo method = this.GetMethodInfo();
				if (method != null) {
					// A void method yields one "Done" outcome without data. Methods on
					// FlowManagementSteps whose names contain "Throw" get no outcome at all.
					if (method.ReturnType == null || method.ReturnType == typeof(void)) {
						if (!(method.DeclaringType.Name == "FlowManagementSteps" && method.Name.Contains("Throw"))) {
							scenarios = new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
						}   
					}
					else {
						// A non-void method's outcome carries one value named "Output", the key
						// Run uses for the result.
						DataDescription outcomeData = new DataDescription(
							(QuameVex)method.ReturnType.GetInnerType(), "Output", method.ReturnType.IsArray, method.ReturnType.IsNullable(), false);

						scenarios = new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] { outcomeData }) };
					}

				}
				return scenarios;

			}
		}


		/// <summary>
		/// Runs the step with the specified input.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		public virtual ResultData Run(StepStartData data) {

			MethodInfo method = this.GetMethodInfo();
			if (method == null)
				throw new LoggedException("could not find method on type [" + this.className + "] method name: " + this.methodName);


			List<object> invokeParameters = new List<object>();
			IList<KeyValuePairDataStructure> inputData = data.GetDataValues();
			// Without any input data the method is invoked with no arguments. For a method with
			// parameters, that raises the TargetParameterCountException handled below.
			if (inputData != null && inputData.Count > 0) {
				foreach (ParameterInfo pi in GetParametersInfo()) {
					object input = data[pi.Name];

					// A missing input is passed as null rather than converted.
					if (input == null) {
						invokeParameters.Add(null);
						continue;
					}

					//if the types are identical, don't convert or anything
					if (input.GetType() == pi.ParameterType || pi.ParameterType.IsInstanceOfType(input)) {
						invokeParameters.Add(input);
						continue;
					}

					invokeParameters.Add(TypeUtilities.ChangeTypeWithMessage(input, pi.ParameterType, null));
				}
			}
			

			object result = null;
			try {
				result = method.Invoke(GetMethodTarget(method), invokeParameters.ToArray());
			}
			catch (TargetParameterCountException e) {
				throw new LoggedException("Incorrect Parmater Count, Data Not Mapped Correctly", e);
			}
			catch (Exception e) {
				// The exception first passes through GetFirstNonReflectionException. A
				// BusinessRuleException result is rethrown as a new BusinessRuleException with the
				// same message; anything else becomes a LoggedException naming the method and
				// class.
				e = e.GetFirstNonReflectionException();

				if (e is BusinessRuleException)
					throw new BusinessRuleException(e.Message, e);

				throw new LoggedException("Exception invoking method " + method.Name + " on class " + method.DeclaringType.Name, e);
			}

			// The outcome is always "Done"; "Output" is added only for a non-null return value.
			ResultData resultData = new ResultData("Done");
			if (result != null) {
				resultData.Add("Output", result);
			}

			return resultData;
		}

		private object target;

		protected virtual object GetMethodTarget(MethodInfo i) {
			// A static method needs no target. An instance method borrows the target of the first
			// toolbox SpecifiedStepFactory whose target type full name equals ClassName; if none
			// matches, the target stays null.
			if (target == null && !i.IsStatic) {
				SpecifiedStepFactory factory =
				FlowEditService.rootToolboxFactory.Factories
										.OfType<SpecifiedStepFactory>()
										.FirstOrDefault(f => f.target.GetType().FullName == ClassName);
				if (factory != null) {
					target = factory.target;
				}
			}
			return target;
		}

		private DataDescription[] inputsCache = null;
		/// <summary>
		/// Gets the input data.
		/// </summary>
		/// <value></value>
		[PropertyHidden]
		public DataDescription[] InputData {
			get {
				// Returns null rather than empty when the method is unresolved or has no
				// parameters. These checks run before the cache check on every call.
				if (this.GetMethodInfo() == null)
					return null;

				if (this.GetMethodInfo().GetParameters() == null || this.GetMethodInfo().GetParameters().Length == 0)
					return null;

				if (inputsCache != null)
					return inputsCache;

				List<DataDescription> datas = new List<DataDescription>();

				foreach (ParameterInfo pi in GetParametersInfo()) {
					// Out parameters are not inputs and are skipped.
					if (pi.IsOut == false) {
						DataDescription data = new DataDescription((QuameVex)pi.ParameterType.GetInnerType(), pi.Name, pi.ParameterType.IsArray, pi.ParameterType.IsNullable(), false);

						// An inherited PropertyEditorAttribute sets the editor, and a
						// PropertyClassificationAttribute with OverridePropertyName sets the
						// display name.
						PropertyEditorAttribute editorAttribute = ((PropertyEditorAttribute[])pi.GetCustomAttributes(typeof(PropertyEditorAttribute), true)).FirstOrDefault();
						if(editorAttribute != null) {
							data.EditorAttribute = editorAttribute;
						}

						var attrs = (PropertyClassificationAttribute[])pi.GetCustomAttributes(typeof(PropertyClassificationAttribute), false);
						PropertyClassificationAttribute disp = attrs.FirstOrDefault();
						if (disp != null && disp.OverridePropertyName != null)
							data.DisplayName = disp.OverridePropertyName;

						datas.Add(data);
					}
				}
				inputsCache = datas.ToArray();
				return datas.ToArray();
			}
		}

		/// <summary>
		/// Gets the validation issues.
		/// </summary>
		/// <returns></returns>
		public virtual ValidationIssue[] GetValidationIssues()
		{
			try
			{
				// An issue is reported only when both names are set but the method cannot be
				// resolved. Exceptions become an issue carrying their message, and null means no
				// issues.
				if (!string.IsNullOrEmpty(this.MethodName) && !string.IsNullOrEmpty(this.ClassName) && this.GetMethodInfo() == null)
				{
					return new ValidationIssue[] { new ValidationIssue(this, "could not find method on type [" + this.className + "] method name: " + this.methodName) };
				}
			}
			catch(Exception e) {
				return new ValidationIssue[] { new ValidationIssue(this, e.Message) };
			}
			return null;
		}

		public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data) {

			foreach (ParameterInfo pi in GetParametersInfo()) {
				// Parameters are matched to data by name. A parameter without a classification
				// Node yields null, as does an unmatched name.
				if (pi.Name == data.Name) {

					PropertyClassificationAttribute[] attrs = (PropertyClassificationAttribute[])pi.GetCustomAttributes(typeof(PropertyClassificationAttribute), false);

					PropertyClassificationAttribute disp = attrs.FirstOrDefault();
					if (disp == null || disp.Node == null)
						return null;

					return new DataDescriptionInformation(disp.Node, disp.Order);
				}
			}

			return null;
		}

		public void Handle(StepCreationInfo rawInfo) {

			InvokeMethodStepCreationInfo typedInfo = rawInfo as InvokeMethodStepCreationInfo;
			// Other creation info types are ignored, but a step not yet attached to a flow step
			// cannot take mappings.
			if (typedInfo == null)
				return;

			if (FlowStep == null) throw new InvalidOperationException("This step is not yet linked with a flow step.");

			// Null Params counts as none; null entries and blank names are skipped.
			foreach (DataPair pair in typedInfo.Params ?? new DataPair[0]) {
				if (pair == null || string.IsNullOrWhiteSpace(pair.Name))
					continue;

				FlowStep.AddInputMapping(CreateMapping(pair.Name, pair.OutputValue));
			}
		}

		private IInputMapping CreateMapping(string dataName, object value) {
			// A string value with the "flow: " prefix maps from flow data, so "flow: Customer"
			// selects the flow value "Customer". Any other value becomes a constant.
			if (value is string && ((string)value).StartsWith("flow: ")) {
				string flowDataName = ((string)value).Substring("flow: ".Length);
				return new Mapping.InputImpl.SelectValueInputMapping(dataName, flowDataName, FlowStep);
			}
			else {
				return new Mapping.InputImpl.ConstantInputMapping {
					InputDataName = dataName,
					Value = value
				};
			}
		}


		/// <summary>
		/// Joins short parameter type names with commas, so (string, int) gives "String,Int32".
		/// Array parameters get "[]" appended to the type's Name, and a method with no parameters
		/// gives "NoParms".
		/// </summary>
		public static string GetParmString(MethodInfo mi) {
			List<string> pTypes = new List<string>();
			foreach (ParameterInfo pInfo in mi.GetParameters()) {
				if (pInfo.ParameterType.IsArray) {
					pTypes.Add(pInfo.ParameterType.Name + "[]");
				}
				else {
					pTypes.Add(pInfo.ParameterType.Name);
				}
			}
			if (pTypes.Count == 0)
				return "NoParms";
			return string.Join(",", pTypes.ToArray());
		}


		public IInputMapping[] DefaultInputs {
			get {
				List<IInputMapping> mappings = new List<IInputMapping>();

				MethodInfo method = this.GetMethodInfo();
				if (method == null)
					return new IInputMapping[0];

				if (method.GetParameters() != null) {
					foreach (ParameterInfo parmInfo in method.GetParameters()) {

						// ParameterInfo.DefaultValue is DBNull when a parameter has no default, so
						// only declared, non-null defaults become constant mappings.
						if (parmInfo.DefaultValue != null && parmInfo.DefaultValue.GetType() != typeof(DBNull)) {
							mappings.Add(new Mapping.InputImpl.ConstantInputMapping {
								InputDataName = parmInfo.Name,
								Value = parmInfo.DefaultValue
							});
						}
					}
				}
				return mappings.ToArray();
			}
		}
		public void BeforeWrite() {

			//store the parmater signature for comparisons on method as well
			if (this.GetMethodInfo() != null) {
				this.parmSignature = GetParmString(this.GetMethodInfo());
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString() {
			if (MethodName != null)
				return "Invoke " + MethodName;

			return base.ToString();
		}


	}
}
