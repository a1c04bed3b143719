/*
 * Lets form rules treat one form control as a set of named data items: it describes which items
 * the control offers, reads them and writes them. GetSubItems finds the design-time control
 * through the form and component ids that SetTag parses, and describes it with
 * GetControlDataDescriptions. GetValue and SetValue act on the live control, which they find on
 * the session surface by ComponentName. SetValue gathers client events for each change and sends
 * them as one batch for FormSessionInfoId. Validation issues are stored on the surface under
 * FormRuleId, and the validation read, write and clear paths all share that store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.ComponentData
{
	public class FormControlData : IDataProviderObject
	{
		/// <summary>
		/// GetValue and SetValue compare these keys only after the incoming name has been converted
		/// back from its rule-facing form.
		/// </summary>
		public const string CONTROL_VALUE_KEY = "Value";
		public const string CONTROL_SOURCE_VALUE_KEY = "Item Source";
		public const string CONTROL_SELECTED_VALUE_KEY = "Selected Item";
		public const string CONTROL_IS_VISIBLE_KEY = "Visible";
		public const string CONTROL_IS_ENABLE_KEY = "Enabled";
		public const string CONTROL_IS_DISABLE_AND_HIDE_VALUE_KEY = "DisabledAndHideValue";
		public const string CONTROL_INITIALVALUE_KEY = "InitialValue";
		public const string CONTROL_VALIDATION_REASON_KEY = "ValidationReason";
		public const string CONTROL_VALIDATION_ISSUES_KEY = "ValidationIssues";
		// Input object used to clear current issues for the given surface from the control.
		public const string CONTROL_VALIDATION_ISSUES_CLEAR_KEY = "ClearValidationIssues";
		public const string CONTROL_VALIDATION_BREAKLEVEL = "BreakLevel";
		/// <summary>
		/// The two outcome keys are read-only: GetValue answers them, while SetValue rejects them.
		/// </summary>
		private const string CONTROL_OUTCOME_NAME_KEY = "Outcome Name";
		private const string CONTROL_OUTCOME_NAMES_KEY = "Outcome Names";
		
		/// <summary>
		/// Holds the first tag segment parsed by SetTag; GetSubItems uses it to find the designed
		/// form.
		/// </summary>
		private string formId;
		protected IFormSessionSurface surface;
		/// <summary>
		/// Caches the live control found by GetControlFromSession.
		/// </summary>
		SilverFormComponentBase control;

		public FormControlData() { }

		/// <summary>
		/// GetValue and SetValue need the surface; with the parameterless constructor it stays
		/// null, and the control lookup then returns null.
		/// </summary>
		public FormControlData(IFormSessionSurface surface, 
			                   string formSessionInfoId,
			                   string componentName,
			                   string formRuleId)
		{
			this.surface = surface;
			FormSessionInfoId = formSessionInfoId;
			ComponentName = componentName;
			FormRuleId = formRuleId;
		}
		
		public void SetPath(string name)
		{
			
		}

		public string ComponentName { get; set; }
		public string ComponentId { get; set; }
		public string FormSessionInfoId { get; set; }
		public string FormRuleId { get; set; }
		
		/// <summary>
		/// For example, "formA----||----comp7" sets formId to "formA" and ComponentId to "comp7". A
		/// tag without the separator sets both to the whole tag. A null or empty tag keeps the
		/// earlier values.
		/// </summary>
		public void SetTag(string tag)
		{
			if (String.IsNullOrEmpty(tag))
			{
				return;
			}
			string[] tags = tag.Split(new[] { "----||----" }, StringSplitOptions.RemoveEmptyEntries);
			formId = tags.FirstOrDefault();
			ComponentId = tags.LastOrDefault();
		}
		
		internal SilverFormComponentBase GetControlFromSession()
		{
			// Matches the cleaned design name of each control against ComponentName. A null result
			// is not cached, so the next call searches again.
			return control ??
			       (control = surface?.FormSurface?.FindControl<SilverFormComponentBase>(s => FormData.CleanComponentName(s.ComponentName) == ComponentName));
		}
		
		public DataDescription[] GetSubItems()
		{
			// If the form or the component is not found, control is null. Then only the Visible
			// and Enabled descriptions come back, because no type test matches.
			FormSurface formFromFlow = FormRuleFlowBehavior.GetFormFromFlow(formId);
			IFormComponent control = formFromFlow?.RootContainer.EnumerateChildren().FirstOrDefault(c => c.ComponentId == ComponentId);
			return GetControlDataDescriptions(control);
		}

		/// <summary>
		/// Builds the items in a fixed order: the visibility pair, then items chosen by the
		/// control's kind, then validation issues, then the outcome item, and finally any renaming
		/// to rule-facing names. Input and producer items whose name is already in the list are
		/// skipped.
		/// </summary>
		internal static DataDescription[] GetControlDataDescriptions(IFormComponent control,
		                                                             bool includeInitialValue = true,
		                                                             bool includeValidations = true,
		                                                             bool includeVisiblity = true,
		                                                             bool includeInputData = true,
		                                                             bool includeOutcome = true)
		{
			var controlDetails = new List<DataDescription>();
			if (includeVisiblity)
			{
				controlDetails.Add(new DataDescription(typeof(bool), CONTROL_IS_VISIBLE_KEY));
				controlDetails.Add(new DataDescription(typeof(bool), CONTROL_IS_ENABLE_KEY));
			}

			if (control is IDataConsumer consumer && control is IDataProducer producers)
			{
				// In this case the control's one input and one output describe the same value, so
				// only the output is listed, once.
				if (IsSingleOutput(control))
				{
					// IsSingleOutput has already confirmed that the first scenario holds exactly
					// one output, so these FirstOrDefault calls find an item.
					DataDescription output = producers.OutcomeScenarios.FirstOrDefault().OutputData.FirstOrDefault();
					controlDetails.Add(output);
					
					if (includeInitialValue && control is IInitialValueProvider)
					{
						controlDetails.Add(new DataDescription(output.Type, CONTROL_INITIALVALUE_KEY) { IsReadOnly = true} );
					}
				}
				else
				{
					// Inputs are added before outputs. For example, an input "Text" and an output
					// "Text" give a single entry, which is the input's description.
					if (includeInputData && consumer.InputData != null)
					{
						foreach (DataDescription item in consumer.InputData)
						{
							if (!String.IsNullOrEmpty(item.Name)
							    && !controlDetails.Any(s => s.Name == item.Name))
							{
								controlDetails.Add(item);
							}
						}
					}
					AddProducerData(controlDetails, producers);
				}
				if (includeValidations)
					controlDetails.Add(new DataDescription(typeof(FormControlValidationIssue), CONTROL_VALIDATION_ISSUES_KEY, true));
			}
			else if (control is IDataConsumer ic)
			{
				if (includeInputData && ic.InputData != null)
				{
					// if only one input, use that name
					if (ic.InputData.Count() == 1)
					{
						DataDescription firstOrDefault = ic.InputData.FirstOrDefault();
						controlDetails.Add(firstOrDefault);
					}
					else
					{
						foreach (DataDescription item in ic.InputData)
						{
							if (!String.IsNullOrEmpty(item.Name)
							    && !controlDetails.Any(s => s.Name == item.Name))
							{
								controlDetails.Add(item);
							}
						}
					}
				}
			}
			else if (control is IDataProducer ip)
			{
				AddProducerData(controlDetails, ip);
			}
			else if (control is IFormContainer)
			{
				if (includeValidations)
					controlDetails.Add(new DataDescription(typeof(FormControlValidationIssue), CONTROL_VALIDATION_ISSUES_KEY, true));
			}
			if (includeOutcome)
			{
				if (control is ISilverFormOutcomePathProvider outcomeProvider && outcomeProvider.PossibleOutcomeNames != null)
				{
					// Exactly one possible outcome gives the scalar "Outcome Name" item. Any other
					// count, zero included, gives "Outcome Names", with true as the third
					// argument.
					if (outcomeProvider.PossibleOutcomeNames.Length == 1)
						controlDetails.Add(new DataDescription(typeof(string), CONTROL_OUTCOME_NAME_KEY, false) { IsReadOnly = true });
					else
						controlDetails.Add(new DataDescription(typeof(string), CONTROL_OUTCOME_NAMES_KEY, true) { IsReadOnly = true });
				}
			}
			
			var results = new List<DataDescription>();
			// An item is cloned before renaming only when the converter changes its name, so the
			// control's own descriptions are never modified.
			if (control is IFormRuleDataNameConverter nf)
			{
				foreach (DataDescription item in controlDetails)
				{
					var itemCopy = item;
					var formRuleDataName = nf.ToFormRuleDataName(item.Name);
					if (formRuleDataName != item.Name)
					{
						itemCopy = item.CloneData();
						itemCopy.Name = formRuleDataName;
					}
					results.Add(itemCopy);
				}
			}
			else
			{
			   results.AddRange(controlDetails);
			}

			return results.ToArray();
		}
		
		/// <summary>
		/// Walks every outcome scenario in order and adds only outputs whose name is not already in
		/// the list. A null producer adds nothing.
		/// </summary>
		private static void AddProducerData(List<DataDescription> output, IDataProducer producers)
		{
			OutcomeScenarioData[] outcomeScenarios = producers?.OutcomeScenarios ?? new OutcomeScenarioData[0];
			foreach (OutcomeScenarioData data in outcomeScenarios)
			{
				output.AddRange(data.OutputData.Where(item => !output.Any(s => s.Name == item.Name)));
			}
		}
		
		/// <summary>
		/// GetControlDataDescriptions calls this only for controls that are both consumer and
		/// producer. It returns true only when there is exactly one input and exactly one output in
		/// the first scenario, and their ToString texts are equal.
		/// </summary>
		internal static bool IsSingleOutput(IFormComponent control)
		{
			if (control is IActiveFormFlowMultipleOutputProvider)
				return false;
			DataDescription[] inputs = (control as IDataConsumer).InputData;
			DataDescription[] outputs =  (control as IDataProducer)?.OutcomeScenarios?.FirstOrDefault()?.OutputData;
			return inputs != null && inputs.Length == 1
			                      && outputs != null && outputs.Length == 1
			                      && inputs.FirstOrDefault().ToString() == outputs.FirstOrDefault().ToString();
		}

		/// <summary>
		/// Converts the name back from its rule-facing form, answers the special keys directly, and
		/// passes any other name to BaseFormRuleHandler.GetControlData.
		/// </summary>
		public virtual object GetValue(string name)
		{
			var component = GetControlFromSession();
			if (component is IFormRuleDataNameConverter formRuleDataProvider)
			{
				name = formRuleDataProvider.FromFormRuleDataName(name);
			}
			switch (name)
			{
				case CONTROL_IS_VISIBLE_KEY:
					return component.IsComponentVisible;
				case CONTROL_IS_ENABLE_KEY:
					return component.IsEnabled;
				case CONTROL_VALIDATION_ISSUES_KEY:
				{
					FormInfoValidationIssue[] issues = surface.CustomValidationsByRuleorFlowName[FormRuleId];
					if (issues == null)
						return null;
					// Only the latest stored entry for this control is returned, since SetValue
					// may have appended several.
					FormInfoValidationIssue issue = issues.LastOrDefault(s => s.ComponentID == ComponentId);
					// Returns null when this control has no stored entry; otherwise it wraps each
					// stored issue as a FormControlValidationIssue.
					return issue?.ValidationIssues?.Select(s => new FormControlValidationIssue(s));
				}
				case CONTROL_INITIALVALUE_KEY:
					if (component is IInitialValueProvider initialValueProvider)
						return initialValueProvider.InitialValue;
					throw new BusinessRuleException($"Control:'{ComponentName}' does not support Initial Value.");
				case CONTROL_OUTCOME_NAME_KEY:
					if (component is ISilverFormOutcomePathProvider outcomeNameProvider)
						return outcomeNameProvider.PossibleOutcomeNames.FirstOrDefault();
					throw new BusinessRuleException($"Control:'{ComponentName}' does not support Outcomes.");
				case CONTROL_OUTCOME_NAMES_KEY:
					if (component is ISilverFormOutcomePathProvider outcomeNamesProvider)
						return outcomeNamesProvider.PossibleOutcomeNames;
					throw new BusinessRuleException($"Control:'{ComponentName}' does not support Outcomes.");
			}
			string componentValueKey = name;
			return BaseFormRuleHandler.GetControlData(component, componentValueKey);
		}

		/// <summary>
		/// Every case that does not throw ends with exactly one SendEvent call carrying the
		/// collected events. The batch can be empty, for example when issues are set on a hidden
		/// control.
		/// </summary>
		public virtual void SetValue(string name, Object value)
		{
			var control = GetControlFromSession();
			if (control is IFormRuleDataNameConverter formRuleDataProvider)
			{
				name = formRuleDataProvider.FromFormRuleDataName(name);
			}
			List<DecisionsFormInfoServerEvent> serverEvents = new List<DecisionsFormInfoServerEvent>();
			// A parent component id is sent only when the surface is a child surface.
			string parentComponentId = (surface as IChildFormSessionSurface)?.Provider.ComponentId;
			string surfaceId = surface.Id;
			string componentId = control.ComponentId;
			switch (name)
			{
				case CONTROL_IS_VISIBLE_KEY:
					control.IsComponentVisible = Convert.ToBoolean(value);
					serverEvents.Add(new VisibiltyEvent()
					                 {
						                 ComponentID = componentId,
						                 IsVisible = control.IsComponentVisible,
						                 SurfaceId = surfaceId,
						                 ParentComponentId = parentComponentId,
					                 });
					break;
				case CONTROL_IS_ENABLE_KEY:
					control.IsEnabled  = Convert.ToBoolean(value);
					serverEvents.Add(new EnabledEvent()
					                 {
						                 ComponentID = componentId,
						                 IsEnabled = control.IsEnabled,
						                 SurfaceId = surfaceId,
						                 ParentComponentId = parentComponentId
					                 });
					break;
				// Always disables the control; the value only decides HideControlValue on the
				// event.
				case CONTROL_IS_DISABLE_AND_HIDE_VALUE_KEY:
					control.IsEnabled  = false;
					serverEvents.Add(new EnabledEvent()
					                 {
						                 HideControlValue = Convert.ToBoolean(value),
						                 ComponentID = componentId,
						                 IsEnabled = false,
						                 SurfaceId = surfaceId,
						                 ParentComponentId = parentComponentId,
					                 });
					break;
				case CONTROL_VALIDATION_ISSUES_KEY:
					// Issues for a hidden control are dropped: nothing is stored or sent.
					if (control.IsComponentVisible)
					{
						// A value that is not a FormControlValidationIssue array counts as no
						// issues. An untranslated message becomes an empty string.
						IEnumerable<DecisionsValidationIssue> issues = (value as FormControlValidationIssue[] ?? new FormControlValidationIssue[0])
						                                                         .Select(issue => new DecisionsValidationIssue
						                                                                          {
							                                                                          ForData = control.GetDataName(),
							                                                                          BreakLevel = issue.BreakLevel,
							                                                                          Message = TranslationServiceHelper.GetMyTranslatedText(issue.Message) ?? "",
							                                                                          ValidationType = SelvoMex.Custom,
							                                                                          RuleID = FormRuleId
						                                                                          });

						FormInfoValidationIssue fi = new FormInfoValidationIssue();
						fi.ComponentID = componentId;
						fi.AddValidations(issues);
						// The new entry is appended, not swapped in, which is why GetValue reads
						// the last entry for the control. A missing or null entry for the rule
						// starts from an empty array.
						var customValidations = surface.CustomValidationsByRuleorFlowName.ContainsKey(FormRuleId)
							                        ? surface.CustomValidationsByRuleorFlowName[FormRuleId]
							                        : new FormInfoValidationIssue[0];
						if (customValidations == null)
							customValidations = new FormInfoValidationIssue[0];
						var l = new List<FormInfoValidationIssue>(customValidations);
						l.Add(fi);
						surface.CustomValidationsByRuleorFlowName[FormRuleId] = l.ToArray();

						// The event carries only the new entry, not the whole stored list for the
						// rule.
						serverEvents.Add(new CustomValidationChangedEvent
						                 {
							                 CurrentValidations = new FormInfoValidationIssue[] { fi },
							                 RuleID = FormRuleId,
							                 SurfaceId = surfaceId,
							                 ParentComponentId = parentComponentId,
						                 });
					}
					break;
				case CONTROL_INITIALVALUE_KEY:
				case CONTROL_OUTCOME_NAME_KEY:
				case CONTROL_OUTCOME_NAMES_KEY:
    				throw new BusinessRuleException($"Cannot set this value for Control:'{ComponentName}'.");
				case CONTROL_VALIDATION_ISSUES_CLEAR_KEY:
					// When the rule has no stored entry at all, one clear event is still sent for
					// this rule.
					if (!surface.CustomValidationsByRuleorFlowName.ContainsKey(FormRuleId))
					{
						serverEvents.Add(new ClearValidationIssuesEvent
						                 {
							                 ComponentID = componentId,
							                 RuleID = FormRuleId,
							                 SurfaceId = surfaceId,
							                 ParentComponentId = parentComponentId
						                 });
					}
					// Iterates a snapshot so that dictionary entries can be reassigned inside the
					// loop. Every rule is searched, not just FormRuleId.
					foreach (var r in surface.CustomValidationsByRuleorFlowName.ToList())
					{
						var fis = r.Value.Where(s => s.ComponentID == componentId).ToArray();
						if (fis != null && fis.Any())
						{
							foreach (var fi in fis)
							{
								// One clear event is sent per stored entry, so an entry appended
								// three times gives three events.
								serverEvents.Add(new ClearValidationIssuesEvent
								                 {
									                 ComponentID = componentId,
									                 RuleID = r.Key,
									                 SurfaceId = surfaceId,
									                 ParentComponentId = parentComponentId
								                 });
							}
							// Keeps the other controls' entries and drops this control's entries
							// under that rule.
							surface.CustomValidationsByRuleorFlowName[r.Key] = r.Value.Where(s => s.ComponentID != componentId).ToArray();
						}
					}
						
					break;
				default:
					// Handles ordinary data values. The key is per rule, so value-changed events
					// build up in the scoped context across SetValue calls made within that
					// context.
					string eventsKey = "__SERVER_EVENTS_" + FormRuleId;
					var serverEventsWithDuplicates = new SyncList<ControlValueChangedEventArgs>();
					SyncList<ControlValueChangedEventArgs> preExistingServerEvents = ScopedVariableContext.GetContext()?.GetValue(eventsKey) as SyncList<ControlValueChangedEventArgs>
					                                                               ?? new SyncList<ControlValueChangedEventArgs>();
					if (preExistingServerEvents.Any())
					{
						foreach (ControlValueChangedEventArgs preExistingServerEvent in preExistingServerEvents)
						{
							serverEventsWithDuplicates.Add(preExistingServerEvent);
						}
					}
					var session = FormService.GetFormSessionInfo(FormSessionInfoId, true);
					ControlValueChangedEventHandler valueChangedHandler = delegate(object sender, ControlValueChangedEventArgs e)
					{
						// An event is recorded unless AllowMultiple is false and the session
						// already holds an entry for the same control whose event types all match.
						// Recorded events go both to the session and to the scoped list.
						if (e.AllowMultiple ||
								!session.ValueChangedEventCollection.Any(c => c.Control == e.Control
											&& c.Events.All(ev => e.Events.All(eev => eev.GetType() == ev.GetType()))))
						{
							session.ValueChangedEventCollection.Add(e);
							serverEventsWithDuplicates.Add(e);
						}
					};
					try
					{
						
						List<DataPair> output = new List<DataPair>();
						FormDataDictionary data = new FormDataDictionary();
						data[name] = value;
						// The data-flow update fills output with the resulting data pairs, which
						// are then sent in NewFormDataEvent, and it reports changes through
						// valueChangedHandler.
						DataFlowHandler.UpdateControl(control as ISilverFormDataConsumer, data, surface, false, output,
																			null, valueChangedHandler);
						// Also stores the raw value on the surface data, under the converted name.
						surface.SurfaceData[name] = value;
						serverEvents.Add(new NewFormDataEvent { SurfaceId = surfaceId, ParentComponentId = parentComponentId, Data = output.ToArray() });
					}
					finally
					{
						// Runs in finally, so the handler is detached from the control's
						// ValueChanged event even when the update throws.
						if (control is INotifyControlValueChanged distinctControl)
						{
							distinctControl.ValueChanged -= valueChangedHandler;
						}
					}
					// The accumulated events are kept only when a scoped context exists; otherwise
					// they are discarded after this call.
					if (ScopedVariableContext.GetContext() != null)
						ScopedVariableContext.GetContext().SetValue(eventsKey, serverEventsWithDuplicates);
					break;
			}
			ClientEventsService.SendEvent(FormSessionInfoId, new DranoFenControlEventsHolder(FormSessionInfoId, serverEvents.ToArray()));
		}
	}
}
