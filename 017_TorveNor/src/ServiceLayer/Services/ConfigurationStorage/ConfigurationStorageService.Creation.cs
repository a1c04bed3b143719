using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ComponentData;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
	public partial class ConfigurationStorageService : BaseEntityService<ElementRegistration>, IConfigurationStorageService
	{
		#region InvokeMethod Step
		public string CreateInvokeMethodStep(AbstractUserContext userContext, string name, string invokeClassName, string invokeMethodName, bool registerForAgentFlows, string parentFolderID, bool matrixStep)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name cannot be null nor empty", "name");
			if (string.IsNullOrEmpty(parentFolderID))
				throw new ArgumentException("parentFolderID cannot be null nor empty", "parentFolderID");

			// The duplicate check compares the name and the class name together within the folder.
			// The same name with a different invoke class does not count as a duplicate.
			if (Instance.FindConfigurationInFolderByNameAndClassName(userContext, parentFolderID, name, invokeClassName, ElementType.FlowElement) != null)
				throw new ElementRegistrationAlreadyExistsInFolder(string.Format("ElementRegistration named '{0}' and with empty classname already exists in folder '{1}'", name, parentFolderID))
				{
					Name = name,
					FolderID = parentFolderID
				};
			if (string.IsNullOrEmpty(invokeClassName))
				throw new ArgumentException("invokeClassName cannot be null nor empty", "invokeClassName");
			if (string.IsNullOrEmpty(invokeMethodName))
				throw new ArgumentException("invokeMethodName cannot be null nor empty", "invokeMethodName");

			Type invokeClass = TypeUtilities.FindTypeByFullName(invokeClassName);
			// An unknown class name returns null rather than throwing, so callers must handle a
			// null id. The same holds in UpdateInvokeMethodStep.
			if (invokeClass == null)
				return null;

			// The first accepted overload with that name is taken, as the designer lists it. An
			// unknown method name also returns null.
			MethodInfo invokeMethod = GetAvailableMethods(invokeClass).FirstOrDefault(m => m.Name == invokeMethodName) ?? invokeClass.GetMethods().FirstOrDefault(m => m.Name == invokeMethodName);
			if (invokeMethod == null)
				return null;

			return CreateInvokeMethodStep(name, invokeClass, invokeMethod, registerForAgentFlows, parentFolderID, matrixStep);

		
		}

		public static string UpdateInvokeMethodStep
			(
				string stepElementId,
				Type invokeClass,
				MethodInfo invokeMethod,
				bool registerForAgentFlows,
				bool matrixStep = false
			)
		{

			// The stored configuration holds only the class full name and the method name. The
			// method is resolved again by name when the step is used.
			InvokeMethodStep invokeStep = new InvokeMethodStep(invokeClass.FullName, invokeMethod.Name, InvokeMethodStep.GetParmString(invokeMethod));

			ElementRegistration elementRegistration = GetInternal(new SystemUserContext(), stepElementId);
			if (elementRegistration == null)
				throw new EntityNotFoundException(string.Format("ElementRegistration with id '{0}' doesn't exist", stepElementId))
				{
					EntityTypeName = typeof(ElementRegistration).FullName,
					EntityID = stepElementId
				};

			// The checksum is taken before any field is changed. This gives the save a baseline to
			// compare the edited registration against.
			elementRegistration.CalculateInitialCheckSum();
            // Every invoke step is registered as both Sync and FlowElement. Agent flow and matrix
            // rule visibility are added on request, and the array fully replaces the previous
            // element types.
            List<ElementType> elementTypes = new List<ElementType>(new ElementType[] { ElementType.Sync, ElementType.FlowElement});
            if (registerForAgentFlows)
                elementTypes.Add(ElementType.AgentFlowElement);
            if (matrixStep)
                elementTypes.Add(ElementType.MatrixRuleStep);
			elementRegistration.ElementAttribute = elementTypes.ToArray();

			log.Debug("updating invoke method step '{0}'", elementRegistration.Name);
			elementRegistration.MethodName = invokeMethod.Name;

			// The first parameter becomes the anchor data unless the method is marked with
			// ExcludeMethodAsDefault. For example, Process(Order[] items) gives AnchorDataName
			// "items", AnchorDataIsList true, and AnchorDataType set to the full name of Order,
			// taken from the inner type. A method with no parameters clears the anchor.
			if (invokeMethod.GetCustomAttribute<ExcludeMethodAsDefaultAttribute>() == null
				&& invokeMethod.GetParameters().FirstOrDefault() != null)
			{
				elementRegistration.AnchorDataName = invokeMethod.GetParameters().FirstOrDefault().Name;
				elementRegistration.AnchorDataIsList = invokeMethod.GetParameters().FirstOrDefault().ParameterType.IsArray;
				elementRegistration.AnchorDataType = invokeMethod.GetParameters().FirstOrDefault().ParameterType.GetInnerType().FullName;
			}
			else
			{
				// AnchorDataIsList is not reset here, so it keeps whatever value it already had on
				// the registration.
				elementRegistration.AnchorDataName = null;
				elementRegistration.AnchorDataType = null;
			}

			// The registration and its serialized step are saved under the system context, so no
			// check on the caller is made here.
			Instance.SaveWithConfigurationData(new SystemUserContext(), elementRegistration, ObjectGraphSerializer.Serialize(invokeStep));
            return elementRegistration.ComponentRegistrationId;
		}

		public string UpdateInvokeMethodStep(AbstractUserContext userContext, string stepElementId, string invokeClassName, string invokeMethodName, bool registerForAgentFlows, bool matrixStep)
		{
			if (string.IsNullOrEmpty(stepElementId))
				throw new ArgumentException("stepElementId cannot be null nor empty", "stepElementId");
			if (string.IsNullOrEmpty(invokeClassName))
				throw new ArgumentException("invokeClassName cannot be null nor empty", "invokeClassName");
			if (string.IsNullOrEmpty(invokeMethodName))
				throw new ArgumentException("invokeMethodName cannot be null nor empty", "invokeMethodName");

			Type invokeClass = TypeUtilities.FindTypeByFullName(invokeClassName);
			if (invokeClass == null)
				return null;

			MethodInfo invokeMethod = GetAvailableMethods(invokeClass).FirstOrDefault(m => m.Name == invokeMethodName) ?? invokeClass.GetMethods().FirstOrDefault(m => m.Name == invokeMethodName);
			if (invokeMethod == null)
				return null;

			return UpdateInvokeMethodStep(stepElementId, invokeClass, invokeMethod, registerForAgentFlows, matrixStep);
		}

		public string[] GetClassesForStepRegistration(AbstractUserContext userContext)
		{
			List<string> retVal = new List<string>();

			// Only concrete step types can be registered, so open generic definitions and abstract
			// types are skipped. A type that implements both ISyncStep and IAsyncStep is added
			// twice.
			foreach (Type curType in TypeUtilities.FindAllPublicTypes(typeof(ISyncStep)))
			{
				if (curType.IsGenericTypeDefinition || curType.IsAbstract)
					continue;
				retVal.Add(curType.FullName);
			}

			foreach (Type curType in TypeUtilities.FindAllPublicTypes(typeof(IAsyncStep)))
			{
				if (curType.IsGenericTypeDefinition || curType.IsAbstract)
					continue;

				retVal.Add(curType.FullName);
			}

			return retVal.ToArray();
		}
		#endregion

		#region Page

		/// <summary>
		/// Creates a new page element registered in the configuration storage with the specified id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreatePage(AbstractUserContext userContext, string folderId, string name)
		{
			// Page creation passes explicit nulls and false for the extra arguments. The sub-type
			// overloads rely on the helper's default values for those arguments instead.
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Page, null, null, null, false);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a page template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the page template used for the new page configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreatePageFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Page, templateId, null, null, false);
		}

		/// <summary>
		/// Creates a new page element registered in the configuration storage with the specified id and sub-type.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="subElementType">The subelement type id of the page to create.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreatePageWithSubType(AbstractUserContext userContext, string folderId, string name,
			string subElementType)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Page, null, subElementType);
		}

		/// <summary>
		/// Creates a new element registration with a sub-type as a copy of a page template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="subElementType">The subelement type id of the page to create.</param>
		/// <param name="templateId">The id of the page template used for the new page configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreatePageWithSubTypeFromTemplate(AbstractUserContext userContext, string folderId, string name,
			string subElementType, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Page, templateId, subElementType);
		}

		#endregion

		#region Form
		/// <summary>
		/// Creates a new form element registered in the configuration storage with the specified id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateForm(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Form, null);
		}

		/// <summary>
		/// Creates a new form element registered in the configuration storage with the specified form and element registration ids.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="formId">The id of the form.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateFormWithId(AbstractUserContext userContext, string formId, string folderId, string name)
		{
			// The given form id becomes the id of the new element, the sixth argument of Create.
			// CreateFlowWithId, CreateRuleWithId and CreateReportWithId use the same position.
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Form, null, null, formId);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a form template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the form template used for the new form configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateFormFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Form, templateId);
		}

		public string CreateFormFromBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string formBehaviorType)
		{
			if (string.IsNullOrEmpty(formBehaviorType))
				throw new ArgumentNullException("formBehaviorType");

			Type formBehaviorSystemType = TypeUtilities.FindTypeByFullName(formBehaviorType);
			if (formBehaviorSystemType == null)
				throw new InvalidDataException($"Behavior type not found for {formBehaviorType}");

			// The behaviour type needs a public parameterless constructor. If it does not
			// implement IFormBehavior, the as-cast gives null and this is reported as invalid
			// data.
			var behavior = Activator.CreateInstance(formBehaviorSystemType) as IFormBehavior;
			if (behavior == null)
				throw new InvalidDataException("Could not instantiate the form behavior type: $" + formBehaviorType);

			// The element type comes from the behaviour's BasicElementType rather than being fixed
			// to Form. The templateId argument is not passed on.
			var elementRegistration = ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, null, behavior.BasicElementType,
				formBehaviorSystemType.FullName, null);

			return elementRegistration.ComponentRegistrationId;
		}

		public string CreateFormBackground(AbstractUserContext userContext, string folderId, string name)
		{
			// A form background is built through the behaviour path, while its template variant
			// uses the plain Create path with ElementType.FormBackground. CreateEndForm and
			// CreateEndFormFromTemplate follow the same split.
			return Instance.CreateFormFromBehavior(userContext, folderId, name, null, typeof(FormBackgroundBehavior).FullName);
		}

		public string CreateFormBackgroundFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.FormBackground, templateId);
		}

		public string CreateEndForm(AbstractUserContext userContext, string folderId, string name)
		{
			return Instance.CreateFormFromBehavior(userContext, folderId, name, null, typeof(EndFormBehavior).FullName);
		}

		public string CreateEndFormFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.EndForm, templateId);
		}

		#endregion

		#region Flow
		/// <summary>
		/// Creates a new flow element registered in the configuration storage with the specified flow and element registration ids.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="flowId">The id of the flow.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateFlowWithId(AbstractUserContext userContext, string flowId, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Flow, null, null, flowId);
		}

		/// <summary>
		/// Creates a new flow element registered in the configuration storage with the specified name 
		/// and element registration id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateFlow(AbstractUserContext userContext, string folderId, string name)
		{
			// A sequential GUID is used as the flow id. The element is then created with that id
			// through CreateFlowWithId.
			var flowId = SequentialGuid.NewGuid().ToString();
			return CreateFlowWithId(userContext, flowId, folderId, name);
		}

		public string CreateFlowWithExtraSettings(AbstractUserContext userContext, string folderId, string name, FlowInputDataDescription[] inputs, string storeFlowExecutionsInFolderId, string flowRunIdprefix)
		{
			// Any failure, including the LoggedExceptions thrown inside this block, is wrapped
			// again. The caller therefore always sees the outer message, with the cause held as
			// the inner exception.
			try
			{
				// The user context passed in is not used here. Every call takes the current
				// context from UserContextHolder instead.
				var flowId = this.CreateFlow(UserContextHolder.GetCurrent(), folderId, name);
				var elementRegis = this.GetByID(UserContextHolder.GetCurrent(), flowId);
				if (elementRegis == null)
				{
					throw new LoggedException($"Element Registration is not created with Id: {flowId}");
				}

				var flowData = Instance.GetConfigurationData(UserContextHolder.GetCurrent(), flowId);
				// A freshly created flow is expected to already hold serialized configuration
				// data. An empty payload is treated as a failed creation.
				if (ArrayUtilities.IsEmpty(flowData))
				{
					throw new LoggedException($"Flow configuration data does not exist for element registration with Id: {flowId}");
				}

				var flow = ObjectGraphSerializer.Deserialize<Flow>(flowData, ReferenceUpdatePolicy.ForceUpdate);

				// A null inputs argument keeps the flow's existing inputs, while an empty array
				// replaces them with none.
				if (inputs != null)
				{
					flow.Input = inputs;
				}

				// The reporting setup step is only added when a folder id is given. It is placed
				// at a fixed position, 200 by 100, and gets the flow name and the name plus "
				// Description" as constant inputs.
				if (!string.IsNullOrEmpty(storeFlowExecutionsInFolderId))
				{
					var step = new FlowStep(new SetupProcessFolder() { ParentFolder = storeFlowExecutionsInFolderId, FlowRunIdPrefix = flowRunIdprefix });
					step.Name = "Setup Flow Reporting";
					step.X = 200;
					step.Y = 100;
					flow.AddStep(step);

					step.AddInputMapping(new ConstantInputMapping() { InputDataName = "Folder Name", Value = name });
					step.AddInputMapping(new ConstantInputMapping() { InputDataName = "Folder Description", Value = name + " Description" });
				}

				// The registration and the modified flow are saved together, so the added step and
				// inputs persist in one call.
				Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), elementRegis, WritableHelper.Write(flow));
				return flowId;
			}
			catch (Exception ex)
			{
				throw new LoggedException("Error creating a flow with extra settings", ex);
			}
		}

		/// <summary>
		/// Creates a new element registration as a copy of a flow template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the flow template used for the new flow configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateFlowFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Flow, templateId);
		}
        public string CreateFlowFromTemplateAndBehaviorType(AbstractUserContext userContext, string folderId, string name, string templateId, string flowBehaviorType)
        {
			// The null-conditional returns null when no registration was created, instead of
			// throwing.
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, templateId, ElementType.Flow, flowBehaviorType, null)?.ComponentRegistrationId;
        }

        /// <summary>
        /// Creates a new Agent Flow element registered in the configuration storage with the specified name and element registration id.
        /// </summary>
        /// <param name="userContext">The account requesting the operation.</param>
        /// <param name="folderId">The id of the folder where the new element will reside.</param>
        /// <param name="name">The name of the element.</param>
        /// <returns>The id of the element registration.</returns>
        public string CreateAgentFlow(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.AgentFlow);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a flow template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the flow template used for the new flow configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateAgentFlowFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.AgentFlow, templateId);
		}
		#endregion

		#region Rule
		/// <summary>
		/// Creates a new rule element registered in the configuration storage with the specified rule and element registration ids.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="ruleId">The id of the rule.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateRuleWithId(AbstractUserContext userContext, string ruleId, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Rule, null, null, ruleId);
		}
		
		/// <summary>
		/// Creates a new rule element registered in the configuration storage with the specified name 
		/// and element registration id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateRule(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Rule);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a rule template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the rule template used for the new rule configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateRuleFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Rule, templateId);
		}

        public string CreateRuleFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior)
        {
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, templateId, ElementType.Rule, behavior, null)?.ComponentRegistrationId;
		}

		#endregion

		#region Truth Table

		/// <summary>
		/// Creates a new truth table element registered in the configuration storage with the specified name 
		/// and element registration id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateTruthTable(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.TruthTable);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a truth table template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the truth table template used for the new truth table configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateTruthTableFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.TruthTable, templateId);
		}

		public string CreateTruthTableFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior)
		{
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, templateId, ElementType.TruthTable, behavior, null)?.ComponentRegistrationId;
		}
		#endregion

		#region Rule Table
		/// <summary>
		/// Creates a new rule table element registered in the configuration storage with the specified name 
		/// and element registration id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateRuleTable(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.RuleTable);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a rule table template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the rule table template used for the new rule table configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateRuleTableFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.RuleTable, templateId);
		}

		public string CreateRuleTableFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior)
		{
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, templateId, ElementType.RuleTable, behavior, null)?.ComponentRegistrationId;
		}
		#endregion

		#region Matrix Rule
		/// <summary>
		/// Creates a new rule element registered in the configuration storage with the specified name 
		/// and element registration id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateMatrixRule(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.MatrixRule);
		}

		/// <summary>
		/// Creates a new rule element registered in the configuration storage with the specified name 
		/// and element registration id.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="behaviorName">The behavior type of the matrix rule to create.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateMatrixRuleWithBehavior(AbstractUserContext userContext, string folderId, string name, string behaviorName)
		{
			// A matrix rule with a behaviour has no template. The behaviour name decides its
			// configuration data.
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, null, ElementType.MatrixRule, behaviorName, null)?.ComponentRegistrationId;
		}

		/// <summary>
		/// Creates a new element registration as a copy of a matrix rule template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the matrix rule template used for the new matrix rule configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateMatrixRuleFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.MatrixRule, templateId);
		}


		#endregion

		#region Report
		/// <summary>
		/// Creates a new report element registered in the configuration storage.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateReport(AbstractUserContext userContext, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Report, null);
		}

		/// <summary>
		/// Creates a new element registration as a copy of a report template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the report template used for the new report configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateReportFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Report, templateId);
		}

		/// <summary>
		/// Creates a new report element registered in the configuration storage with the specified report and element registration ids.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="reportId">The id of the report.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateReportWithId(AbstractUserContext userContext, string reportId, string folderId, string name)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.Report, null, null, reportId);
		}

		#endregion

		#region Text Merge
		/// <summary>
		/// Creates a new TextMerge element.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateTextMerge(AbstractUserContext userContext, string folderId, string name)
		{
			// Text merges created without a behaviour get the sub-type "Text", both here and in
			// the template variant.
			return ElementRegistrationUtils.Create(folderId, name, ElementType.TextMerge, null, "Text");
		}

		/// <summary>
		/// Creates a new element registration as a copy of a text merge template.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="name">The name of the element.</param>
		/// <param name="templateId">The id of the template used for the new text merge configuration.</param>
		/// <returns>The id of the element registration.</returns>
		public string CreateTextMergeFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			return ElementRegistrationUtils.Create(folderId, name, ElementType.TextMerge, templateId, "Text");
		}

        public string CreateTextMergeFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior)
        {
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, templateId, ElementType.TextMerge, behavior, null)?.ComponentRegistrationId;
		}

		public string CreateTextMergeWithSubType(AbstractUserContext userContext, string folderId, string name,
			string subElementType, string templateId)
		{
			// This uses the behaviour-capable path with no behaviour, so the template and the
			// sub-type decide the content.
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, templateId, ElementType.TextMerge, null, null, subElementType)?.ComponentRegistrationId;
		}

		public string CreateTextMergeWithSubTypeFromBehavior(AbstractUserContext userContext, string folderId, string name,
			string subElementType, string behaviorType)
		{
			return ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, null, ElementType.TextMerge, behaviorType, null, subElementType)?.ComponentRegistrationId;
		}
		#endregion

		#region Domain

		/// <summary>
		/// Create a new element registration of the specified type and subtype containing the specified data.
		/// This method is expected used only by IDE Domain.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The folder to contain the element.</param>
		/// <param name="elementType">The type of element</param>
		/// <param name="subElementType">The subelement type</param>
		/// <param name="name">The element name</param>
		/// <param name="data">The element data</param>
		/// <returns>The id of the newly created registration</returns>
		public string CreateDesignerElementTemplate(AbstractUserContext userContext, string folderId, ElementType elementType, string subElementType, string name, byte[] data)
		{
			var registration = ElementRegistrationUtils.Create(folderId, name, elementType, null, subElementType);
			// Configuration data is written only when creation returned an id. Otherwise the empty
			// or null result is returned unchanged.
			if (!string.IsNullOrWhiteSpace(registration))
			{
				this.SetConfigurationData(userContext, registration, data);
			}
			return registration;
		}
		#endregion

		#region Context info

		/// <summary>
		/// Registers element info context
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="folderId">The id of the folder where the new element will reside.</param>
		/// <param name="elementType">Type of element to use.</param>
		/// <param name="preselectedTemplateId">The id of the preselected template id if apply.</param>
		/// <param name="preselectedBehaviorType">The type of preselected behavior if apply.</param>
		/// <param name="subElementType">The subelement type id of the element to create.</param>
		/// <param name="defaultName">The default name for element</param>
		/// <returns>The id of the ContextProviderRegistration.</returns>
		public string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType,
			string preselectedTemplateId, string preselectedBehaviorType, string subElementType, string defaultName)
		{
			// The id is a new random GUID, so the registration check will practically never find
			// it already present.
			string contextId = Guid.NewGuid().ToString();
			if (ContextProviderRegistration.IsRegistered(contextId))
			{
				ContextProviderRegistration.UnregisterProvider(contextId);
			}
			var p =
				new ReflectionContextProvider(new ElementContextInfo(folderId, elementType, preselectedTemplateId,
					preselectedBehaviorType, subElementType, defaultName));
			return ContextProviderRegistration.RegisterContext(contextId, p);
		}


		/// <summary>
		/// Unregisters the corresponding context for the specified <paramref name="contextProviderRegistrationId"/>.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="contextProviderRegistrationId">The id of previously registered context.</param>
		public void UnRegisterElementInfoContext(AbstractUserContext userContext, string contextProviderRegistrationId)
		{
			// Unregistering an id that is not registered does nothing, so calling this twice is
			// harmless.
			if (ContextProviderRegistration.IsRegistered(contextProviderRegistrationId))
			{
				ContextProviderRegistration.UnregisterProvider(contextProviderRegistrationId);
			}
		}

		/// <summary>
		/// Gets an element info defined in the context with corresponding id that should be already registered before calling this method.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="contextProviderRegistrationId">The id of previously registered context.</param>
		/// <returns>The element info held by the context.</returns>
		public ElementContextInfo GetElementInfoFromContext(AbstractUserContext userContext,
			string contextProviderRegistrationId)
		{
			// The flags passed to Get are not explained by this file. A missing provider, or one
			// that is not a ReflectionContextProvider, throws.
			var ctx = ContextProviderRegistration.Get(contextProviderRegistrationId, true, true) as ReflectionContextProvider;

			if (ctx == null)
				throw new LoggedException("Reflection Context provider not found with Id: " + contextProviderRegistrationId);

			// This returns null when the provider's target is not an ElementContextInfo.
			// CreateElementRegistrationFromContext checks for that case.
			return ctx.Target as ElementContextInfo;
		}

		/// <summary>
		/// Creates an element registration and configuration data defined in a context with corresponding id that should be already registered before calling this method
		/// The context provides the folder into element would reside, the element type, the optional subelementType and a
		/// preselected template if the element creation process was preseleceted this way.
		/// </summary>
		/// <param name="userContext">The account requesting the operation.</param>
		/// <param name="contextId">The id of previously registered context.</param>
		/// <returns>The nbewly created element registration id</returns>
		public string CreateElementRegistrationFromContext(AbstractUserContext userContext, string contextId)
		{
			var eleContext = GetElementInfoFromContext(userContext, contextId);

			if (eleContext == null)
				throw new LoggedException("Context provides not an ElementContextInfo type");

			return CreateElementRegistrationHelper.Create(eleContext);
		}

		#endregion

		#region Invoke Method Step
		#region Public Methods
		public string[] GetAvailableNamespacesForInvokeMethodStep(AbstractUserContext userContext)
		{
			HashSet<string> availableNamespaces = new HashSet<string>();

			// Every public type in the loaded assemblies is scanned, and acceptClass runs a method
			// scan for each type. The cost therefore grows with the number of types times the
			// number of methods.
			foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(object), false, referencedAssemblies: false))
			{
				// The namespace is only added when at least one class in it has a usable method.
				// Types in the global namespace have a null Namespace and are never listed.
				if (type.Namespace != null &&
					!availableNamespaces.Contains(type.Namespace) &&
					acceptClass(type))
				{
					availableNamespaces.Add(type.Namespace);
				}
			}

			return availableNamespaces.ToArray();
		}

		[Cache(nameof(userContext))]
		public string[] GetAvailableClassesForInvokeMethodStep(AbstractUserContext userContext, string Namespace)
		{
			List<string> retVal = new List<string>();

			foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(object), false, referencedAssemblies: false))
			{
				// The comparison is exact, so classes in child namespaces are not included. A null
				// Namespace argument matches only types in the global namespace.
				if (type.Namespace == Namespace &&
					acceptClass(type))
				{
					retVal.Add(type.FullName);
				}
			}

			return retVal.ToArray();
		}

		[Cache(nameof(userContext))]
		public string[] GetAvailableMethodsForInvokeMethodStep(AbstractUserContext userContext, string className)
		{
			if (string.IsNullOrEmpty(className))
				throw new ArgumentException("className cannot be null nor empty", "className");

			Type type = TypeUtilities.FindTypeByFullName(className);
			if (string.IsNullOrWhiteSpace(className))
				throw new LoggedException("no type specified");
			if (type == null)
				throw new LoggedException($"type '{className}' was not found");
			List<string> methodNames = new List<string>();

			// Overloads share a name, and only the first accepted overload is kept. The step
			// stores just the method name, so later overloads with the same name are logged and
			// skipped. The order depends on what GetMethods returns.
			foreach (MethodInfo methInfo in type.GetMethods())
			{
				if (acceptMethod(methInfo))
				{
					if (methodNames.Contains(methInfo.Name))
					{
						log.Debug($"Invoke methods do not support overloaded methods {methInfo.Name} / {className}");
					}
					else
						methodNames.Add(methInfo.Name);
				}
			}

			return methodNames.ToArray();
		}
		#endregion

		#region User Management
		/// <summary>
		/// Unlike GetAvailableMethodsForInvokeMethodStep, this returns every accepted MethodInfo,
		/// including overloads that share a name.
		/// </summary>
		public static MethodInfo[] GetAvailableMethods(Type t)
		{
			List<MethodInfo> methodList = new List<MethodInfo>();

			foreach (MethodInfo methInfo in t.GetMethods())
			{
				if (acceptMethod(methInfo))
				{
					methodList.Add(methInfo);
				}
			}

			return methodList.ToArray();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// A parameter type is usable when it is public, not nested, and either a simple value
		/// type, a string, a date or time span, a data contract type, or a type WritableHelper
		/// reports as writable. Arrays are judged by their element type, so int[] passes because
		/// int does.
		/// </summary>
		private static bool acceptType(Type type)
		{
			if (type.IsArray)
				type = type.GetElementType();

			return type.IsPublic &&
			       !type.IsNested && // Flow.AnchorData enforces seralizeable and nested does not support that.
			       (type.IsPrimitive || type.IsValueType || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan)
			        || type.GetCustomAttributes(typeof(System.Runtime.Serialization.DataContractAttribute), true).Length > 0 || WritableHelper.IsWritable(type));
		}

		internal static bool acceptMethod(MethodInfo methodInfo)
		{
			if (!methodInfo.IsPublic)
				return false;
			// Special-name methods are property accessors, event accessors and operators. Only
			// ordinary methods are offered.
			if (methodInfo.IsSpecialName)
				return false;
			if (methodInfo.IsGenericMethod || methodInfo.IsGenericMethodDefinition)
				return false;
			// An instance method on an abstract type cannot be called, because there is no
			// instance to create. Static methods on abstract types, including static classes, are
			// still accepted.
			if (methodInfo.DeclaringType.IsAbstract && !methodInfo.IsStatic)
				return false;
			// Instance methods are only offered when the declaring type has a public parameterless
			// constructor, since the step must be able to create the object itself before calling
			// the method.
			if (!methodInfo.IsStatic && methodInfo.DeclaringType.GetConstructor(Type.EmptyTypes) == null)
				return false;
			if (methodInfo.DeclaringType.Assembly.FullName.StartsWith("Rebex"))
				return false;
			// Compiler-generated members such as lambdas, iterators and anonymous types carry
			// angle brackets in their names. Excluding both the method and its declaring type
			// keeps them out of the designer lists.
			if (methodInfo.Name.Contains("<") || methodInfo.Name.Contains(">") || methodInfo.DeclaringType.Name.Contains("<") || methodInfo.DeclaringType.Name.Contains(">"))
				return false;
			// These members come from System.Object on every type and would otherwise appear in
			// every class's list.
			if (methodInfo.Name == "Equals" || methodInfo.Name == "GetType" || methodInfo.Name == "ToString" || methodInfo.Name == "GetHashCode")
				return false;
			try
			{
				// Every parameter must pass acceptType and none may be an out parameter. One
				// rejected parameter rejects the whole method, and a method with no parameters
				// passes this loop.
				foreach (ParameterInfo curParam in methodInfo.GetParameters())
				{
					if (curParam.IsOut || !acceptType(curParam.ParameterType))
						return false;
				}
			}
			catch (Exception e)
			{
				log.Warn(e, "Error finding parameterInfo of " + methodInfo.Name + " method");
				return false;
			}

			return true;
		}

		private bool acceptClass(Type type)
		{
			// A class is only listed when it has at least one method that acceptMethod accepts, so
			// a public class with nothing callable stays hidden. Each check performs a full method
			// scan through the service instance.
			return type.IsClass &&
			       !type.IsGenericTypeDefinition &&
			       // to be in list, there must be at least one available method
			       Instance.GetAvailableMethodsForInvokeMethodStep(UserContextHolder.GetCurrent(), type.FullName).Length > 0;
		}

		#endregion

		#endregion

		public static void SetName(AbstractUserContext userContext, string elementRegistrationId, string name)
		{
			if (string.IsNullOrEmpty(elementRegistrationId))
				throw new ArgumentException("elementRegistrationId cannot be null nor empty", "elementRegistrationId");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name cannot be null nor empty", "name");

			ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
			// The registration is fetched directly through the ORM, not through the service.
			ElementRegistration elementRegistration = orm.Fetch(elementRegistrationId, false, false);
			if (elementRegistration == null)
				throw new EntityNotFoundException(string.Format("ElementRegistration '{0}' was not found", elementRegistrationId))
				{
					EntityID = elementRegistrationId,
					EntityTypeName = typeof(ElementRegistration).FullName
				};

			// if the registration is already in a folder, verify edit permission
			if (elementRegistration.EntityFolderID != null)
				FolderService.EnsureUserContextPermissions(userContext, elementRegistration.EntityFolderID,
					FolderPermission.CanEdit);

			elementRegistration.EntityName = name;
			// Only the name changes, and no duplicate-name check within the folder is made here.
			orm.Store(elementRegistration);
		}
	}
}
