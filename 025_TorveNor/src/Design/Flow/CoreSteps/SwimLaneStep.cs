using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
	/// <summary>
	/// Design-time lane on the canvas; it has no outcomes and Run does nothing.
	/// </summary>
	[AutoRegisterStep("Swim Lane", "Flow Management")]
	[Writable, EmbeddedElement]
	public class SwimLaneStep : BaseFlowAwareStep, ISyncStep, IFlowAwareValidationStep, IAddedToFlow
	{
		[WritableValue]
		private string id;

		[WritableValue]
		private bool colorStepsInLane = true ;
		[PropertyClassification(new[] { "Swimlane Setup" }, 1)]
		public int SwimlaneWidth 
		{
			get
			{
				// Without a flow step a fresh default FlowStep supplies the value, so the getter
				// never throws.
				return (this.FlowStep ?? new FlowStep()).Width;
			}
			set
			{
				if (this.FlowStep != null)
					this.FlowStep.Width = value;
				this.OnPropertyChanged("SwimlaneWidth");
			}
		}

		[PropertyClassification(new[] { "Swimlane Setup" }, 2)]
		public DesignerColor SwimlaneColor
		{
			get
			{
				return (this.FlowStep ?? new FlowStep()).OverrideColor;
			}
			set
			{
				if (this.FlowStep != null)
					this.FlowStep.OverrideColor = value;
				this.OnPropertyChanged("SwimlaneColor");						
				if (this.Flow != null)
				{
					// update this flow's steps to trigger update on colorstepsinlane
					Array.ForEach(this.Flow.Steps, fs => fs.OnPropertyChanged(nameof(FlowStep.OverrideColor)));
				}
			}
		}	

		[PropertyClassification(new[] { "Swimlane Setup" }, 3)]
		public bool ColorStepsInLane
		{
			get
			{
				return this.colorStepsInLane;
			}
			set
			{
				this.colorStepsInLane = value;
				this.OnPropertyChanged("ColorStepsInLane");
				
				if (this.Flow != null)
				{
					// update this flow's steps to trigger update on colorstepsinlane
					Array.ForEach(this.Flow.Steps, fs => fs.OnPropertyChanged(nameof(FlowStep.OverrideColor)));
				}
			}
		}
		
		[WritableValue]
		private AssignmentType typeOfAssignment;

		[PropertyClassification(1, "Assignment Type", new[] { "Swimlane Assignment" })]
		public AssignmentType TypeOfAssignment
		{
			get
			{
				return this.typeOfAssignment;
			}
			set
			{
				this.typeOfAssignment = value;
				this.OnPropertyChanged("TypeOfAssignment");
			}
		}

		[WritableValue]
		private string accountId;

		[WritableValue]
		private string groupId;

		[WritableValue]
		private string assignmentRoleId;

		/// <summary>
		/// The account that gets the tasks of the steps in this lane.
		/// </summary>
		[PropertyClassification(2, "Account", new[] { "Swimlane Assignment" })]
		[PropertyHiddenByValue("TypeOfAssignment", AssignmentType.Account, false)]
		public string AccountId
		{
			get
			{
				return this.typeOfAssignment == AssignmentType.Account ? this.accountId : null;
			}
			set
			{
				this.accountId = value;
				this.OnPropertyChanged("AccountId");
			}
		}

		[PropertyClassification(3, "Group", new[] { "Swimlane Assignment" })]
		[PropertyHiddenByValue("TypeOfAssignment", AssignmentType.Group, false)]
		public string GroupId
		{
			get
			{
				return this.typeOfAssignment == AssignmentType.Group ? this.groupId : null;
			}
			set
			{
				this.groupId = value;
				this.OnPropertyChanged("GroupId");
			}
		}

		[PropertyClassification(4, "Assignment Role", new[] { "Swimlane Assignment" })]
		[PropertyHiddenByValue("TypeOfAssignment", AssignmentType.AssignmentRole, false)]
		public string AssignmentRoleId
		{
			get
			{
				return this.typeOfAssignment == AssignmentType.AssignmentRole ? this.assignmentRoleId : null;
			}
			set
			{
				this.assignmentRoleId = value;
				this.OnPropertyChanged("AssignmentRoleId");
			}
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get { return new OutcomeScenarioData[] { }; }
		}

		#region IFlowAwareValidationStep Members

		public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			foreach (ValidationIssue issue in flowStepValidationIssues)
			{
				if (issue.Reason != AbstractFlowStep.NAME_VALIDATION_REASON &&
					issue.Reason != AbstractFlowStep.NO_INPUT_VALIDATION_REASON)
				{
					issues.Add(issue);
				}
			}

			// Lanes are layout only, so any inbound connection is reported.
			if (this.FlowStep != null && Flow != null && (Flow.GetInboundConnectionsFromStep(FlowStep) ?? new StepConnection[0]).Length > 0)
				issues.Add(new ValidationIssue(this, "No inbound connections are allowed to swimlanes"));

			return issues.ToArray();
		}

		#endregion

		public ResultData Run(StepStartData data)
		{
			return null;
		}

		[PropertyHidden]
		public override FlowStep FlowStep
		{
			get
			{
				return base.FlowStep;
			}
			set
			{
				// Lanes are pinned to Y = 10; the handler below re-pins them after moves.
				if (value != null && value.Y != 10)
					value.Y = 10;    //Always ensure that there is 10px of vertical buffer.
				base.FlowStep = value;
				if (value != null)
					value.PropertyChanged += new PropertyChangedEventHandler(OnFlowStepPropertyChanged);
				this.ArrangeSwimlanes();
			}
		}

		private void OnFlowStepPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "X" || e.PropertyName == "Y" || e.PropertyName == "Width")
			{
				if (this.FlowStep != null)
				{
					if (this.FlowStep.Y != 10)
						this.FlowStep.Y = 10;   //Always ensure that there is 10px of vertical buffer.
					this.ArrangeSwimlanes();
				}
			}
		}

		/// <summary>
		/// Arranges the order and position of swim lanes to ensure they as ordered by the global x coordinate, and so they're always evenly distributed.
		/// </summary>
		private void ArrangeSwimlanes()
		{
			if (this.Flow != null)
			{
				FlowStep[] swimlaneSteps = this.Flow.GetStepsOfType(typeof(SwimLaneStep));
				// A step not yet in the flow is included so its position is set before it is
				// added.
				if (this.FlowStep != null && !swimlaneSteps.Contains(this.FlowStep))
				{
					//Swimlane flow step has not yet been added to the flow.  Adjust and rearrange it as if it's already been on the diagram.
					swimlaneSteps = swimlaneSteps.Concat(new[] { this.FlowStep }).ToArray();
				}
				Array.Sort(swimlaneSteps, (step1, step2) => step1.X.CompareTo(step2.X));
				int currentUpperX = 75;
				bool needsFullDiagramRefresh = false;
				foreach (FlowStep swimlaneFlowStep in swimlaneSteps)
				{
					// Refreshes are raised only when some lane actually moved, which avoids
					// redrawing on every property change.
					if (swimlaneFlowStep.X != currentUpperX)
					{
						needsFullDiagramRefresh = true;     //There are swimlane misalignments (they're not evenly distributed, or in order of x coordinate) that will requre a full diagram refresh.
						swimlaneFlowStep.X = currentUpperX;
					}
					currentUpperX += swimlaneFlowStep.Width;
				}

				//If we rearranged the swimlanes, we need to force a full diagram refresh.
				if (needsFullDiagramRefresh)
				{
					//Swimlane X coordinates were changed, trigger a refresh on the flow steps to show the proper healing or colors, if there's any.
					Array.ForEach(this.Flow.Steps, fs => fs.OnPropertyChanged(nameof(FlowStep.OverrideColor)));
					this.Flow.OnSwimlanesChanged();    //Signal the designer to have it refresh its UI to account for swimlane rearrangement.
				}
			}
		}

		public void AddedToFlow()
		{
			if (this.FlowStep != null)
			{
				this.FlowStep.Y = 10;  //Distance it's from the top.  From there, it will automatically expand to the bottom of the flow.
				this.FlowStep.Height = 20;
				this.FlowStep.Width = 250; //Default initial width of swimlanes
			}
			this.ArrangeSwimlanes();    //Need to rearrange the swimlanes now that this one's been added
		}

		public void RemovedFromFlow()
		{
			if (this.Flow != null)
			{
				Array.ForEach(this.Flow.Steps, fs => fs.OnPropertyChanged(nameof(FlowStep.OverrideColor)));
			}
		}
	}
}
