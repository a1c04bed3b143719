/*
 * Debug entry for one executed flow step. Callers add visual and message updates through
 * UpdateVisuals and UpdateStepMessage, which queue progress records and mark the item dirty.
 * GetProgressData then replays those records between a started record and, once End is set, a
 * completed record. The completed record carries outcome paths taken from the output values. The
 * entity actions show either an exception notice or the step's input values, and they add a form
 * view when a form with a view instruction is attached.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    public sealed class FlowDebugStepItem : FlowDebugDataItem, IFlowStepProgressData
    {
        internal FormDebugData AttachedForm { get; set; }
        /// <summary>
        /// Names of the output tuples, which the OutputValues setter keeps in step and which are
        /// sent with the completed record.
        /// </summary>
        internal string[] OutcomePaths { get; set; }

        /// <summary>
        /// Queued visual and message updates, kept in call order and replayed by GetProgressData.
        /// </summary>
        internal List<FlowStepProgressData> progressData = new List<FlowStepProgressData>();

        public FlowDebugStepItem(string name, FlowDebugData parent, DateTime start, string stepId, string stepTrackingId)
            : base(name, parent, stepId, stepTrackingId, start)
        {
        }

        public override string GetEntityShortName()
        {
            return "Flow Debug Step";
        }
        public override string GetEntityDescription()
        {
            return string.Empty;
        }

        public override Tuple<string, DataPair[]>[] OutputValues
        {
            get
            {
                return base.OutputValues;
            }
            set
            {
                // Setting null clears the outcome paths as well; outputs named ("Success", ...)
                // and ("Failed", ...) give the paths ["Success", "Failed"].
                this.OutcomePaths = value != null ? value.Select(t => t.Item1).ToArray() : null;
                base.OutputValues = value;
            }
        }

        public override BaseActionType[] GetEntityActions(ServiceLayer.Utilities.AbstractUserContext userContext, EntityActionType[] types)
        {
            // A null base result is accepted here and treated as having no actions.
            var result = new List<BaseActionType>(base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);
            if (HasExceptions)
            {
                string displayString =
            $@"Name: <B>{this.Name}</B><BR/>
                    Has Exception!!                
                    ";
                result.Add(new DisplayStringAction("Show Exception Details", null, displayString, false, false));
            }
            else
            {
                string displayString =
            $@"Name: <B>{this.Name}</B><BR/>
                    Input Values: <BR/>{AbstractFlowTrackingData.BuildDataDescription(this.InputValues ?? new DataPair[0])}<BR/><BR/>
                    ";
                result.Add(new DisplayStringAction("Show Step Info", null, displayString, false, false));
            }

            // The form action needs both an attached form and its view instruction; the lambda
            // reads AttachedForm when it is invoked, not when the action is built.
            if (this.AttachedForm != null && this.AttachedForm.ViewInstruction != null)
            {
                result.Add(new SimpleAction("View Form", null, () => AttachedForm.SendViewFormEvent()));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Each call queues exactly one record; arguments left at their defaults are sent as null.
        /// </summary>
        public void UpdateVisuals(bool? highlight = default(bool?), string borderColor = null, int? borderWidth = default(int?), string backgroundColor = null)
        {
            this.progressData.Add(new UpdateFlowStepVisuals()
            {
                StepId = this.StepId,
                StepTrackingId = this.StepTrackingId,
                StepDebuggingId = this.Id,
                Highlight = highlight,
                BorderColor = borderColor,
                BorderWidth = borderWidth,
                BackgroundColor = backgroundColor
            });
            this.IsDirty = true;
        }
        public void UpdateStepMessage(string message = null)
        {
            this.progressData.Add(new UpdateFlowStepMessage()
            {
                StepId = this.StepId,
                StepTrackingId = this.StepTrackingId,
                StepDebuggingId = this.Id,
                Message = message
            });
            this.IsDirty = true;
        }

        /// <summary>
        /// The sequence is rebuilt from the current state on each enumeration, so it reflects End
        /// and the queue at the moment it is read.
        /// </summary>
        public IEnumerable<FlowStepProgressData> GetProgressData()
        {
            // When updates are queued, the order is started, then each update, then completed if
            // End is set; two updates with End set give four records.
            if (this.progressData.Count > 0)
            {
                yield return new FlowStepStartedData()
                {
                    StepId = this.StepId,
                    StepTrackingId = this.StepTrackingId,
                    StepDebuggingId = this.Id,
                    Start = this.Start
                };
                foreach (var item in this.progressData)
                {
                    yield return item;
                }
                if (this.End.HasValue)
                {
                    yield return new FlowStepCompleteData()
                    {
                        StepId = this.StepId,
                        StepTrackingId = this.StepTrackingId,
                        StepDebuggingId = this.Id,
                        Start = this.Start,
                        End = this.End.Value,
                        OutcomePaths = this.OutcomePaths
                    };
                }
            }
            else
            {
                // When nothing is queued, only one record is sent: a started record while the step
                // runs, or a completed record once End has a value.
                if (!this.End.HasValue)
                    yield return new FlowStepStartedData()
                    {
                        StepId = this.StepId,
                        StepTrackingId = this.StepTrackingId,
                        StepDebuggingId = this.Id,
                        Start = this.Start
                    };
                else
                    yield return new FlowStepCompleteData()
                    {
                        StepId = this.StepId,
                        StepTrackingId = this.StepTrackingId,
                        StepDebuggingId = this.Id,
                        Start = this.Start,
                        End = this.End.Value,
                        OutcomePaths = this.OutcomePaths
                    };
            }
        }
    }
}
