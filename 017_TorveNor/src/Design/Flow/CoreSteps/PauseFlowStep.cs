/*
 * Pauses a flow until a given time. Start checks the "ResumeWhen" input, can store the flow so
 * that it outlasts the wait, and queues a PauseJob for that time. When the job runs, it reports
 * the step done so that the flow continues through "Resume". GetValidationIssues checks the
 * design-time mapping of the same input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|pause.svg")]
	[AutoRegisterStep("Pause Flow", "Flow Management")]
	public class PauseFlowStep: BaseFlowAwareStep, IAsyncStep, IDataConsumer, IValidationSource
	{
		#region Properties
		[WritableValue]
		private bool saveFlowDataOnPause = false;

		public override OutcomeScenarioData[] OutcomeScenarios => new[] { new OutcomeScenarioData("Resume") };

		public void Start(StepStartData data)
		{
			// A null value and DateTime.MinValue both count as no date and lead to the throw
			// below; a non-null value that is not a DateTime fails the cast.
			if (data.Data["ResumeWhen"] != null && (System.DateTime)data.Data["ResumeWhen"] != System.DateTime.MinValue)
			{
				System.DateTime resumeWhen = (System.DateTime)data.Data["ResumeWhen"];
				PauseJob job = new PauseJob();
				job.FlowTrackingID = data.FlowTrackingID;
				job.StepTrackingID = data.StepTrackingID;
				// The job carries the flow and step tracking IDs, which it later uses to find the
				// engine and mark this step done.
				job.Id = System.Guid.NewGuid().ToString();

				// if step is configured to store flow on pause 
				// the expire time is set to 30 seconds after the Resume When time.
				if (this.saveFlowDataOnPause)
				{
					FlowEngine.CurrentEngine.StoreFlow(true, new ResultData("Resume"), resumeWhen.AddSeconds(30));
				}

				ThreadJobService.AddToQueue(resumeWhen, job);
			}else 
			{
				throw new LoggedException("No restart date supplied for pause step");
			}
		}

		public bool SaveFlowDataOnPause
		{
			get { return this.saveFlowDataOnPause; }
			set { this.saveFlowDataOnPause = value; }
		}

		public DataDescription[] InputData => new DataDescription[]
		{
			new DataDescription(new QuameVex(typeof(System.DateTime)), "ResumeWhen")
			{
				EditorAttribute = new DateTimeEditorAttribute()
			}
		};

        /// <summary>
        /// Only a constant mapping can be checked: set 20 minutes ahead with saving off, it gets
        /// the 15-minute warning; 10 minutes ahead gives no issue; a past or current time is Fatal.
        /// A missing or non-constant mapping with saving off always gets the warning, because its
        /// time is not known here.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
			List<ValidationIssue> issues = new List<ValidationIssue>();

			IInputMapping resumeWhenInput = this.FlowStep.InputMapping.FirstOrDefault(m => m.InputDataName == "ResumeWhen");
			if(resumeWhenInput is ConstantInputMapping)
            {
				DateTime resumeWhen = (DateTime)((ConstantInputMapping)resumeWhenInput).Value;
				if (resumeWhen > DateTime.Now)
				{
					if ((resumeWhen - DateTime.Now).TotalMinutes > 15 && !this.SaveFlowDataOnPause)
					{
						issues.Add(new ValidationIssue(this, "If pausing for more than 15 minutes, SaveFlowDataOnPause should be enabled.", "", BreakLevel.Warning));
					}
				}
                else
                {
					issues.Add(new ValidationIssue(this, "Resume When should be set to a time in the future.", "", BreakLevel.Fatal));
                }
            }
            else if (!this.saveFlowDataOnPause)
            {
				issues.Add(new ValidationIssue(this, "If pausing for more than 15 minutes, SaveFlowDataOnPause should be enabled.", "", BreakLevel.Warning));
            }

			return issues.ToArray();
        }

        #endregion
    }
}
