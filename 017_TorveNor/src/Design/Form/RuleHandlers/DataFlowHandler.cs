/*
 * Takes the output values of a data flow and applies them to a form. Each configured output
 * becomes an entry in both a new data dictionary and the surface's data. ProcessResults hands the
 * work to the static ProcessFlowHandler, which calls UpdateComponentValues once per affected
 * surface, which calls UpdateControl once per consuming control. Value-change events that controls
 * raise while they are being updated are routed to OnControlValueChanged. That method records them
 * in the session's collection and in a local buffer, which GetServerEvents drains. The client data
 * each surface produces is returned as NewFormData events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal class DataFlowHandler : BaseFormRuleHandler, IFormRuleServerEventsProvider
    {
        private readonly FormDataFlow _dataFlow;

        /// <summary>
        /// Holds the value-change events collected while results are applied; GetServerEvents
        /// empties it.
        /// </summary>
        private SyncList<ControlValueChangedEventArgs> valueChangedEventArgsList = new SyncList<ControlValueChangedEventArgs>();

        public DataFlowHandler(FormSessionInfo info, FormDataFlow dataFlow, IFormSessionSurface surface) : base(info, surface, dataFlow.FlowId)
        {
            _dataFlow = dataFlow;
        }
        /// <summary>
        /// Takes a snapshot and then clears the buffer, so a second call with no new events returns
        /// an empty array.
        /// </summary>
        public IEnumerable<ControlValueChangedEventArgs> GetServerEvents()
        {
            ControlValueChangedEventArgs[] tempArray = valueChangedEventArgsList.ToArray();
            valueChangedEventArgsList.Clear();
            return tempArray;
        }


        public override IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(DataPair[] result)
        {
            // Passing this instance's OnControlValueChanged makes the events raised during the
            // update land in this handler's buffer.
            return ProcessFlowHandler(Surface, _dataFlow.FlowOutputs, FormSession, result, _dataFlow.IsBlocking, _dataFlow.ShowLoadingIndicator, OnControlValueChanged);
        }

        private void OnControlValueChanged(object sender, ControlValueChangedEventArgs e)
        {
            // An event is kept if AllowMultiple is set, or if no session entry for the same
            // control has every one of its event types equal to every event type in e. For
            // example, an existing [A] against a new [A] is skipped, while against a new [A, B] it
            // is kept. An existing entry with no events counts as a match for the same control.
            if (e.AllowMultiple || !FormSession.ValueChangedEventCollection.Any(c => c.Control == e.Control && c.Events.All(ev => e.Events.All(eev => eev.GetType() == ev.GetType()))))
            {
                // Adding the event to the session collection lets later duplicates be found;
                // adding it to the buffer makes it available to GetServerEvents.
                FormSession.ValueChangedEventCollection.Add(e);
                valueChangedEventArgsList.Add(e);
            }
        }

        public override void SendEvent(IEnumerable<DecisionsFormInfoServerEvent> events)
        {
            // Null events, such as the trailing null some handlers yield, are removed before
            // sending.
            DecisionsFormInfoServerEvent[] toSend = events.Where(s => s != null).ToArray();

            ClientEventsService.SendEvent(this.FormSession.FormSessionInfoID, new DranoFenControlEventsHolder(this.FormSession.FormSessionInfoID, toSend));
        }

        /// <summary>
        /// Builds the new values from the outputs, picks the surfaces to update, and returns one
        /// NewFormData event for each surface whose controls produced client data.
        /// </summary>
        public static IEnumerable<DecisionsFormInfoServerEvent> ProcessFlowHandler(IFormSessionSurface surface, FormDataFlowOutput[] dataFlowOutputs, FormSessionInfo formSessionInfo, DataPair[] result, bool isblocking, bool showloadingIndicator, ControlValueChangedEventHandler OnControlValueChanged)
        {
            FormDataDictionary newValues = new FormDataDictionary(null);
            List<String> refreshComponentDataNames = new List<string>();
            var outputs = dataFlowOutputs ?? new FormDataFlowOutput[0];
            foreach (FormDataFlowOutput output in outputs)
            {
                // Outputs that are null, marked Ignore or have no form data name are not mapped at
                // all.
                if (output == null || output.Ignore || String.IsNullOrWhiteSpace(output.FormDataName))
                {
                    continue;
                }
                // The result pair is matched to the output by name, ignoring case. When nothing
                // matches, data is null and is still written, which clears that form value.
                object data = (result ?? new DataPair[0]).FirstOrDefault(dp => dp != null && string.Equals(dp.Name, output.OutputName, StringComparison.OrdinalIgnoreCase))?.OutputValue;
                // Values of a complex type are cloned before storing, so the form data does not
                // hold the result object itself.
                if (data != null && ConfigurationStorageService.IsComplex(data.GetType()))
                {
                    data = WritableHelper.Clone(data, true);
                }
                newValues[output.FormDataName] = data;
                // Surface data is also updated because UpdateControl gives
                // IDataFlowSurfaceValuesProvider controls the whole surface data rather than just
                // the new values.
                surface.SurfaceData[output.FormDataName] = data;
                if (output.ForceRefresh)
                    refreshComponentDataNames.Add(output.FormDataName);
            }
            List<IFormSessionSurface> surfaces = new List<IFormSessionSurface>();
            var parentSurface = surface;
            // A forced refresh widens the update to the owning session and every child surface
            // provided by its controls; otherwise only the given surface is updated.
            if (refreshComponentDataNames.Any())
            {
                parentSurface = formSessionInfo.OwningSession;
                var childSurfaces = parentSurface.FormSurface.RootContainer.EnumerateChildren().OfType<IChildSurfaceProvider>().SelectMany(s => s.GetAllSurfaces());
                surfaces.AddRange(childSurfaces ?? new IFormSessionSurface[0]);
            }
            // The parent surface is added last, so child surfaces are processed before it.
            surfaces.Add(parentSurface);
            
            List<DecisionsFormInfoServerEvent> serverEvents = new List<DecisionsFormInfoServerEvent>();
            foreach(var s in surfaces)
            {
                List<DataPair> operation = UpdateComponentValues(newValues, refreshComponentDataNames, s, OnControlValueChanged);
                // UpdateComponentValues returns null when no control on the surface consumes the
                // new values, and such surfaces produce no event.
                if (operation != null && operation.Count > 0)
                {
                    // For child surfaces this is the providing component's id; for a top-level
                    // surface it is null.
                    var parentComponentId = ((s) as IChildFormSessionSurface)?.Provider.ComponentId;
                    // Both flags must be true for the variant that also hides the loading
                    // indicator.
                    if (isblocking & showloadingIndicator)
                        serverEvents.Add(new NewFormDataWithHideLoadingIndicatorEvent()
                        {
                            Data = operation.ToArray(),
                            ParentComponentId = parentComponentId,
                            SurfaceId = s.Id
                        });
                    else
                        serverEvents.Add(new NewFormDataEvent()
                        {
                            Data = operation.ToArray(),
                            ParentComponentId = parentComponentId,
                            SurfaceId = s.Id
                        });
                }
            }
            return serverEvents;

        }

        /// <summary>
        /// Updates every control on one surface that consumes at least one of the new values,
        /// collecting their client data pairs. It returns null when no control qualifies.
        /// </summary>
        private static List<DataPair> UpdateComponentValues(FormDataDictionary formDataDictionary, List<String> refreshComponentDataNames, IFormSessionSurface surface, ControlValueChangedEventHandler OnControlValueChanged)
        {
            List<DataPair> dataPairs = new List<DataPair>();

            ISilverFormDataConsumer[] controls = surface.FormSurface.RootContainer.EnumerateChildren()
                .OfType<ISilverFormDataConsumer>()
                .Where(c => c?.InputData != null && c.InputData.Any(dd => dd != null && !String.IsNullOrEmpty(dd.Name) && formDataDictionary.ContainsKey(dd.Name))).ToArray();

            if (controls == null || controls.Length == 0)
                return null;

            // When a child surface's provider can raise value changes, it is subscribed for this
            // call so that its events also reach the handler through the wrapper.
            if ((surface as IChildFormSessionSurface)?.Provider is INotifyControlValueChanged valueNotifier)
                valueNotifier.ValueChanged += OnControlValueChanged1;

            void OnControlValueChanged1(object sender, ControlValueChangedEventArgs e)
            {
                // Events that arrive without a surface are given this one before being passed on.
                e.Surface = e.Surface ?? surface;
                OnControlValueChanged(sender, e);
            }


            foreach (ISilverFormDataConsumer control in controls)
            {
                // Surface values are respected here, so IDataFlowSurfaceValuesProvider controls
                // receive the whole surface data.
                UpdateControl(control, formDataDictionary, surface, true, dataPairs, refreshComponentDataNames, OnControlValueChanged1);
            }


            if (surface is IChildFormSessionSurface childSurface)
            {
                var parentSurfaceProvider = childSurface.Provider;
                // After its controls are updated, the child's provider processes the new data and
                // checks for a change. This can raise events while the wrapper is still
                // subscribed, and the subscription is removed only afterwards.
                parentSurfaceProvider.ProcessSurfaceData(surface, formDataDictionary);
                parentSurfaceProvider.CheckAndRaiseValueChangedEvent(false);
                if (parentSurfaceProvider is INotifyControlValueChanged notifier)
                    notifier.ValueChanged -= OnControlValueChanged1; 
            }

            return dataPairs;
        }

        /// <summary>
        /// Pushes the values into one control and appends the resulting client data pairs to
        /// opList. Events the control raises meanwhile go to OnControlValueChanged.
        /// </summary>
        internal static void UpdateControl(ISilverFormDataConsumer control, FormDataDictionary formDataDictionary, IFormSessionSurface surface, bool respectDataFlowSurfaceValuesProvider, List<DataPair> opList, List<string> refreshComponentDataNames, ControlValueChangedEventHandler OnControlValueChanged)
        {
            if (control is INotifyControlValueChanged)
                ((INotifyControlValueChanged)control).ValueChanged += OnControlValueChanged;

            // Selects the refresh names that this control consumes; those values are reset before
            // the new data is set.
            IEnumerable<String> toReset = refreshComponentDataNames?.Where(t => (control.InputData ?? new DataDescription[0]).Select(s => s.Name).Any(n => n == t));
            if (toReset != null && toReset.Any())
                ((IFormComponent)control).ResetControlValues(toReset.ToArray());

            if (control is IControlDataToClientDataConverter converter)
            {
                FormDataDictionary surfaceData = formDataDictionary;
                // With this flag set, IDataFlowSurfaceValuesProvider controls get a dictionary
                // built from the full surface data instead of only the new values.
                if (respectDataFlowSurfaceValuesProvider && control is IDataFlowSurfaceValuesProvider)
                    surfaceData = new FormDataDictionary(surface.SurfaceData);
                // When SetServerData returns false, the method returns here and adds nothing.
                if (!converter.SetServerData(surfaceData))
                    return;
                opList.AddRange(((IControlDataToClientDataConverter)control).ClientData);
            }
            else if (control is IFormComponent)
            {
                ((IFormComponent)control).SetControlValue(formDataDictionary);
                opList.AddRange(((IFormComponent)control).ControlValues);
            }

            if (control is INotifyControlValueChanged)
                ((INotifyControlValueChanged)control).ValueChanged -= OnControlValueChanged;

            // Events that the control buffered itself are replayed through the same handler with a
            // null sender.
            if (control is IFormRuleServerEventsProvider eventsProvider)
            {
                foreach (ControlValueChangedEventArgs e in eventsProvider.GetServerEvents())
                {
                    OnControlValueChanged.Invoke(null, e);
                }
            }
        }
    }
}
