/*
 * Flow behavior for form-rule flows. When a flow is declared, it lists fixed form inputs plus the
 * output data of the form's outcome scenarios. At run time it packs the raw trigger and session
 * values into FormData and FormInputData objects and copies matching surface values into the flow
 * state. The form comes from the part of the flow id before the first '.', taken from the designer
 * if open or else read from configuration storage. FormData and FormInputData expose form values
 * to the flow, using a form id tag to find the form.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using NorbeTix.UI.Core;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.StepFactories;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers;

namespace TorveNor.ComponentData
{
	public class FormRuleFlowBehavior : DefaultFlowBehavior, IFlowBehaviorWithToolbox
	{
		public const string FORM_DATA_KEY = "FormData";
		public const string TRIGGER_COMPONENT_ID_KEY = "TriggerComponentId";
		public const string TRIGGER_COMPONENT_TYPE_KEY = "TriggerComponentType";
		public const string FORM_SESSION_INFO_ID_KEY = "FromSessionInfoId";
		public const string TRIGGER_COMPONENT_NAME_KEY = "TriggerComponentName";
		public const string FORM_RULE_ID_KEY = "FormRuleId";
		public const string SURFACE_KEY = "Surface";
		const string FORM_INPUT_DATA = "Form Input Data";
		
		/// <summary>
		/// Cached once per process and shared by every instance. GetToolboxFactory fills it.
		/// </summary>
		static CompositeStepFactory rootToolboxFactory;

		public override string Name => "Form Rule Flow";

		public override string GetUserMessage(Flow f)
		{
			return "Change flow data or use steps in the 'Form Rules' category to change form data, visibility or validation";
		}

		public override bool IsUserSettable
		{
			get
			{
				return false;
			}
		}

		public override bool ShowFlowInputs => false;
		public override bool IncludeInRecentResults => false;

		/// <summary>
		/// The 'as' casts turn a missing value or a value of the wrong type into null, and the
		/// nullable cast does the same for the trigger type.
		/// </summary>
		public override void ProcessInputValues(Flow flow, FlowStateData data)
		{
			var formSessionInfoId = data[FORM_SESSION_INFO_ID_KEY] as string;
			var formRuleId = data[FORM_RULE_ID_KEY] as string;
			var surface = data[SURFACE_KEY] as IFormSessionSurface;
			var triggerType = data[TRIGGER_COMPONENT_TYPE_KEY] as FormTriggerType?;
			var triggerId = data[TRIGGER_COMPONENT_ID_KEY] as string;
			var triggerName = data[TRIGGER_COMPONENT_NAME_KEY] as string;
			data[FORM_DATA_KEY] = new FormData { FormSessionInfoId = formSessionInfoId, FormRuleId = formRuleId, Surface = surface, TriggerComponentId = triggerId, TriggerComponentName = triggerName, TriggerComponentType = triggerType };
			data[FORM_INPUT_DATA] = new FormInputData() { FormSessionInfoId = formSessionInfoId, Surface = surface};
			AddDataFromSurfaceOutcome(surface, data);
		}

		/// <summary>
		/// For each output data entry of every outcome scenario, the value with the same name is
		/// copied from the surface data. Names that the surface does not hold leave the flow state
		/// unchanged.
		/// </summary>
		private void AddDataFromSurfaceOutcome(IFormSessionSurface surface, FlowStateData data)
		{
			var outcomes = surface.FormSurface.GetOutcomeScenarios();
			if (outcomes != null && outcomes.Any())
			{
				foreach (var outcome in outcomes)
				{
					foreach (var outcomeOutputData in outcome.OutputData)
					{
						if (surface.SurfaceData.ContainsKey(outcomeOutputData.Name))
						{
							data[outcomeOutputData.Name] = surface.SurfaceData[outcomeOutputData.Name];
						}
					}
				}
			}
		}

		/// <summary>
		/// Declares five fixed inputs, then the output data of all outcome scenarios. Both provider
		/// object types get the form id as their TagValue, and their GetSubItems use a stored form
		/// id to look up the form.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			var formData = new[] { 
				new DataDescription(typeof(FormData), FORM_DATA_KEY) { TagValue = GetFormId(flow.Id) },
				new DataDescription(typeof(string), TRIGGER_COMPONENT_NAME_KEY),
				new DataDescription(typeof(string), TRIGGER_COMPONENT_ID_KEY),
				new DataDescription(new QuameVex(typeof(FormTriggerType)), TRIGGER_COMPONENT_TYPE_KEY, false, true, true),
				new DataDescription(typeof(FormInputData), FORM_INPUT_DATA) { TagValue = GetFormId(flow.Id) },
			};

			// If the form is not found or has no scenarios, the null-conditional chain yields null
			// and only the five fixed inputs are returned.
			var outcomeScenario = GetFormFromFlow(flow.Id)?.GetOutcomeScenarios()?.SelectMany(s => s.OutputData);
			return formData.Concat(outcomeScenario ?? Enumerable.Empty<DataDescription>()).ToArray();
		}

		static string GetFormId(string flowId)
		{
			// For example, "F1.rule.x" gives "F1", an id with no dot is returned whole, and a null
			// or empty id gives null.
			return string.IsNullOrEmpty(flowId) ? null : flowId.Split('.')[0];
		}

		/// <summary>
		/// Prefers the surface currently open in the designer. Failing that, it reads the stored
		/// XML under the form id with a system user context and parses it into a surface.
		/// </summary>
		internal static FormSurface GetFormFromFlow(string flowId)
		{
			var formId = GetFormId(flowId);
			if (string.IsNullOrEmpty(formId))
			{
				return null;
			}
			var surface = FormDesignerService.GetSurfaceIfEditing(formId);
			if (surface != null)
			{
				return surface;
			}
			var xml = ConfigurationStorageService.Instance.GetConfigurationData(new SystemUserContext(), formId);
			surface = FormSurfaceHelpers.ReadSurface(xml, formId);

			return surface;
		}

		/// <summary>
		/// The first call builds the root factory and adds FormRuleFlowFactory once. Later calls
		/// return the cached object.
		/// </summary>
		internal static CompositeStepFactory GetToolboxFactory()
		{
			if (rootToolboxFactory == null)
			{
				CreateToolboxModels();
				rootToolboxFactory.AddFactory(new FormRuleFlowFactory());
			}

			return rootToolboxFactory;
		}

		static void CreateToolboxModels()
		{
			if (rootToolboxFactory == null)
			{
				// The root folder is the system Components folder, resolved in the current user's
				// context.
				string rootToolboxFolderId = FolderService.Instance.GetSystemFolderID(UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components);
				rootToolboxFactory = FlowEditService.CreateRootToolboxFactory(rootToolboxFolderId);
			}
		}

		public IFlowEntityFactory GetRootToolbox(Flow flow)
		{
			return GetToolboxFactory();
		}
	}

	/// <summary>
	/// Exposes the surface's data dictionary as flow data. Reads and writes go straight to
	/// Surface.SurfaceData, so Surface must be set before GetValue or SetValue is called.
	/// </summary>
	public class FormInputData : IDataProviderObject
	{
		public string FormSessionInfoId { get; set; }

		public IFormSessionSurface Surface { get; set; }

		private string formId;

		/// <summary>
		/// Needs SetTag to have stored the form id first. Without a form or its InputData, the
		/// result is an empty array.
		/// </summary>
		public DataDescription[] GetSubItems()
		{
			var dataDescriptions = new List<DataDescription>();
			var formSurface = FormRuleFlowBehavior.GetFormFromFlow(formId);
			if (formSurface?.InputData != null)
			{
				dataDescriptions.AddRange(formSurface.InputData.Select(sc => sc.GetDataDescription()));
			}

			return dataDescriptions.ToArray();
		}

		/// <summary>
		/// A blank or unknown name returns null.
		/// </summary>
		public object GetValue(string name)
		{
			var surfaceDict = Surface.SurfaceData;
			if (!string.IsNullOrWhiteSpace(name) && surfaceDict.ContainsKey(name))
			{
				return surfaceDict[name];
			}

			return null;
		}

		public void SetPath(string name)
		{
		}

		public void SetTag(string tag)
		{
			formId = tag;
		}

		/// <summary>
		/// Adds a new key or overwrites an existing one. A blank name is ignored.
		/// </summary>
		public void SetValue(string name, object value)
		{
			var surfaceDict = Surface.SurfaceData;
			if (!string.IsNullOrWhiteSpace(name))
			{
				if (surfaceDict.ContainsKey(name))
				{
					surfaceDict[name] = value;
				}
				else
				{
					surfaceDict.Add(name, value);
				}
			}
		}
	}

	/// <summary>
	/// Flow-side view of the form. GetSubItems lists one data entry per component and per component
	/// part, and GetValue returns control data objects bound to the current session.
	/// </summary>
	public class FormData : IDataProviderObject
	{
		public FormData()
		{
		}

		public string FormSessionInfoId { get; set; }
		public string FormRuleId { get; set; }

		public FormTriggerType? TriggerComponentType { get; set; }
		public string TriggerComponentId { get; set; }
		public string TriggerComponentName { get; set; }
		public IFormSessionSurface Surface { get; set; }

		string formId;
		public void SetTag(string tag)
		{
			this.formId = tag;
		}

		public void SetPath(string name)
		{
		}

		/// <summary>
		/// For each child of the root container, adds one FormControlData entry. If the component
		/// supports parts, it also adds one SupportPartsControlData entry per part. In the
		/// TagValue, ids are joined by "----||----", for example form "F1", component "C7" and part
		/// "Street" give "F1----||----C7----||----Street".
		/// </summary>
		public DataDescription[] GetSubItems()
		{
			var dataDescriptions = new List<DataDescription>();
			var formSurface = FormRuleFlowBehavior.GetFormFromFlow(this.formId);
			if (formSurface != null)
			{
				foreach (IFormComponent component in formSurface.RootContainer.EnumerateChildren())
				{
					dataDescriptions.Add(new DataDescription()
					{
						Type = new QuameVex(typeof(FormControlData)),
						Name = CleanComponentName(component.ComponentName),
						DisplayName = component.ComponentName,
						TagValue = formId + "----||----" + component.ComponentId,
						ExcludeNameInTitle = true
					});

					if (component is ISupportParts supportParts)
					{
						foreach (var part in supportParts.GetParts(false))
						{
							dataDescriptions.Add(new DataDescription()
							{
								Type = new QuameVex(typeof(SupportPartsControlData)),
								Name = CleanComponentName(part),
								DisplayName = part,
								TagValue = formId + "----||----" + component.ComponentId + "----||----" + part,
								ExcludeNameInTitle = true
							});
						}
					}
				}
			}

			return dataDescriptions.ToArray();
		}

		/// <summary>
		/// GetSubItems and GetValue both use this, so listed names and looked-up names match.
		/// </summary>
		internal static string CleanComponentName(string componentName)
		{

			componentName = StringUtils.StripInvalidCharactersFromLanguageName(componentName);
			return componentName;
		}

		/// <summary>
		/// Returns null while FormSessionInfoId is empty. Only the text before the first '.' is
		/// used, for example "Address_Street.Value" becomes "Address_Street". Its prefix "Address"
		/// is then compared with cleaned component names, and if the matching control supports
		/// parts, part data for "Address_Street" is returned. Otherwise plain control data is
		/// returned.
		/// </summary>
		public object GetValue(string name)
		{
			if (!string.IsNullOrEmpty(FormSessionInfoId))
			{
				var componentName = name.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];
				// if this is not a "compount component" (i.e. AddressField) then use normal, otherwise break it up into parts
				if (componentName.Contains("_"))
				{
					var parentComponentName = componentName.Split('_')[0];
					var parentWidget = this.Surface?.FormSurface?.FindControl<SilverFormComponentBase>(s => CleanComponentName(s.ComponentName) == parentComponentName);
					if (parentWidget is ISupportParts)
					{
						return new SupportPartsControlData(this.Surface, this.FormSessionInfoId, componentName, FormRuleId);
					}
				}

				return new FormControlData(this.Surface, this.FormSessionInfoId, componentName, FormRuleId);
			}

			return null;
		}

		/// <summary>
		/// Writes through this object are ignored.
		/// </summary>
		public void SetValue(string name, object value)
		{
		}
	}
}
