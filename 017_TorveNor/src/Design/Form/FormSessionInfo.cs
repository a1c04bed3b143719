/*
 * Holds the server-side state of one running form: it loads the form's surface from configuration
 * storage, keeps a shared name-to-value dictionary of form data, and answers client calls to sync
 * controls, run rules, validate and submit along an outcome path. Data enters through the
 * instruction constructor, UpdateFormData or Read/ReadComplete and lands in formDataDictionary.
 * GetControlsData pushes it into the controls, and producers pull it back when an outcome is
 * chosen. Rules are matched to control events in CheckRulesToBeRun and run through handlers from
 * FormRuleHandlerFactory, and the events those handlers raise feed back into the same matcher
 * until none remain. Client-facing results are gathered in a per-thread event sink and returned as
 * EventsReturn, and calls that touch controls need Initialize or UpdateSurface to have run first.
 */
#region Using Directives

using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.StyleSheet;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using Newtonsoft.Json;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
#endregion

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Implements IFormSessionSurface as the top-level surface, so the same rule and validation
	/// code can treat it and child surfaces alike; IReadComplete and IWritable supply the Read,
	/// ReadComplete and Save round trip at the end.
	/// </summary>
	[Writable]
	[ClientOptionProvider]
	public class FormSessionInfo :  IFormSessionSurface, IReadComplete, IWritable
	{
		/// <summary>
		/// Key under which the session id is added to the data submitted by ProcessNoValidations.
		/// </summary>
		public const string FORM_SESSION_INFO_ID = "FORM_SESSION_INFO_ID";
		/// <summary>
		/// Static, so the lock in CheckRulesToBeRun is shared by every session in the process, not
		/// only this one.
		/// </summary>
		private static object lockObject = new object();
		private static Log log = new Log("FormSessionInfo");
		
		/// <summary>
		/// Random GUID set in the parameterless constructor; also returned as Id and used as the
		/// channel key for every client event this session sends.
		/// </summary>
		[WritableValue]
		private string formSessionInfoID;
		/// <summary>
		/// Null until Initialize or UpdateSurface supplies one; FilterChildren yields nothing while
		/// it is null.
		/// </summary>
		private FormSurface surface;
		[WritableValue]
		private string formId;
		[WritableValue]
		private string flowTrackingId;
		[WritableValue]
		private string stepTrackingId;

		/// <summary>
		/// Rebuilt by AddConsumersAndProducers each time UpdateSurface receives a non-null surface.
		/// </summary>
		public List<ISilverFormDataConsumer> dataConsumers;
		/// <summary>
		/// Filled by AddConsumersAndProducers or lazily by GetSilverFormDataProducers;
		/// GetFormDataForOutcomeName reads it directly, so it depends on a surface having been
		/// installed.
		/// </summary>
		private List<ISilverFormDataProducer> dataProducers = null;
		/// <summary>
		/// Every rule kind on the current surface in one list, exposed through FormRules.
		/// </summary>
		private List<IBaseRuleInfo> allRules;
		/// <summary>
		/// Validation issues keyed by rule or flow name; ClearValidationForSurface snapshots and
		/// empties it, and Save/ReadComplete persist it.
		/// </summary>
		private ConcurrentDictionary<string, FormInfoValidationIssue[]> customValidationsByRuleorFlowName;

		/// <summary>
		/// Shared form data keyed by data name; values arrive from instruction data,
		/// UpdateControlData and ReadComplete, and are handed to controls wrapped in
		/// FormDataDictionary.
		/// </summary>
		private ConcurrentDictionary<string, object> formDataDictionary; 
		SyncList<ControlValueChangedEventArgs> valueChangedEventCollection;
		/// <summary>
		/// Created on first read; ClearRuleCache empties it only while
		/// canClearValueChangedEventCollection is true.
		/// </summary>
		public SyncList<ControlValueChangedEventArgs> ValueChangedEventCollection
		{
			get
			{
				if (valueChangedEventCollection == null)
				{
					valueChangedEventCollection = new SyncList<ControlValueChangedEventArgs>();
				}
				return valueChangedEventCollection;
			}
		}
		[WritableValue]
		private FlowExecutionStateInstruction currentInstruction;
		public FlowExecutionStateInstruction CurrentInstruction
		{
			get
			{
				return currentInstruction;
			}
		}
		/// <summary>
		/// Cached result of the Documents getter, paired with oldSurfaceDocumentsId, which holds
		/// the surface document ids it was built from.
		/// </summary>
		private CssDocumentInfo[] documents;
		private string[] oldSurfaceDocumentsId;

		/// <summary>
		/// Copies each pair's OutputValue under its Name, overwriting earlier values, so a later
		/// duplicate name wins; a null array changes nothing.
		/// </summary>
		private void UpdateDictionaryWithDataPairs(DataPair[] values)
		{
			if (values != null) {
				foreach (DataPair dataPair in values) {
					formDataDictionary[dataPair.Name] = dataPair.OutputValue;
				}
			}
		}

		/// <summary>
		/// Reads straight from the surface, so it needs a surface to be loaded.
		/// </summary>
		[ClientOption]
		public bool UseCompositeControls
		{
			get
			{
				return surface.UseCompositeControls;
			}
		}

		/// <summary>
		/// Set to false while CheckRulesToBeRun runs its grouped rules, so nested ClearRuleCache
		/// calls keep the value-changed events collected so far.
		/// </summary>
		private bool canClearValueChangedEventCollection = true;

		/// <summary>
		/// Gives the session a fresh GUID and empty data and validation dictionaries; no surface is
		/// loaded here.
		/// </summary>
		public FormSessionInfo()
		{
			formSessionInfoID = Guid.NewGuid().ToString();
			formDataDictionary = new ConcurrentDictionary<string, object>();
			CustomValidationsByRuleorFlowName = new ConcurrentDictionary<string, FormInfoValidationIssue[]>();
		}

		/// <summary>
		/// Builds a session for a flow step. Form and step ids are only taken from a
		/// BaseFormInSessionInstruction, so for other instructions formId stays null and Initialize
		/// loads no surface. The surface is loaded before the instruction data is read because the
		/// surface's behavior may rewrite that data first.
		/// </summary>
		public FormSessionInfo(FlowExecutionStateInstruction currentInstruction)
			: this()
		{	
			this.currentInstruction = currentInstruction;
			flowTrackingId = currentInstruction.FlowTrackingId;
			if (currentInstruction is BaseFormInSessionInstruction)
			{
				this.stepTrackingId = (currentInstruction as BaseFormInSessionInstruction).StepTrackingId;
				this.formId = (currentInstruction as BaseFormInSessionInstruction).FormID;
			}

			Initialize();

			if (currentInstruction is IFormInstructionWithData)
			{
				// call the behavior on the server
				var formInstructionWithData = currentInstruction as IFormInstructionWithData;
				// Without a surface or a behavior the instruction's data is used unchanged; a null
				// FormData is given to the behavior as an empty array.
				if (surface != null)
				{
					var behavior = surface.GetBehavior();
					if (behavior != null)
					{
						formInstructionWithData.FormData = behavior.ProcessInputValues(this, formInstructionWithData.FormData ?? new DataPair[0]
							);
					}
				}

				// fill the form data dictionary with the controls data from the data pair
				UpdateDictionaryWithDataPairs(formInstructionWithData.FormData);

				// View-only instructions also carry per-control server state, which is restored
				// into the converter controls of the loaded surface.
				var viewOnlyFormInstruction = currentInstruction as ViewOnlyFormInstruction;
				if (viewOnlyFormInstruction != null)
				{
					SetControlsServerStateData(viewOnlyFormInstruction.ServerStateData?.ToDictionary());
				}
			}
		}

		/// <summary>
		/// A null instruction is ignored; null id arrays become empty ones so UpdateControlsState
		/// can read their Length.
		/// </summary>
		public void UpdateControlsStateFromViewOnlyInstruction(ViewOnlyFormInstruction viewOnlyFormInstruction)
		{
			if (viewOnlyFormInstruction != null)
			{
				UpdateControlsState(viewOnlyFormInstruction.HiddenControlIds ?? new string[0],
						viewOnlyFormInstruction.DisableControlIds ?? new string[0]);
			}
		}
		/// <summary>
		/// Only hides and disables: components not listed keep their current state, and nothing is
		/// shown or enabled again. Child surface providers receive the same lists to apply inside
		/// their own surfaces. Example: hidden {"c1"} with disabled {} marks c1 invisible and
		/// leaves everything else as it was.
		/// </summary>
		private void UpdateControlsState(string[] hiddenControlIds, string[] disableControlIds)
		{
			// Update the controls state only if need to
			if (hiddenControlIds.Length > 0 || disableControlIds.Length > 0)
			{
				var allComponentsOfThisSurface = this.FilterChildren<SilverFormComponentBase>();
				foreach (SilverFormComponentBase componentsOfThisSurface in allComponentsOfThisSurface)
				{
					if (hiddenControlIds.Contains(componentsOfThisSurface.ComponentId))
						componentsOfThisSurface.IsComponentVisible = false;
					if (disableControlIds.Contains(componentsOfThisSurface.ComponentId))
						componentsOfThisSurface.IsEnabled = false;

					if(componentsOfThisSurface is IChildSurfaceProvider provider)
					{
						provider.UpdateControlsState(hiddenControlIds, disableControlIds);
					}
				}
			}
		}


		/// <summary>
		/// Reads false and ignores writes when no surface is loaded.
		/// </summary>
		public bool IsInDesignMode {
			get
			{
				return this.surface?.IsDesignTime ?? false;
			}
			set
			{
				if (this.surface != null)
					this.surface.IsDesignTime = value;
			}
		}



		/// <summary>
		/// Stylesheet list for the client: the default CSS document ids, then the surface's own
		/// ids, then those of each child surface provider, de-duplicated and fetched as name plus
		/// modified date. The cached array is reused only while documents is set and the stored id
		/// array Equals the array just computed.
		/// </summary>
		[ClientOption]
		public CssDocumentInfo[] Documents
		{
			get
			{
				var surfaceDocumentId = FormSurfaceHelpers.GetSurfaceDocumentIds(surface, formDataDictionary);

				if (documents == null || !(oldSurfaceDocumentsId ?? new string[0]).Equals(surfaceDocumentId))
				{
					List<string> documentIds = CssService.Instance.GetAllDefaultCssDocumentIds(UserContextHolder.GetCurrent()).ToList();
					documentIds.AddRange(surfaceDocumentId);
					var allComponentsOfThisSurface = this.FilterChildren<IChildSurfaceProvider>();
					foreach (var componentOfThisSurface in allComponentsOfThisSurface)
					{
						documentIds.AddRange(componentOfThisSurface.GetSurfaceDocumentIds(formDataDictionary));
					}
					// Stored before the fetch so the next read compares against these ids.
					oldSurfaceDocumentsId = surfaceDocumentId;
					documents = CssService.Instance.GetDocumentsByDocumentIds(UserContextHolder.GetCurrent(), documentIds.Distinct().ToArray())
						.Select(document => new CssDocumentInfo(document.DocumentName, document.ModifiedDate)).ToArray();
				}

				return documents;
			}
		}

		/// <summary>
		/// Creates SessionData on first use; falls back to an empty array when it has no control
		/// data.
		/// </summary>
		[ClientOption]
		public DataPair[] InitialControlsData
		{
			get
			{
				return this.SessionData?.ControlData ?? new DataPair[0];
			}
		}	

		/// <summary>
		/// Loads the surface for a bare form id, with no flow or step tracking ids.
		/// </summary>
		internal FormSessionInfo(string formId) : this()
		{
			this.formId = formId;
			Initialize();
		}

		/// <summary>
		/// Installs a surface and rebuilds everything derived from it. A null surface is stored and
		/// the method returns early, leaving the producer, consumer, rule and visibility state of
		/// the previous surface in place.
		/// </summary>
		public void UpdateSurface(FormSurface surface)
		{
			this.surface = surface;
			if (this.surface == null)
				return;

			// The surface field is set first because every later step enumerates controls through
			// FormSurface.
			this.surface.RegistrationId = this.FormId;

			AddConsumersAndProducers();

			// Tells each session-aware control which session owns it.
			foreach (var consumer in this.FilterChildren<IFormSessionInfoConsumer>())
			{
				consumer.FormSessionInfoID = this.FormSessionInfoID;
			}

			// Order in FormRules: custom rules, visibility rules, data flows, outcome rule groups,
			// then flow data; null arrays count as empty.
			allRules = new List<IBaseRuleInfo>( 
					(surface.CustomRules ?? new FormCustomRule[]{})
					.Concat<IBaseRuleInfo>(surface.VisibilityRules ?? new FormVisibilityRule[]{})
					.Concat(surface.DataFlows ?? new FormDataFlow[]{})
					.Concat(surface.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[]{})
					.Concat(surface.FormFlowData ?? new FormFlowData[]{}));
			// A new engine per surface, built after the rules list so it sees the current surface.
			this.VisiblityEngine = new VisiblityEngine(this);
		}

		/// <summary>
		/// Does nothing when formId is null or empty; otherwise reads the stored configuration
		/// bytes for the form and installs the surface read from them.
		/// </summary>
		public void Initialize()
		{
			if (!String.IsNullOrEmpty(formId))
			{
				byte[] configData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), formId);
				UpdateSurface(configData.ReadSurface(formId, false, false));
			}
		}
		
		/// <summary>
		/// Created on first read and kept for the life of the session.
		/// </summary>
		public FormSessionInfoData SessionData
		{
			get
			{
				if (sessionData == null)
					sessionData = new FormSessionInfoData(this);

				return sessionData;
			}
		}

		private FormSessionInfoData sessionData;
		private void AddConsumersAndProducers()
		{
			dataProducers = new List<ISilverFormDataProducer>(this.FilterChildren<ISilverFormDataProducer>());
			dataConsumers = new List<ISilverFormDataConsumer>(this.FilterChildren<ISilverFormDataConsumer>());
		}

		/// <summary>
		/// Walks the surface and then its chain of background surfaces. For each one it yields the
		/// root container if that is a T, then the T children the surface reports. The enumeration
		/// is lazy: each pass walks the chain again and sees the current surface, and a null
		/// FormSurface yields nothing.
		/// </summary>
		public IEnumerable<T> FilterChildren<T>()
		{
			var currentSurface = FormSurface;
			while (currentSurface != null)
			{
				var rootContainer = currentSurface.RootContainer;

				if (rootContainer is T)
					yield return (T)(object)rootContainer;

				foreach (var child in this.FilterSurfaceChildren<T>(currentSurface))
				{
					yield return child;
				}
				currentSurface = currentSurface.BackgroundSurface;
			}
		}

		/// <summary>
		/// Asks the given surface for its own T children, without following background surfaces.
		/// </summary>
		IEnumerable<T> FilterSurfaceChildren<T>(IFormSurface formSurface) 
		{
			return formSurface.FilterChildren<T>();
		}

		/// <summary>
		/// Returns the background of the surface whose FormBackgroundId matches, not that surface
		/// itself. Example: in the chain A then B, with A.FormBackgroundId "b1", the id "b1"
		/// returns B. Returns null when no surface in the chain matches.
		/// </summary>
		private FormSurface GetBackgroundSurfaceById(string backgroundFormId)
		{
			var currentSurface = FormSurface;
			while (currentSurface != null)
			{
				if (currentSurface.FormBackgroundId == backgroundFormId)
					return currentSurface.BackgroundSurface;
				currentSurface = currentSurface.BackgroundSurface;
			}
			return null;
		}
		/// <summary>
		/// Pushes form data into every control and collects the data each control then shows. In
		/// run mode each control is first given its initial visible/enabled state and marked
		/// view-only for view-only or read-only instructions. It is subscribed to only while it
		/// consumes data, so the value changes it raises are recorded. Pairs are keyed by name, so
		/// a later control's pair replaces an earlier one with the same name. The recorded changes
		/// then drive rules. Returns null only when the form data dictionary is null.
		/// </summary>
		public DataPair[] GetControlsData(bool isInDesignMode = false)
		{
			if (formDataDictionary != null)
			{
				var controls = this.FilterChildren<IFormComponent>();

				Dictionary<string, DataPair> dataPairDictionary = new Dictionary<string, DataPair>();
				FormDataDictionary formDataDictionaryWrapper = new FormDataDictionary(formDataDictionary);

				var serverEvents = new List<ControlValueChangedEventArgs>();

				foreach (IFormComponent control in controls)
				{
					ControlValueChangedEventHandler controlValueChanged = null;
					if (!isInDesignMode)
					{
						// Captures into the local serverEvents list, not
						// ValueChangedEventCollection, so only changes raised during this pass are
						// run as rules.
						controlValueChanged = (object obj, ControlValueChangedEventArgs evt) =>
						{
							// Keep track of server events so we can run visibility rules as this may impact the data of the controls
							serverEvents.Add(evt);
						};

						if (control is INotifyControlValueChanged)
							(control as INotifyControlValueChanged).ValueChanged += controlValueChanged;

						if (control is SilverFormComponentBase)
						{
							(control as SilverFormComponentBase).SetInitiallyVisibleEnable(formDataDictionaryWrapper);

							// Containers are left out of view-only marking; only leaf controls
							// receive the flag.
							if (!(control is SilverContainerBase))
							{
								(control as SilverFormComponentBase).IsViewOnlyMode = (currentInstruction is ViewOnlyFormInstruction) || (currentInstruction is ReadOnlyFormInstruction);
							}
						}

						
					}

					if (control is ISilverFormDataConsumer)
						(control as ISilverFormDataConsumer).ConsumeData(formDataDictionaryWrapper);
					
					// Unsubscribes right after ConsumeData, so later changes on this control are
					// not recorded by this pass.
					if (!isInDesignMode && control is INotifyControlValueChanged)
						(control as INotifyControlValueChanged).ValueChanged -= controlValueChanged;

					FillControlData(control, dataPairDictionary);
				}

				// In design mode no events were recorded and no rules run.
				if (!isInDesignMode)
				{
					// Fire rules on controls that have visibility rules
					RunRules(serverEvents.ToArray());
				}

				return dataPairDictionary.Values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Runs the matched rules with InstructionStack.IsBackground forced to true, then restores
		/// both IsBackground and ExpectingResult in finally. A value the rules set on either flag
		/// therefore never reaches the caller, even if a rule throws.
		/// </summary>
		private void RunRules(ControlValueChangedEventArgs[] serverEvents)
		{
			var isBackground = InstructionStack.IsBackground;
			var expectingResult = InstructionStack.ExpectingResult;
			InstructionStack.IsBackground = true;

			try
			{
				CheckRulesToBeRun(this, serverEvents);
			}
			finally
			{
				InstructionStack.IsBackground = isBackground;
				InstructionStack.ExpectingResult = expectingResult;
			}
	}

		/// <summary>
		/// Writes a control's pairs into dataPairDictionary by name, overwriting existing names and
		/// skipping empty ones. For rules, a rule data producer supplies ProduceDataForRules. A
		/// converter supplies GetServerDataWithInputData when includeInput is set and it provides
		/// input data, and GetServerData otherwise. When not for rules, a converter supplies its
		/// ClientData. Other controls supply ControlValues, and a null control adds nothing.
		/// </summary>
		internal static void FillControlData(IFormComponent control, Dictionary<string, DataPair> dataPairDictionary,
			bool isForRule = false, bool includeInput = false)
		{
			if (isForRule && control is ISilverFormRuleDataProducer)
			{
				foreach (var dataPair in (control as ISilverFormRuleDataProducer).ProduceDataForRules())
				{
					if (dataPair.Name != null && !String.IsNullOrEmpty(dataPair.Name))
					{
						dataPairDictionary[dataPair.Name] = dataPair;
					}
				}
				return;
			}

			if (control is IControlDataToClientDataConverter converter)
			{
				if (isForRule)
				{
					if (includeInput)
					{
						if (control is IControlInputDataProvider inputDataProvider)
						{
							foreach (var dataPair in inputDataProvider.GetServerDataWithInputData())
							{
								if (!String.IsNullOrEmpty(dataPair.Key))
								{
									dataPairDictionary[dataPair.Key] = new DataPair(dataPair.Key, dataPair.Value);
								}
							}
							return;
						}
							
					}
					// Reached for rules when includeInput is false or the converter has no input
					// data provider.
					foreach (var dataPair in converter.GetServerData())
					{
						if (!String.IsNullOrEmpty(dataPair.Key))
						{
							dataPairDictionary[dataPair.Key] = new DataPair(dataPair.Key, dataPair.Value);
						}
					}
				}
				else
				{
					foreach (DataPair dataPair in converter.ClientData)
					{
						if (!String.IsNullOrEmpty(dataPair?.Name))
						{
							dataPairDictionary[dataPair.Name] = dataPair;
						}
					}
					return;
				}
				
			}
			else if (control?.ControlValues != null)
			{
				foreach (DataPair dataPair in control.ControlValues)
				{
					if (dataPair?.Name != null && !String.IsNullOrEmpty(dataPair.Name))
					{
						dataPairDictionary[dataPair.Name] = dataPair;
					}
				}
			}
		
		}

		/// <summary>
		/// First match across the whole surface chain; the default value when the id is not found.
		/// </summary>
		public T GetControlByComponentId<T>(string componentId)
			where T : IFormComponent
		{
			 return this.FilterChildren<T>().FirstOrDefault(s => s.ComponentId == componentId);
		}

		/// <summary>
		/// Controls of the surface chain, followed by every component on each surface of every
		/// child surface provider among them.
		/// </summary>
		internal IFormComponent[] GetFlattenedComponents()
		{
			var allControls = this.FilterChildren<IFormComponent>().ToList();
			var childComponents = allControls.OfType<IChildSurfaceProvider>()
				.SelectMany(s => s.GetAllSurfaces().SelectMany(d => d.FormSurface.EnumerateChildren<IFormComponent>()))
				.ToArray();
			allControls.AddRange(childComponents ?? new IFormComponent[0]);
			return allControls.ToArray();
		}

		/// <summary>
		/// Matches on ComponentName, unlike GetControlByComponentId.
		/// </summary>
		internal T GetControl<T>(string name)
			where T : IFormComponent
		{
			return this.FilterChildren<T>().FirstOrDefault(s => s.ComponentName == name);
		}

		/// <summary>
		/// First control with the data name; several controls can share one, and
		/// GetControlsByDataName returns them all.
		/// </summary>
		internal T GetControlByDataName<T>(string dataName) where T: ISilverFormDataName 
		{
			return this.GetControlsByDataName<T>(dataName).FirstOrDefault();
		}

		internal IEnumerable<T> GetControlsByDataName<T>(string dataName)
			where T : ISilverFormDataName
		{
			return this.FilterChildren<T>().Where(s => s.DataName == dataName);
		}

		internal IEnumerable<IFormComponent> GetAllComponents()
		{
			return this.FilterChildren<IFormComponent>();
		}

		[ClientOption]
		public string FormSessionInfoID
		{
			get
			{
				return formSessionInfoID;
			}
		}

		[ClientOption]
		public FormSurface FormSurface
		{
			get
			{
				return surface;
			}
		}

		public string FormId
		{
			get { return formId; }
		}

		public string FlowTrackingId
		{
			get { return flowTrackingId; }
		}

		public string StepTrackingId
		{
			get { return stepTrackingId; }
		}

		public bool KeepSessionAlive
		{
			get;
			set;
		}

		public bool IsSessionActive
		{
			get;
			set;
		}

		/// <summary>
		/// Lets each component that needs it prepare before the graph serializer writes the whole
		/// surface.
		/// </summary>
		public byte[] GetSerializedSurface()
		{
			var allComponents = this.GetAllComponents();
			foreach (var component in allComponents.OfType<IBeforeFormSessionSurfaceSerializing>())
			{
				component.BeforeSerializing();
			}
			return ObjectGraphSerializer.Serialize(FormSurface);
		}

		/// <summary>
		/// Serializes the background surface found by GetBackgroundSurfaceById, or returns null
		/// when there is none; only that surface's own children are prepared.
		/// </summary>
		public byte[] GetSerializedBackgroundSurface(string backgroundSurfaceId)
		{
			var surface = GetBackgroundSurfaceById(backgroundSurfaceId);
			if (surface == null)
				return null;

			var allComponents = FilterSurfaceChildren<IBeforeFormSessionSurfaceSerializing>(surface);
			foreach (var component in allComponents)
			{
				component.BeforeSerializing();
			}
			return ObjectGraphSerializer.Serialize(surface);
		}

		/// <summary>
		/// A new pair array built from the dictionary on each read.
		/// </summary>
		public DataPair[] FormData
		{
			get
			{
				return this.formDataDictionary.ToDataPairArray();
			}
		}

		/// <summary>
		/// The live dictionary itself, so writes through it change the session's form data.
		/// </summary>
		public IDictionary<string, object> SurfaceData
		{
			get
			{
				return formDataDictionary;
			}
		}

		/// <summary>
		/// Null before any surface has been installed.
		/// </summary>
		[ClientOption]
		public IBaseRuleInfo[] FormRules
		{
			get
			{
				return allRules?.ToArray();
			}
		}

		/// <summary>
		/// Excluded from Json.NET serialization; the property returns this object, which the
		/// serializer would otherwise follow back into itself.
		/// </summary>
		[JsonIgnore]
		public FormSessionInfo OwningSession
		{
			get { return this; }
		}
		
		public ConcurrentDictionary<string, FormInfoValidationIssue[]> CustomValidationsByRuleorFlowName
		{
			get
			{
				return this.customValidationsByRuleorFlowName;
			}
			set
			{
				this.customValidationsByRuleorFlowName = value;
			}
		}

		public string Id
		{
			get { return this.formSessionInfoID; }
		}

		/// <summary>
		/// Null because this session is the top-level surface, with no owning child surface
		/// provider.
		/// </summary>
		public IChildSurfaceProvider Provider
		{
			get { return null; }
		}
		public VisiblityEngine VisiblityEngine { get; private set; }

		public DateTime LastTouch { get; internal set; }

		/// <summary>
		/// Applies one client update to a component. A converter takes the raw client pairs, and
		/// the server data it produces is merged into form data by key. Other components set their
		/// value from the pairs, and producers then copy their ControlValues into form data by
		/// name. Null components are skipped. Each call passes the full client array, not only this
		/// component's pairs.
		/// </summary>
		public void UpdateControlData( IFormComponent formComponent, DataPair[] valuesFromClient)
		{
			if (formComponent is IControlDataToClientDataConverter converter)
			{
				converter.ClientData = valuesFromClient;
				// now capture this data to add to the server data
				var serverData = converter.GetServerData();
				if (serverData != null)
				{
					foreach (var serverValue in serverData)
					{
						formDataDictionary[serverValue.Key] = serverValue.Value;
					}
				}
			}
			else if(formComponent != null)
			{
				formComponent.SetControlValue(new FormDataDictionary(valuesFromClient.ToDictionary()));

				// if this is a value producer capture the values in this component and add it to the overall form's data
					if (formComponent is ISilverFormDataProducer)
				{
					foreach (var item in formComponent.ControlValues ?? new DataPair[0])
					{
						formDataDictionary[item.Name] = item.OutputValue;
					}
				}
			}
		}

		/// <summary>
		/// Updates every component first and only then hands child surface providers a fresh
		/// FormData snapshot, so the children see the values the parent components just wrote.
		/// </summary>
		public void UpdateFormData(DataPair[] valuesFromClient, bool isFinalSubmit = false)
		{
			foreach (var formComponent in this.GetAllComponents() ?? new IFormComponent[0])
			{
				UpdateControlData(formComponent, valuesFromClient);
			}
			foreach (var childFormComponent in this.FilterChildren<IChildSurfaceProvider>())
			{
				childFormComponent.UpdateFormData(FormData);
			}
		}

		/// <summary>
		/// Copies one control's new value to every other syncable control that shares at least one
		/// syncable data name. Converter data is first turned into server form; otherwise the raw
		/// pairs are used. Sync results go out as one batched event. The thread event sink collects
		/// events sent inside the using block and returns them; an unknown or non-syncable control
		/// just returns what the sink holds.
		/// </summary>
		public EventsReturn SyncContolsWithSameDataName(string componentId, DataPair[] dataPair)
		{
			using (var clientTransaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
			{

				var control = this.GetControlByComponentId<IFormComponent>(componentId) as ISyncableControl;

				if (control != null)
				{
					FormDataDictionary dictionary;
					if (control is IControlDataToClientDataConverter converter)
					{
						converter.ClientData = dataPair;
						dictionary = new FormDataDictionary(converter.GetServerData());
					}
					else
					{
						dictionary = new FormDataDictionary(dataPair.ToDictionary());
					}

					var syncableControls = this.FilterChildren<IFormComponent>()
						.Where(s => s.ComponentId != componentId)
						.OfType<ISyncableControl>()
						.Where(s => control.SyncableDataNames.Intersect(s.SyncableDataNames).Any());

					var allEvents = new List<NewFormDataEvent>();
					foreach (var affectedControl in syncableControls)
					{
						NewFormDataEvent newFormDataEvent = affectedControl.Sync(dictionary);
						if (newFormDataEvent != null)
						{
							allEvents.Add(newFormDataEvent);
						}
					}
					if (allEvents.Any())
					{
						ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, allEvents.ToArray()));
					}
				}

				return new EventsReturn(clientTransaction.GetEvents());
			}
		}

		/// <summary>
		/// True when any event's value is a holder containing at least one T; false for a null
		/// input.
		/// </summary>
		internal static bool EventsReturnHasEvent<T>(EventsReturn eventReturn)
			where T: DecisionsFormInfoServerEvent
		{
			if (eventReturn == null)
				return false;

			return eventReturn.Events.Where(t => t.OutputValue is DranoFenControlEventsHolder).Any(s =>
		   (s.OutputValue as DranoFenControlEventsHolder)
		   .Events.Any(a => a is T));
		}
		/// <summary>
		/// Runs startup validations for the top-level surface or, when the component is a child
		/// surface provider, for the surface named by SurfaceId. Only outcomes that are both listed
		/// to run at startup and present as outbound scenarios count: {Done, Cancel} with scenarios
		/// {Done, Back} gives {Done}. Returns null when none apply. Fatal results are sent tagged
		/// with the component and surface ids.
		/// </summary>
		public EventsReturn RunStartupValidations(RunRuleSessionInfo ruleSessionInfo)
		{
			using (var clientTransaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
			{
				var control = this.GetControlByComponentId<IFormComponent>(ruleSessionInfo.ComponentId);
				IFormSessionSurface surface = (control as IChildSurfaceProvider)?.GetSurface(ruleSessionInfo.SurfaceId) ?? this;
				var runSurfaceValidationAtStartupPathNames = (surface.FormSurface.RunOutcomeRulesAtStartup ?? new string[0])
					.Intersect(surface.FormSurface.OutboundScenarioNames).ToArray();

				if (runSurfaceValidationAtStartupPathNames == null || runSurfaceValidationAtStartupPathNames.Length == 0)
				{
					return null;
				}

				List<ValidationChangedEvent> validationChangedEvents = new List<ValidationChangedEvent>();
				foreach (string outcome in runSurfaceValidationAtStartupPathNames)
				{

					var validationIssues = ValidateFormAndRaiseIssues(outcome);
					if (validationIssues.Any(fvi => fvi.ValidationIssues.Any(vi => vi.BreakLevel == BreakLevel.Fatal)))
					{
						ValidationChangedEvent validationChangedEvent = new ValidationChangedEvent()
						{
							CurrentValidations = validationIssues.ToArray()
						};
						validationChangedEvent.ParentComponentId = ruleSessionInfo.ComponentId;
						validationChangedEvent.SurfaceId = ruleSessionInfo.SurfaceId;
						validationChangedEvents.Add(validationChangedEvent);
					}
				}

				if (validationChangedEvents.Any())
				{
					ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, validationChangedEvents.ToArray()));
				}


				return new EventsReturn(clientTransaction.GetEvents());
			}
		}

		/// <summary>
		/// Tries to leave the form by an outcome: any fatal issue blocks it and sends the issues to
		/// the client; otherwise the form is submitted.
		/// </summary>
		public EventsReturn SelectPath(string outcomeName)
		{
			using (var clientTransaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
			{
				var validationIssues = ValidateFormAndRaiseIssues(outcomeName);
				if (validationIssues.Any(fvi => fvi.ValidationIssues.Any(vi => vi.BreakLevel == BreakLevel.Fatal)))
				{
					var validationChangedEvent = new ValidationChangedEvent();
					validationChangedEvent.CurrentValidations = validationIssues.ToArray();
					ClientEventsService
						.SendEvent(
						FormSessionInfoID,
						new DranoFenControlEventsHolder(FormSessionInfoID, new DecisionsFormInfoServerEvent[] { validationChangedEvent }));// send an event        
				}
				else
				{
					ProcessNoValidations(outcomeName);
				}

				return new EventsReturn(clientTransaction.GetEvents());
			}
		}

		/// <summary>
		/// Submits the form for the outcome. Producer data comes first and wins over later sources.
		/// FORM_SESSION_INFO_ID is added with Dictionary.Add, which throws if a producer already
		/// emitted that key. Values of data flow outputs marked for form output are then copied
		/// from form data when their key is still free. The flow service returns the next
		/// instruction, and the client is told which instruction follows.
		/// </summary>
		protected virtual void ProcessNoValidations(string outcomeName)
		{
			Dictionary<string, object> formData = GetFormDataForOutcomeName(outcomeName);
			formData.Add(FORM_SESSION_INFO_ID, this.Id);

			List<BaseFormDataFlow> flowRules = new List<BaseFormDataFlow>();
			flowRules.AddRange(this.FormSurface.DataFlows ?? new BaseFormDataFlow[0]);
			flowRules.AddRange(this.FormSurface.FormFlowData ?? new BaseFormDataFlow[0]);

			// Names of the non-ignored outputs that have a form data name, taken from data flows
			// and flow data that send output to the form output.
			var dataflowouts = flowRules.Where(e => e.OutputDataToFormOutput)
				.SelectMany(s => s.FlowOutputs.Where(fo => !fo.Ignore && !String.IsNullOrWhiteSpace(fo.FormDataName))
				.Select(fo => fo.GetDataDescription()));

			var outputs = FormData.Where(s => dataflowouts.Select(df => df.Name).Contains(s.Name));
			foreach (var formOutput in outputs)
			{
				if (!(formData.ContainsKey(formOutput.Name)))
				{
					formData.Add(formOutput.Name, formOutput.OutputValue);
				}
			}

			FlowExecutionStateInstruction instruction = FormService.Instance.ProcessForm(
				UserContextHolder.GetCurrent(),
				this.FlowTrackingId,
				this.StepTrackingId,
				outcomeName,
				formData.ToDataPairArray());

			//destroy invoke context to prevent memory leaks
			foreach (var dis in this.FilterChildren<IDisposable>())
			{
				dis.Dispose();
			}

			// An instruction that keeps a form in session needs only its flow and step tracking
			// ids; any other instruction is sent whole.
			if (instruction is BaseFormInSessionInstruction baseFormInstruction)
			{
				var formInstructionEvent = new NextFormInstructionEvent(instruction.FlowTrackingId, baseFormInstruction.StepTrackingId);
				ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, new DecisionsFormInfoServerEvent[] { formInstructionEvent }));
			}
			else
			{
				NextInstructionEvent nextInstructionEvent = new NextInstructionEvent(instruction);
				ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, new DecisionsFormInfoServerEvent[] { nextInstructionEvent }));
			}
		}

		/// <summary>
		/// Cached after the first call; UpdateSurface replaces the cache through
		/// AddConsumersAndProducers.
		/// </summary>
		private List<ISilverFormDataProducer> GetSilverFormDataProducers()
		{
			if (dataProducers != null)
				return dataProducers;
			dataProducers = new List<ISilverFormDataProducer>();
			dataProducers.AddRange(
				this.FilterChildren<ISilverFormDataProducer>());
			return dataProducers;
		}
		/// <summary>
		/// Collects the validation issues for leaving by outcomeName and returns them; it sends
		/// only child surface and rule events itself. Producers with a scenario for the outcome get
		/// required-data checks, producers required on it get runtime checks, data validators get
		/// their own checks, and outcome-based rules run through handlers. Only visible controls
		/// with visible parents are checked. When any issue is fatal, the combined issues are also
		/// attached to components that offer this outcome path.
		/// </summary>
		public IEnumerable<FormInfoValidationIssue> ValidateFormAndRaiseIssues(string outcomeName)
		{
			List<FormInfoValidationIssue> validationIssues = new List<FormInfoValidationIssue>();

			// A lazy Where over the cached producer list, re-evaluated by each Any and loop below.
			var possibleProducers = this.GetSilverFormDataProducers()?
				.Where(p => (p.OutcomeScenarios ?? new OutcomeScenarioData[0]).Any(s => s != null && s.ExitPointName == outcomeName));
			var validationProviders = this.GetSilverFormDataProducers()?.Where(p => (p.RequiredOnOutputs ?? new string[0]).Contains(outcomeName)).
				OfType<IRuntimeValidationProvider>().ToArray();

			var dataValidationProviders = this.GetSilverFormDataProducers()?.OfType<IRuntimeDataValidationProvider>().ToArray();
			// Data validators are checked here only when some producer has a scenario for this
			// outcome.
			if (possibleProducers != null && possibleProducers.Any() && (dataValidationProviders != null) && dataValidationProviders.Count() > 0)
			{
				IEnumerable<SilverFormComponentBase> controls = dataValidationProviders?
					.OfType<SilverFormComponentBase>().Where(c => c.IsComponentVisible && c.IsParentVisible());

				if (controls == null)
					controls = new SilverFormComponentBase[0];

				foreach (var item in controls)
				{
					// handle special data setup validations that should run on specific output pathways
					UpdateRuntimeValidationsForOutcomeName(outcomeName, item as ISilverFormDataProducer, validationIssues);
				}

			}

			// Returns early when no producer has a scenario for the outcome and none is required
			// on it.
			if ((possibleProducers == null || !possibleProducers.Any()) && (validationProviders == null || validationProviders.Length == 0))
			{
				// if we don't have anything he we won't get anything.
				return validationIssues;
			}

			var filterChildren = this.GetAllComponents();
			var outcomeProviders = (filterChildren
				?.OfType<ISilverFormOutcomePathProvider>()
				?? new ISilverFormOutcomePathProvider[0])
				.Where(t => t.PossibleOutcomeNames.Contains(outcomeName));

			// Rules that apply to every outcome or list this one.
			var validationBasedRules = (FormRules ?? new IBaseRuleInfo[0]).OfType<IOutcomeBasedFormRule>()
				.Where(r => r != null && (r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Contains(outcomeName)))
				.ToArray();

			foreach (var validationBasedRule in validationBasedRules)
			{
				RunValidationRule(validationBasedRule, validationIssues, this);
			}

			// since we're in a valid config we need to get our data and run things through the basic validation

			List<DecisionsFormInfoServerEvent> events = new List<DecisionsFormInfoServerEvent>();

			// loop through our found data producers
			foreach (ISilverFormDataProducer silverFormDataProducer in (possibleProducers.OfType<SilverFormComponentBase>()
				.Where(s => s.IsComponentVisible && s.IsParentVisible()) ?? new SilverFormComponentBase[0]).ToArray())
			{

				// Producers without a component name are skipped.
				if (silverFormDataProducer != null && !string.IsNullOrEmpty(((SilverFormComponentBase)silverFormDataProducer).ComponentName))
				{
					// Child surface providers are validated per child surface under the outcome
					// "Completed", whatever outcomeName is.
					if (silverFormDataProducer is IChildSurfaceProvider runtimeChildrenProvider)
					{
						var childSurfaces = runtimeChildrenProvider.GetAllSurfaces();
						var outcomePathName = "Completed"; // all child ruels will run on completion
						var validationFlowRules = childSurfaces.SelectMany(s => (s.FormRules ?? new IBaseRuleInfo[0]).OfType<IOutcomeBasedFormRule>()
							.Where(r => r != null && (r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Contains(outcomePathName))))
							.Distinct().ToArray();

						foreach (var surface in childSurfaces)
						{
							var childValidations = new List<FormInfoValidationIssue>();
							// Each child producer's DataName is swapped to the name the provider
							// maps it to for the checks and then set back, so its issues use the
							// parent's data names while the child keeps its own.
							foreach (var dataProducer in (surface.FormSurface.RootContainer.EnumerateVisibleChildren<ISilverFormDataProducer>() ?? new ISilverFormDataProducer[0]))
							{
								var prevName = (dataProducer as ISilverFormDataName)?.DataName;
								if (dataProducer is ISilverFormDataName formDataName)
								{
									formDataName.DataName = runtimeChildrenProvider.GetDataName(prevName);
								}
								UpdateMissingDataValidationsForOutcomeName(outcomePathName, dataProducer, childValidations);
								UpdateRuntimeValidationsForOutcomeName(outcomePathName, dataProducer, childValidations);
								if (dataProducer is ISilverFormDataName resetFormDataName)
								{
									resetFormDataName.DataName = prevName;
								}
							}
							if (childValidations.Any())
							{
								// add the child validation issue to the main list so that it can be used in the other logic later.
								validationIssues.AddRange(childValidations);

								// now this set on the proper components with the right properties.
								ValidationChangedEvent validationChangedEvent = new ValidationChangedEvent();
								validationChangedEvent.CurrentValidations = childValidations.ToArray();
								validationChangedEvent.ParentComponentId = runtimeChildrenProvider.ComponentId;
								validationChangedEvent.SurfaceId = surface.Id;
								events.Add(validationChangedEvent);
							}

							// run the validation flows for each surface.
							foreach (var validationFlowRule in validationFlowRules)
							{
								// get the surface that is in the session
								var sessionSurface = runtimeChildrenProvider.GetSurface(surface.Id);
								// The callback tags each child rule event with the provider and
								// surface ids before it is queued for the batched send below.
								RunValidationRule(validationFlowRule, validationIssues, sessionSurface, 
									(childEvents) => {
										foreach (var childEvent in childEvents)
										{
											childEvent.ParentComponentId = runtimeChildrenProvider.ComponentId;
											childEvent.SurfaceId = surface.Id;
										}
										events.AddRange(childEvents);
									});
							}

						}
					}
					else
					{
						UpdateMissingDataValidationsForOutcomeName(outcomeName, silverFormDataProducer, validationIssues);
					}
				}
			}

			// All child surface events go out in one batch.
			if (events.Any())
			{
				ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, events.ToArray()));
			}

			// Runtime checks for visible producers that are required on this outcome.
			foreach (var item in (validationProviders?.OfType<SilverFormComponentBase>().Where(c => c.IsComponentVisible &&
			c.IsParentVisible()) ?? new SilverFormComponentBase[0]).ToArray())
			{
				UpdateRuntimeValidationsForOutcomeName(outcomeName, item as ISilverFormDataProducer, validationIssues);
			}

			// Path providers receive issues only when at least one issue is fatal.
			if (validationIssues.Count > 0)
			{
				if (validationIssues.Any(t => t.ValidationIssues.Any(s => s.BreakLevel == BreakLevel.Fatal)))
				{

					foreach (var pp in outcomeProviders)
					{
						if (pp is SilverFormComponentBase silverBase)
						{
							UpdatePathValidationIssues(silverBase, validationIssues);
						}
					}
				}
			}
			return validationIssues;
		}

		/// <summary>
		/// Runs one outcome-based rule on the given surface inside its own event sink, so the
		/// events it raises can be inspected. The optional callback sees all of them first and gets
		/// the same event objects, so its changes show in what is sent afterwards. Validation
		/// events become issues in the list, and all other events are sent to the client again.
		/// </summary>
		private void RunValidationRule(IOutcomeBasedFormRule rule, List<FormInfoValidationIssue> validationIssues
			, IFormSessionSurface surface, Action<DecisionsFormInfoServerEvent[]> processEvents = null)
		{
			RuleRunInfo ruleInfo = new RuleRunInfo()
			{
				Id = rule.Id,
				InputData = GetRuleInputData(surface, rule)
			};

			var handler = FormRuleHandlerFactory.GetHandler(rule, this, surface);
			DecisionsFormInfoServerEvent[] events = null;
			using (var transaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
			{
				handler.Run(ruleInfo.InputData, flowTrackingId, stepTrackingId);
				events = transaction.GetEvents(formSessionInfoID)
					.Select(s => s.OutputValue as DranoFenControlEventsHolder)
					.SelectMany(s => s.Events).ToArray();
			}
			if (processEvents != null)
			{
				processEvents(events);
			}

			var validationChangedEvents = events.OfType<ValidationChangedEvent>();
			if (validationChangedEvents != null)
			{
				validationIssues.AddRange(validationChangedEvents.SelectMany(s => s.CurrentValidations));
			}
			ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, events.Where(s => !(s is ValidationChangedEvent)).ToArray()));
		}

		/// <summary>
		/// Gives the component an issue entry, its existing one or a new one, holding every issue
		/// in the list de-duplicated by message, keeping the first for each message. Example: two
		/// components that each have "Name required" contribute one such issue. The entry is then
		/// appended to the list.
		/// </summary>
		private void UpdatePathValidationIssues(SilverFormComponentBase component, List<FormInfoValidationIssue> validationIssues)
		{
			// get the current validations issues for the component and add it
			var previousValidations = validationIssues.FirstOrDefault(vi => vi.ComponentID == component.ComponentId);
			if (previousValidations == null)
			{
				previousValidations = new FormInfoValidationIssue() { ComponentID = component.ComponentId };
			}

			previousValidations.AddValidations(validationIssues.SelectMany(t => t.ValidationIssues).GroupBy(v => v.Message)
				.Select(v => v.FirstOrDefault()));

			validationIssues.Add(previousValidations);
		}

		/// <summary>
		/// Adds runtime issues for one producer to its component's entry, creating and appending
		/// the entry when the list has none. Runtime validation issues are taken only when the
		/// producer is required on this outcome; data validation issues are always taken. Nothing
		/// happens for a null producer or one that implements neither interface. The producer is
		/// cast to SilverFormComponentBase to read its id.
		/// </summary>
		internal static void UpdateRuntimeValidationsForOutcomeName(string outcomeName, ISilverFormDataProducer producer, ICollection<FormInfoValidationIssue> validationIssues)
		{
			if (producer == null || !(producer is IRuntimeValidationProvider || producer is IRuntimeDataValidationProvider))
				return;

			List<ValidationIssue> currentValidationIssues = new List<ValidationIssue>();
			if ((producer.RequiredOnOutputs ?? new string[0]).Contains(outcomeName))
			{
				if (producer is IRuntimeValidationProvider validationOutputProvider)
				{
					currentValidationIssues.AddRange(validationOutputProvider.GetRuntimeValidationIssues());
				}
			}

			if (producer is IRuntimeDataValidationProvider validationDataProvider)
			{
				currentValidationIssues.AddRange(validationDataProvider.GetDataValidationIssues());
			}

			if (currentValidationIssues.Any())
			{
				var componentId = ((SilverFormComponentBase)producer).ComponentId;
				// get the current validations issues for the component and add it
				FormInfoValidationIssue previousValidations = null;
				if (validationIssues.Any(t => t.ComponentID == componentId))
				{
					previousValidations = validationIssues.FirstOrDefault(t => t.ComponentID == componentId);
				}
				else
				{
					previousValidations = new FormInfoValidationIssue() { ComponentID = componentId };
					validationIssues.Add(previousValidations);
				}
				List<DecisionsValidationIssue> issues = new List<DecisionsValidationIssue>(previousValidations.ValidationIssues ?? new DecisionsValidationIssue[] { });
				// Each plain issue is mapped to the form issue shape with validation type
				// SelvoMex.Runtime.
				issues.AddRange(currentValidationIssues.Select(issue => new DecisionsValidationIssue()
				{
					ForData = issue.ReferenceProperty,
					BreakLevel = issue.Level,
					Message = issue.Reason,
					ValidationType = SelvoMex.Runtime
				}));
				previousValidations.AddValidations(issues);
			}
		}

		/// <summary>
		/// Adds a fatal issue for each non-nullable output of the outcome's scenario that the
		/// producer did not produce or produced as null. Does nothing when the producer has no
		/// scenario for the outcome.
		/// </summary>
		internal static void UpdateMissingDataValidationsForOutcomeName(string outcomeName,
			ISilverFormDataProducer producer, ICollection<FormInfoValidationIssue> validationIssues)
		{

			var scenario = (producer.OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(s => s.ExitPointName == outcomeName);
			if (scenario == null)
				return;

			// first go through the produced data for the submit tasks
			var producedData = producer.ProduceData(outcomeName) ?? new Dictionary<string, object>();

			// if we are an async provider of output data let's include that in the comparison.
			if (producer is ISilverFormAsyncDataProducer)
			{
				// Async data overwrites synchronous values with the same key before the check.
				foreach (var item in (producer as ISilverFormAsyncDataProducer).ProduceAsyncData(outcomeName) ?? new Dictionary<string, object>())
				{
					producedData[item.Key] = item.Value; // get the value and set it here.
				}
			}

			foreach (var item in scenario.OutputData)
			{
				if (!item.CanBeNull)
				{
					// Example: with scenario outputs Email (not nullable) and Note (nullable),
					// produced data {Note: "x"} flags only Email.
					if (!producedData.ContainsKey(item.Name) || producedData[item.Name] == null)
					{
						var componentId = ((SilverFormComponentBase)producer).ComponentId;
						// get the current validations issues for the component and add it
						FormInfoValidationIssue previousValidations = null;
						if (validationIssues.Any(t => t.ComponentID == componentId))
						{
							previousValidations = validationIssues.FirstOrDefault(t => t.ComponentID == componentId);
						}
						else
						{
							previousValidations = new FormInfoValidationIssue() { ComponentID = componentId };
							validationIssues.Add(previousValidations);
						}
						List<DecisionsValidationIssue> issues = new List<DecisionsValidationIssue>(previousValidations.ValidationIssues ?? new DecisionsValidationIssue[] { });

						// Only producers that carry a data name get an issue; for others the
						// component's entry is still created, without one.
						if (producer is ISilverFormDataName formControlData)
						{
							var message = String.Empty;
							
							// The custom message is used only when the override flag is set and
							// its text is non-empty; otherwise the translated default names the
							// output, as in 'Email' must be specified.
							if (formControlData.OverrideRequiredMessage && !String.IsNullOrEmpty(formControlData.RequiredMessage))
							{
								message = TranslationServiceHelper.GetMyTranslatedText(formControlData.RequiredMessage);
							}
							else
							{
								message = String.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must be specified"), item.Name ?? "");
							}

							issues.Add(new DecisionsValidationIssue()
							{
								ForData = formControlData.DataName,
								BreakLevel = BreakLevel.Fatal,
								Message = message,
								ValidationType = SelvoMex.RequiredDataMissing
							});
						}
						previousValidations.AddValidations(issues);
					}
				}
			}
		}

		/// <summary>
		/// Runs startup rules on this surface and then on every child surface in background
		/// instruction mode, and returns the events raised; both instruction flags are restored in
		/// finally.
		/// </summary>
		internal EventsReturn RunStartupRules(bool includeBlocking)
		{
			var isBackground = InstructionStack.IsBackground;
			var expectingResult = InstructionStack.ExpectingResult;
			InstructionStack.IsBackground = true;
			try
			{
				using (var clientTransaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
				{
					RunAtStartup(this, includeBlocking);

					foreach (var childProvider in this.FilterChildren<IChildSurfaceProvider>())
					{
						foreach (var surface in childProvider.GetAllSurfaces())
						{
							RunAtStartup(surface, includeBlocking);
						}
					}

					return new EventsReturn(clientTransaction.GetEvents());
				}
			}
			finally
			{
				InstructionStack.IsBackground = isBackground;
				InstructionStack.ExpectingResult = expectingResult;
			}
		}

		/// <summary>
		/// Runs a surface's startup rules and startup validations, filtered by includeBlocking.
		/// Null runs everything. True runs custom rules, visibility rules, blocking data flows and
		/// validations. False runs only non-blocking startup data flows and no validations.
		/// </summary>
		internal void RunAtStartup(IFormSessionSurface surface, bool? includeBlocking = null)
		{
			var runValidationAtStartup = (surface.FormSurface.RunOutcomeRulesAtStartup ?? new string[0]).Intersect(surface.FormSurface.OutboundScenarioNames).ToArray();
			var runAtStartupRules = new List<IBaseRuleInfo>();
			if (!includeBlocking.HasValue || includeBlocking.Value)
			{
				// Custom rules marked to run on form show, plus, when startup outcomes exist,
				// those tied to any of them or to all outcomes, without repeats.
				var customRulesRunAtStart = (surface.FormRules.OfType<FormCustomRule>() ?? new FormCustomRule[] { })
															.Where(r => r.ProcessOnFormShow).ToArray();

				if (runValidationAtStartup != null && runValidationAtStartup.Length != 0)
				{
					customRulesRunAtStart = customRulesRunAtStart.Concat((surface.FormRules.OfType<FormCustomRule>() ?? new FormCustomRule[] { })
						.Where(r => r.ProcessOnAllOutcomes || (r.ProcessForOutcomes ?? new string[0]).Any(o => runValidationAtStartup.Contains(o))))
					.Distinct().ToArray();
				}
				runAtStartupRules.AddRange(customRulesRunAtStart ?? new FormCustomRule[] { });
				runAtStartupRules.AddRange(surface.FormRules.OfType<FormVisibilityRule>().Where(df => df != null && df.RunAtStartup));
			}
			// Data flows marked run-at-startup; when includeBlocking is set, only those whose
			// IsBlocking equals it.
			runAtStartupRules.AddRange(surface.FormRules.OfType<BaseFormDataFlow>().Where(df => df != null && df.RunAtStartup && (!includeBlocking.HasValue || df.IsBlocking == includeBlocking.Value)));
			if (runAtStartupRules.Any())
			{
				RunRules(runAtStartupRules, surface);
			}

			List<ValidationChangedEvent> validationChangedEvents = new List<ValidationChangedEvent>();
			if (!includeBlocking.HasValue || includeBlocking.Value)
			{
				// Child surfaces tag their validation events with the owning provider's id; the
				// top-level surface leaves it null.
				string parentComponentId = null;
				if (surface is IChildFormSessionSurface childSurface)
				{
					parentComponentId = childSurface.Provider.ComponentId;
				}

				foreach (string outcome in runValidationAtStartup)
				{
					var validationIssues = ValidateFormAndRaiseIssues(outcome);
					if (validationIssues.Any(fvi => fvi.ValidationIssues.Any(vi => vi.BreakLevel == BreakLevel.Fatal)))
					{
						ValidationChangedEvent validationChangedEvent = new ValidationChangedEvent()
						{
							CurrentValidations = validationIssues.ToArray()
						};

						validationChangedEvent.ParentComponentId = parentComponentId;
						validationChangedEvent.SurfaceId = surface.Id;

						validationChangedEvents.Add(validationChangedEvent);
					}
				}
			}

			if (validationChangedEvents.Any())
			{
				ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, validationChangedEvents.ToArray()));
			}
		}

		/// <summary>
		/// Finds the rules that the given control events trigger, runs them grouped by surface, and
		/// reports whether any ran. Null events are skipped. Child surface value changes are
		/// handled after the others, by recursing with them converted to ordinary events.
		/// </summary>
		internal bool CheckRulesToBeRun(IFormSessionSurface surface, IEnumerable<ControlValueChangedEventArgs> serverEvents)
		{
			SyncDictionary<IFormSessionSurface, List<IBaseRuleInfo>> rulesByFormSessionSurface = new SyncDictionary<IFormSessionSurface, List<IBaseRuleInfo>>();
			foreach (var serverEvent in serverEvents)
			{
				if ((serverEvent == null) ||
					serverEvent is ChildSurfaceValueChangedEventArgs)
					continue;

				// A newly added child surface gets the current form data and runs its own startup
				// rules before matching continues.
				if (serverEvent is ChildSurfaceAddedEventArgs addedEvent)
				{
					addedEvent.SurfaceProviderControl.UpdateFormData(FormData);
					foreach (var childEvent in serverEvent.Events.OfType<ChildSurfaceDataAddedServerEvent>())
					{
						RunAtStartup(childEvent.SessionSurface);
					}
				}

				/* Get all the surfaces below this surface.  Which could include child components for
				 * the form.  Please note runtime child component control isn't run here as
				 * the values of the sub surface aren't captured into the event somehow.
				 * 
				 * In this case will have to check to see if we have child components to update their rules
				 */
				SyncDictionary<string, IFormSessionSurface> surfaceList = new SyncDictionary<string, IFormSessionSurface>();
				// Rules are matched on the given surface and, when it differs, on the surface the
				// event came from.
				surfaceList[surface.Id] = surface;
				if (serverEvent.Surface != null && !surfaceList.ContainsKey(serverEvent.Surface.Id))
				{
					surfaceList[serverEvent.Surface.Id] = serverEvent.Surface;
				}

				foreach (var formSessionSurface in surfaceList.Values)
				{
					// Handle rules that are based on rule run events and data change events()
					var dataProducer = serverEvent.Control as ISilverFormDataProducer;
					var events = serverEvent.Events;
					var formRules = formSessionSurface.FormRules ?? new IFormRule[0];

					// Names of every output the changed control can produce, used to match rules
					// whose inputs read those names.
					string[] outcomeDataNames = dataProducer == null ? new string[0] : (dataProducer.OutcomeScenarios ?? new OutcomeScenarioData[0])
						.SelectMany(os => os.OutputData ?? new DataDescription[0])
						.Where(dd => dd != null && !string.IsNullOrWhiteSpace(dd.Name))
						.Select(dd => dd.Name)
						.Distinct()
						.ToArray();

					// Keys a rule trigger can name: "Component : Event" for each event plus the
					// bare component name. Example: control Name with event Changed gives {"Name :
					// Changed", "Name"}. A control without a name gives no keys.
					string[] eventKeys = ((serverEvent.Control == null || string.IsNullOrWhiteSpace(serverEvent.Control.ComponentName)) ? new string[0] :
						(events ?? new IDecisionsControlServerEvent[0]).Select(e => string.Format("{0} : {1}", serverEvent.Control.ComponentName, e.EventName))
						.Union(new string[] { serverEvent.Control.ComponentName }))
						.ToArray();

					foreach (var baseRuleInfo in formRules)
					{
						var formRule = baseRuleInfo as IFormRule;

						bool shouldProcess = false;
						// Flow data triggers on a matching component name together with any event
						// listed for that trigger.
						if (baseRuleInfo is FormFlowData visibilityFlowData)
						{
							shouldProcess = (visibilityFlowData.SelectedFormTriggers?.Any(s => s.ComponentName == serverEvent.Control.ComponentName
								&& events.Any(x => s.Events?.Any(e => e == x.Event) == true)) == true);
						}
						else if ((baseRuleInfo.Triggers ?? new string[0]).Any(t => eventKeys.Contains(t))
							|| (baseRuleInfo is FormDataFlow && ((FormDataFlow)baseRuleInfo).CustomTriggers?.Any(s => events.Any(x => x.EventName.Contains(s))) == true)
							|| (baseRuleInfo is FormCustomRule && ((FormCustomRule)baseRuleInfo).CustomTriggers?.Any(s => events.Any(x => x.EventName.Contains(s))) == true))
						{ // all the control/events match up with the data flows.
							// Custom triggers match when an event name contains them as a
							// substring.
							shouldProcess = true; // all the control/events match up with the data flows.
						}
						else if (serverEvent.Events.Any(e => e is DataChangedServerEvent))
						{
							// if we have a data event then will to filter on the data produced on our control to see if anything matches.
							var currentInputs = (formRule?.RuleInputs ?? new FormCustomRuleInput[] { });
							// With a data change, the rule runs when one of its form inputs is set
							// to run on value change and reads a name the control produces.
							if (currentInputs.Any(
								r => r != null && r.InputType == FormCustomRuleInputType.Form && r.RunOnValueChanged
								&& outcomeDataNames.Contains(r.FormDataName)))
							{
								shouldProcess = true;
							}
						}

						// need to process this data flow/rule
						if (shouldProcess)
						{
							// Rules are grouped per surface so each surface's rules run together.
							if (!rulesByFormSessionSurface.TryGetValue(formSessionSurface, out var rulesForSessionArray))
							{
								rulesForSessionArray = new List<IBaseRuleInfo>();
								rulesByFormSessionSurface.Add(formSessionSurface, rulesForSessionArray);
							}

							rulesForSessionArray.Add(baseRuleInfo);
						}
					}
				}
			}

			bool returnValue = false;
			if (rulesByFormSessionSurface.Any())
			{
				// run the rules for all the surfaces involved without canclearing the value change event.
				// this supports runtime component value changes that can trigger outcome/data rules.
				lock (lockObject)
				{
					// The flag is cleared under the shared lock, and forceBlocking is true here,
					// so these rules run on this thread and nested ClearRuleCache calls keep the
					// value-changed events.
					canClearValueChangedEventCollection = false;
					foreach (var formSessionSurface in rulesByFormSessionSurface.Keys)
					{
						RunRules(rulesByFormSessionSurface[formSessionSurface], formSessionSurface, true);
					}
					canClearValueChangedEventCollection = true;
				}

				returnValue = true;
			}

			/* Special casing for changevalue events 
			 * these events are not captured by the form outside.  We're going to
			 * all visibility rules to run for all child form components related
			 * to this change event.
			 */
			var childSurfaceChanged = serverEvents.Where(s => s is ChildSurfaceValueChangedEventArgs)
				.Select(d => (d as ChildSurfaceValueChangedEventArgs).AsControlValueChangedEventArgs());

			// When child changes exist, the method's result is that of the recursive call;
			// otherwise the surface's rule cache is cleared.
			if (childSurfaceChanged.Any())
			{
				returnValue = CheckRulesToBeRun(this, childSurfaceChanged);
			}
			else
			{
				ClearRuleCache(surface);
			}

			return returnValue;
		}

		/// <summary>
		/// Empties the stored validations of this surface and of every child surface, and tells the
		/// client in one batch which components to clear; the batch is sent even when it is empty.
		/// </summary>
		public void ClearAllValidations()
		{
			var allClearEvents = new List<ClearValidationIssuesEvent>();
			allClearEvents.AddRange(ClearValidationForSurface(this));
			foreach (var childProvider in this.FilterChildren<IChildSurfaceProvider>())
			{
				foreach (var surface in childProvider.GetAllSurfaces())
				{
					allClearEvents.AddRange(ClearValidationForSurface(surface));
				}
			}
			ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, allClearEvents.ToArray()));
		}

		/// <summary>
		/// Asks the client to leave the form by the given outcome path, without validation.
		/// </summary>
		public void ExitForm(string outcomePath)
		{
			var outcome = new OutcomeRuleEvent(outcomePath);
			ClientEventsService.SendEvent(FormSessionInfoID, new DranoFenControlEventsHolder(FormSessionInfoID, new DecisionsFormInfoServerEvent[] { outcome }));
		}

		/// <summary>
		/// An iterator, so the snapshot and Clear run only when the result is enumerated. For each
		/// stored issue it yields a clear event for the issue's component and one for every outcome
		/// path provider of this session, all tagged with the rule or flow name key.
		/// </summary>
		private IEnumerable<ClearValidationIssuesEvent> ClearValidationForSurface(IFormSessionSurface surface)
		{
			var currentValidations = surface.CustomValidationsByRuleorFlowName.ToArray();
			surface.CustomValidationsByRuleorFlowName.Clear();

			var outcomeProviders = (this.GetAllComponents()?
				.OfType<ISilverFormOutcomePathProvider>() ?? new ISilverFormOutcomePathProvider[0]);

			foreach (var issue in currentValidations)
			{
				foreach (var issueitem in issue.Value)
				{
					yield return new ClearValidationIssuesEvent()
					{
						ComponentID = issueitem.ComponentID,
						RuleID = issue.Key
					};

					foreach (var item in outcomeProviders)
					{
						var silverProvider = item as SilverFormComponentBase;
						yield return new ClearValidationIssuesEvent()
						{
							ComponentID = silverProvider.ComponentId,
							RuleID = issue.Key
						};
					}
				}
			}
		}

		/// <summary>
		/// Resets the surface's visibility engine when it has one; the value-changed events are
		/// kept while the flag is false.
		/// </summary>
		public void ClearRuleCache(IFormSessionSurface surface)
		{
			surface.VisiblityEngine?.Clear();
			if (canClearValueChangedEventCollection)
				ValueChangedEventCollection?.Clear();
		}

		/// <summary>
		/// Returns a DataPair, typed as object, built from the control's rule data. It holds the
		/// value under the requested name when that is present and non-null, otherwise the first
		/// pair's value, or null when the control is unknown or gave no data.
		/// </summary>
		internal object GetControlValue(string componentId, string name)
		{
			var control = this.GetControlByComponentId<IFormComponent>(componentId);
			Dictionary<string, DataPair> dataPairDictionary = new Dictionary<string, DataPair>();
			FillControlData(control, dataPairDictionary, true);
		
			object value = null;

			if (dataPairDictionary.Any())
			{
				var pairValue = dataPairDictionary.TryGetValue(name, out var namedPair) ? namedPair?.OutputValue : null; // else if there is only one value then return it if the name requested is not found
				if (pairValue == null)
					pairValue = dataPairDictionary.First().Value?.OutputValue;
				value = pairValue;
			}

			var returnDataPair = new DataPair(name, value);
			return returnDataPair;
		}

		/// <summary>
		/// Runs the requested rules on the top-level surface or on a child surface chosen by
		/// SurfaceId, and returns the events raised; nothing runs if the child provider has no such
		/// surface.
		/// </summary>
		internal EventsReturn RunRules(RunRuleSessionInfo ruleSessionInfo)
		{
			using (var clientTransaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
			{
				var control = this.GetControlByComponentId<IFormComponent>(ruleSessionInfo.ComponentId);

				IFormSessionSurface surface;
				if (control is IChildSurfaceProvider childSurfaceProvider)
				{
					surface = childSurfaceProvider.GetSurface(ruleSessionInfo.SurfaceId);
				}
				else
				{
					surface = (this as IFormSessionSurface);
				}

				if (surface != null)
					RunRules(ruleSessionInfo.RuleIds, surface, ruleSessionInfo.TriggeredByComponentId, ruleSessionInfo.FormTriggerType);

				return new EventsReturn(clientTransaction.GetEvents());
			}
		}

		/// <summary>
		/// Reduces the rules to their ids and runs them through the id overload.
		/// </summary>
		internal void RunRules(IEnumerable<IBaseRuleInfo> rules, IFormSessionSurface surface, bool forceBlocking = false)
		{
			RunRules(rules.Select(r => r.Id).ToArray(), surface, null, null, forceBlocking);
		}
		
		/// <summary>
		/// Builds input data for each rule id, then runs non-blocking data flows on a background
		/// thread and everything else on this thread; forceBlocking puts every rule on this thread.
		/// </summary>
		internal void RunRules(string[] ruleIds,  IFormSessionSurface surface, string triggeredByComponentId = null,
			FormTriggerType? triggerType = null, bool forceBlocking = false)
		{
			List<RuleRunInfo> ruleRunInfo = new List<RuleRunInfo>();
			List<RuleRunInfo> nonBlockingRuleInfo = new List<RuleRunInfo>();

			foreach (var ruleId in ruleIds)
			{
				var formRule = surface.FormRules.FirstOrDefault(s => s.Id == ruleId);
				RuleRunInfo info = new RuleRunInfo()
				{
					Id = formRule.Id,
					InputData = GetRuleInputData(surface, formRule, triggeredByComponentId, triggerType)
				};

				if (!forceBlocking)
				{
					if (formRule is BaseFormDataFlow dataFlowRule && !dataFlowRule.IsBlocking)
					{
						nonBlockingRuleInfo.Add(info);
						continue;
					}
				}

				ruleRunInfo.Add(info);
			}

			if (nonBlockingRuleInfo.Count > 0)
			{
				// The caller's user context is read here and reinstated inside the new thread for
				// the length of the run.
				AbstractUserContext context = UserContextHolder.GetCurrent();

				// create thread and run them
				Thread backgroundThread = new Thread(() => {
					try
					{
						using (ProfilerService.StartProfile(ProfilerType.Service, "Running non blocking form rules"))
						{
							using (var disposableUserContext = new DisposableUserContext(context))
							{
								RunRules(nonBlockingRuleInfo.ToArray(), surface, triggeredByComponentId);
							}
						}
					}
					catch (Exception error)
					{
						// Failures on the background thread are logged as warnings and not passed
						// to the caller.
						log.Warn("Error when processing Data Rules in Non Blocking Mode", error);
					}
				});

				// A background thread does not keep the process alive.
				backgroundThread.IsBackground = true;
				backgroundThread.Start();
			}

			RunRules(ruleRunInfo.ToArray(), surface, triggeredByComponentId);
		}

		/// <summary>
		/// IFormRule inputs come from the rule's configured inputs on the surface, flow data gets a
		/// fixed set of session, rule, surface and trigger pairs, and other rules start empty. When
		/// the triggering component is found on the surface, TriggeredBy and TriggerComponentName
		/// are appended. TriggeredBy holds the component's data name, or its component name when it
		/// has none.
		/// </summary>
		private DataPair[] GetRuleInputData(IFormSessionSurface surface, IBaseRuleInfo rule, string triggeredByComponentId = null,
			FormTriggerType? triggerType = null)
		{
			DataPair[] inputData = new DataPair[] { };
			if (rule is IFormRule formRule)
			{
				inputData = BaseFormRuleHandler.GetInputData(surface, formRule.RuleInputs);
			}
			else if (rule is FormFlowData)
			{
				inputData = new[]
				{
						new DataPair("FromSessionInfoId" , this.Id),
						new DataPair("FormRuleId" , rule.Id),
						new DataPair("Surface" , surface),
						new DataPair("TriggerComponentType", triggerType),
						new DataPair("TriggerComponentId", triggeredByComponentId)
					};
			}
            if (!string.IsNullOrEmpty(triggeredByComponentId))
			{
				var control = surface.FormSurface.EnumerateChildren<IFormComponent>()
					.Where(c => c.ComponentId == triggeredByComponentId)
					.FirstOrDefault();

				if (control != null)
				{
					string dataName = control.GetDataName() ?? control.ComponentName;
					inputData = (inputData ?? new DataPair[0]).Concat(new DataPair[] {
							new DataPair("TriggeredBy" , dataName),
							new DataPair("TriggerComponentName", control.ComponentName)
					}).ToArray();
				}

			}

			return inputData;
		}

		/// <summary>
		/// Runs each rule found on the surface, skipping unknown ids, and gathers the control
		/// events their handlers report. Events from the raising component are dropped so a rule is
		/// not triggered again by its own source; child-surface-added events are always kept. The
		/// remaining events go back to CheckRulesToBeRun, so rules cascade, and the cache is
		/// cleared when a pass raises no events.
		/// </summary>
		internal void RunRules(RuleRunInfo[] ruleRunInfo, IFormSessionSurface surface, string raisedByComponentId)
		{
			List<ControlValueChangedEventArgs> serverEvents = new List<ControlValueChangedEventArgs>();
			foreach (var info in ruleRunInfo)
			{
				IBaseRuleInfo rule = surface.FormRules.FirstOrDefault(s => s.Id == info.Id);
				if (rule != null)
				{
					var ruleHandler = FormRuleHandlerFactory.GetHandler(rule, this, surface);

					ruleHandler.Run(info.InputData, flowTrackingId, stepTrackingId);

					if (ruleHandler is IFormRuleServerEventsProvider eventsProvider)
					{
						var events = eventsProvider.GetServerEvents();
						if (events != null)
							serverEvents.AddRange(events.Where(s => (s is ChildSurfaceAddedEventArgs) || (s?.Control?.ComponentId != raisedByComponentId)));
					}
				}
			}

			// The surface is notified after all rules have run and before any cascade.
			if(surface is IAfterProcessingEvents afterProcessingEventsNotifier)
			{
				afterProcessingEventsNotifier.AfterProcessingEvents();
			}

			if (serverEvents.Any())
			{
				// run any rules dependent on rule actions
				CheckRulesToBeRun(surface, serverEvents);
			}
			else
			{
				ClearRuleCache(surface);
			}
		}
		/// <summary>
		/// Merges each producer's data for the outcome, with a later producer's key overwriting an
		/// earlier one's; reads the dataProducers field directly, so it relies on a surface having
		/// been installed.
		/// </summary>
		protected Dictionary<string, object> GetFormDataForOutcomeName(string outcomeName)
		{
			var formData = new Dictionary<string, object>();
			foreach (var dataProducer in dataProducers)
			{
				var dataDictioinary = dataProducer.ProduceData(outcomeName);
				if (dataDictioinary != null)
				{
					foreach (var key in dataDictioinary.Keys)
					{
						formData[key] = dataDictioinary[key];
					}
				}
			}
			return formData;
		}


		/// <summary>
		/// Tells each listed data-dependent component that all current form data names have
		/// changed.
		/// </summary>
		public void UpdateDataDependentDataControlsData(string[] componentIds)
		{
			var controls = from c in this.GetAllComponents()
			where (componentIds ?? new string[0]).Contains(c.ComponentId)
			select c;

			foreach (var dataDependentControl in controls.OfType<IDataDependentComponent>())
			{
				dataDependentControl.FormDataChanged(formDataDictionary.Keys.ToArray());
			}
		}

		/// <summary>
		/// Collects startup events from all components, including those on child surfaces, and runs
		/// the rules they trigger; returns null when no component has one.
		/// </summary>
		public EventsReturn GetStartUpEvents()
		{
			List<ControlValueChangedEventArgs> events = new List<ControlValueChangedEventArgs>();
			foreach (IStartUpEventProvider comp in this.GetFlattenedComponents().OfType<IStartUpEventProvider>())
			{
				var evt = comp.GetEvent();
				if (evt != null)
					events.Add(evt);
			}
			if (events.Any())
			{
				using (var clientTransaction = ClientEventsService.GetThreadEventSink(formSessionInfoID))
				{
					RunRules(events.ToArray());
					return new EventsReturn(clientTransaction.GetEvents());
				}
			}

			return null;
		}

		/// <summary>
		/// Second phase of loading, after Read has stored the raw values. It rebuilds form data and
		/// validations, loads the surface, restores control server state, then hides and disables
		/// the saved controls. The surface must be loaded before the last two steps because both
		/// walk its components.
		/// </summary>
		public void ReadComplete()
		{
			this.formDataDictionary = new ConcurrentDictionary<string, object>(this.dataFromReadStream.ToDictionary());
			var controlsServerStateDataDictionary = this.controlsServerStateData?.ToDictionary();

			// Each pair's name is the rule or flow key and its value the issue array; a missing
			// entry gives an empty dictionary.
			this.CustomValidationsByRuleorFlowName = new ConcurrentDictionary<string, FormInfoValidationIssue[]>(
				this.validationHolderFromReadStream?.ToDictionary(
				t => t.Name, t => t.OutputValue as FormInfoValidationIssue[])
				?? new Dictionary<string, FormInfoValidationIssue[]>());
			this.Initialize();
			if (controlsServerStateDataDictionary != null)
			{
				this.SetControlsServerStateData(controlsServerStateDataDictionary);
			}

			this.UpdateControlsState(hiddenControlIdsFromStream ?? new string[0], disableControlIdsFromStream ?? new string[0]);
		}

		/// <summary>
		/// Passes the state to every converter; child providers also receive the current form data
		/// so their surfaces match it.
		/// </summary>
		private void SetControlsServerStateData(Dictionary<string, object> controlsServerStateDataDictionary)
		{
			if (controlsServerStateDataDictionary != null)
			{
				foreach (IControlDataToClientDataConverter converter in this.GetAllComponents().OfType<IControlDataToClientDataConverter>())
				{
					converter.SetServerStateData(controlsServerStateDataDictionary);
					if (converter is IChildSurfaceProvider childProvider)
					{
						childProvider.UpdateSurfaceData(SurfaceData);
					}

				}
			}
		}

		/// <summary>
		/// Only stores the values that are present; applying them waits for ReadComplete.
		/// </summary>
		public void Read(ReadStream stream)
		{
			if (stream.ContainsValue("FormData"))
				this.dataFromReadStream = (DataPair[])stream.GetValue("FormData", typeof(DataPair[]));

			if (stream.ContainsValue("ServerControlsData"))
				this.controlsServerStateData = (DataPair[])stream.GetValue("ServerControlsData", typeof(DataPair[]));

			if (stream.ContainsValue("CustomValidationsByRuleorFlowName"))
				this.validationHolderFromReadStream = (DataPair[])stream.GetValue("CustomValidationsByRuleorFlowName", typeof(DataPair[]));

			if (stream.ContainsValue("HiddenControlIds"))
				this.hiddenControlIdsFromStream = (string[])stream.GetValue("HiddenControlIds", typeof(string[]));

			if (stream.ContainsValue("DisableControlIds"))
				this.disableControlIdsFromStream = (string[])stream.GetValue("DisableControlIds", typeof(string[]));
		}

		private DataPair[] dataFromReadStream;
		private DataPair[] controlsServerStateData;
		private DataPair[] validationHolderFromReadStream;
		private string[] hiddenControlIdsFromStream;
		private string[] disableControlIdsFromStream;

		/// <summary>
		/// Saves form data, converter server state, validations, and the ids of hidden and disabled
		/// components across the surface chain and child surfaces; Read reads back these same keys.
		/// </summary>
		public void Save(WriteStream stream)
		{
			stream.Add("FormData", this.formDataDictionary.ToDataPairArray());
			stream.Add("ServerControlsData", GetControlsServerStateData());

			stream.Add("CustomValidationsByRuleorFlowName", this.CustomValidationsByRuleorFlowName.ToDataPairArray());
			var hiddenControlIds = new List<string>();
			var disableControlIds = new List<string>();
			foreach (SilverFormComponentBase component in this.GetFlattenedComponents().OfType<SilverFormComponentBase>())
			{
				if (!component.IsComponentVisible)
					hiddenControlIds.Add(component.ComponentId);
				if (!component.IsEnabled)
					disableControlIds.Add(component.ComponentId);
			}
			stream.Add("HiddenControlIds", hiddenControlIds.ToArray());
			stream.Add("DisableControlIds", disableControlIds.ToArray());
		}

		/// <summary>
		/// Concatenates every converter's state in component order; a null result counts as empty.
		/// </summary>
		private DataPair[] GetControlsServerStateData()
		{
			var returnList = new List<DataPair>();
			foreach (IControlDataToClientDataConverter converter in this.GetAllComponents().OfType<IControlDataToClientDataConverter>())
			{
				returnList.AddRange(converter.GetServerStateData() ?? new DataPair[0]);
			}

			return returnList.ToArray();
		}
	}
}
