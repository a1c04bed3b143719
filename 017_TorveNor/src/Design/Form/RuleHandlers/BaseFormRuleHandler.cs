/*
 * Runs a configured form rule or flow for one form session and pushes the resulting client events
 * to the browser. Run skips view-only instructions, executes the rule through ExecuteRuleOrFlow,
 * passes the returned data pairs to the subclass's ProcessResults, and hands the events to
 * SendEvent. SendEvent stamps each event with the parent component and surface ids before sending.
 * The static helpers build rule input from the surface. They read values from the control bound to
 * a data name, from the surface's stored data, or from the recorded postback buttons.
 */
using TorveNor.ComponentData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.Logging;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.Design.Flow.Mapping;
using Welnotec.Components;
using System.Text.Encodings.Web;
using System.Text.Json;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Form.RuleHandlers
{
    internal abstract class BaseFormRuleHandler : IFormRuleHandler
    {
        /// <summary>
        /// Cache behind RootContainer. It is filled from the surface on first read or replaced
        /// through the setter.
        /// </summary>
        private IFormContainer rootContainer;

        private Log log = new Log(nameof(BaseFormRuleHandler));
        protected BaseFormRuleHandler(FormSessionInfo info, IFormSessionSurface surface, string ruleId)
        {
            FormSession = info;
            RuleId = ruleId;
            Surface = surface;
        }

        public IFormContainer RootContainer
        {
            get
            {
                // The surface is only consulted while the cache is null, so later changes to the
                // surface's root are not seen until null is assigned again.
                rootContainer ??= Surface.FormSurface.RootContainer;
                return rootContainer;
            }
            set => rootContainer = value;
        }

        public string RuleId { get; }
        public FormSessionInfo FormSession { get; }
        
        /// <summary>
        /// Set by ExecuteRuleOrFlow when the rule throws; nothing in this class clears it.
        /// </summary>
        public bool EndedInException { get; set; }
        public string ExceptionMessage { get; set; }
        public IFormSessionSurface Surface { get; set; }
        
        public void Run(DataPair[] dataPairs, string flowTrackingId, string flowStepTrackingId)
        {
            // The check comes before the rule runs, so view-only forms neither execute the rule
            // nor send events.
            if (FormSession.CurrentInstruction is ViewOnlyFormInstruction)
            {
                // No need to fire events on view only forms.
                return;
            }
            
            // If execution failed, this is an empty array and the rest of Run still proceeds with
            // it.
            var dataPairResults = ExecuteRuleOrFlow(dataPairs, flowTrackingId, flowStepTrackingId);
            IEnumerable<DecisionsFormInfoServerEvent> results = ProcessResults(dataPairResults);
            SendEvent(results);
        }

        /// <summary>
        /// Failures are caught, logged and recorded in EndedInException and ExceptionMessage
        /// instead of being rethrown. The caller gets an empty array, so subclasses must cope with
        /// zero pairs.
        /// </summary>
        internal virtual DataPair[] ExecuteRuleOrFlow(DataPair[] dataPairs,string flowTrackingId, string stepTrackingId)
        {
            try
            {
                return FormService.Instance.RunComplexRuleOrFlow(UserContextHolder.GetCurrent(), flowTrackingId, stepTrackingId, RuleId, dataPairs);
            }
            catch (Exception ex)
            {
                log.Warn(ex, $"Error executing Rule ID {RuleId}");
                EndedInException = true;
                ExceptionMessage = ex.Message;
            }

            return new DataPair[0];
        }
        public abstract IEnumerable<DecisionsFormInfoServerEvent> ProcessResults(DataPair[] result);

        public virtual void SendEvent(IEnumerable<DecisionsFormInfoServerEvent> events)
        {
            string parentId = null;
            // Only child surfaces have a parent; for any other surface, ParentComponentId is
            // overwritten with null.
            if (this.Surface is IChildFormSessionSurface childSessionSurface)
            {
                parentId = childSessionSurface.Provider.ComponentId;
            }

            // Nulls returned by ProcessResults are dropped. The ToArray call enumerates once, so
            // the objects stamped in the loop are the same ones that get sent.
            var filteredEvents =
                events.Where(s =>  s != null).ToArray();

            foreach (DecisionsFormInfoServerEvent ev in filteredEvents)
            {
                ev.ParentComponentId = parentId;
                ev.SurfaceId = Surface?.Id;
            }
            // The form session id addresses both the event channel and the holder.
            ClientEventsService.SendEvent(FormSession.FormSessionInfoID, new DranoFenControlEventsHolder(FormSession.FormSessionInfoID, filteredEvents));
        }

        /// <summary>
        /// Returns exactly one pair per configured input, in input order, named by input.IName; a
        /// null input list yields an empty array. Inputs that find no source still produce a pair,
        /// with no value.
        /// </summary>
        public static DataPair[] GetInputData(IFormSessionSurface surface, FormCustomRuleInput[] inputs)
        {
            IDictionary<string, object> data = surface.SurfaceData;
            var toReturn = new List<DataPair>();
            foreach (FormCustomRuleInput input in inputs ?? new FormCustomRuleInput[] { })
            {
                DataPair dataPair = null;
                // A matching control wins over surface data. When no control carries the data
                // name, the SurfaceData entry with that name is used, and otherwise the value
                // stays null.
                if (input.InputType == FormCustomRuleInputType.Form)
                {
                    if (!String.IsNullOrWhiteSpace(input.FormDataName))
                    {
                        DataPair dp = GetControlDataByDataName(surface,input.FormDataName, true);
                        
                        object value = null;
                        if (dp != null)
                        {
                            value = dp.OutputValue;
                        }
                        else if (data.ContainsKey(input.FormDataName))
                        {
                            value = data[input.FormDataName];
                        }
                        dataPair = new DataPair(input.IName, value);
                    }
                }
                else if (input.InputType == FormCustomRuleInputType.InputData)
                {
                    // Reads only SurfaceData, keyed by FormInputName rather than the rule input's
                    // own name.
                    if (!String.IsNullOrWhiteSpace(input.FormInputName) && data.ContainsKey(input.FormInputName))
                        dataPair = new DataPair { Name = input.IName, OutputValue = data[input.FormInputName] };
                }
                else if (input.InputType == FormCustomRuleInputType.LastPostbackButton && data.TryGetValue("___postbackButtons", out object lastPostbackButton))
                {
                    // Takes the most recent button. For example, ["Save","Submit"] gives "Submit",
                    // while an empty array or a value that is not a string[] gives string.Empty.
                    string[] arr = lastPostbackButton as string[] ?? new string[0];
                    dataPair = new DataPair() { Name = input.IName, OutputValue = arr == null || arr.Length == 0 ? string.Empty : arr[arr.Length - 1] };
                }
                else if (input.InputType == FormCustomRuleInputType.PostbackButtonsList && data.TryGetValue("___postbackButtons", out object postbackButtons))
                {
                    // Passes the whole button list on; a stored value that is not a string[]
                    // becomes an empty array.
                    string[] arr = postbackButtons as string[] ?? new string[0];
                    dataPair = new DataPair() { Name = input.IName, OutputValue = arr ?? new string[0] };
                }
                
                // Placeholder for unmatched inputs, such as postback inputs when
                // "___postbackButtons" is absent, so every input name reaches the rule.
                if (dataPair == null)
                    dataPair = new DataPair() { Name = input.IName };
                
                toReturn.Add(dataPair);
            }

            return toReturn.ToArray();
        }



        /// <summary>
        /// Reads the surface's root directly rather than the cached RootContainer property, so a
        /// root assigned through the setter does not affect it.
        /// </summary>
        public IEnumerable<IFormComponent> GetAllComponents()
        {
            return Surface.FormSurface.RootContainer.EnumerateChildren();
        }

        public IEnumerable<IFormComponent> GetAllVisibleComponents()
        {
            return Surface.FormSurface.RootContainer.EnumerateVisibleChildren<IFormComponent>();
        }

        /// <summary>
        /// Among controls whose GetDataNames contains dataName, a data producer is preferred;
        /// otherwise the first match in enumeration order is returned, or null when none matches.
        /// </summary>
        internal static IFormComponent GetControlByDataName(IFormSessionSurface surface, string dataName)
        {
            var matchControls = surface.FormSurface.RootContainer.EnumerateChildren()
                                       .Where(s => s is ISilverFormDataName && ((ISilverFormDataName)s).GetDataNames().Any(d => d == dataName));

            var producer = matchControls.FirstOrDefault(s => s is ISilverFormDataProducer);
            if (producer != null)
                return producer;

            return matchControls.FirstOrDefault();
        }
        /// <summary>
        /// Returns null only when no control carries the name. Otherwise the pair is named dataName
        /// and takes that control's OutputValue, or null when the control reports no data at all.
        /// </summary>
        public static DataPair GetControlDataByDataName(IFormSessionSurface surface, string dataName, bool isForRule )
        {
            var actual = GetControlByDataName(surface, dataName);
            if (actual == null)
                return null;

            var datas = GetControlDatas(actual, true);

            object value = null;
            if (datas.Any())
                value = datas[dataName]?.OutputValue;
            
            return new DataPair(dataName,value);
        }


		/// <summary>
		/// A null control gives null rather than an empty dictionary; otherwise FillControlData
		/// fills a new dictionary keyed by data name.
		/// </summary>
		public static Dictionary<string, DataPair> GetControlDatas(IFormComponent control, bool isForRule = true, bool includeInputData = false)
		{
			if (control == null) return null;
			var data = new Dictionary<string, DataPair>();
			FormSessionInfo.FillControlData(control, data, isForRule, includeInputData);
			return data;
		}

		/// <summary>
		/// With no key, the first entry's value is returned. With a key, its value is returned, or
		/// null when the control has no such entry.
		/// </summary>
		public static object GetControlData(IFormComponent control, string key = null, bool includeInputData = false)
		{
			var data = GetControlDatas(control, true, includeInputData);

			return key == null
					   ? data.Values?.FirstOrDefault()?.OutputValue
					   : data.ContainsKey(key)
						   ? data[key]?.OutputValue
						   : null;
		}
    }
}
