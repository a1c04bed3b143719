/*
 * Holds the part of an assignment step that works out folder rights, assigns to roles and cancels
 * a running step. GetAssignmentRights merges the step's per-right flags with the rights passed in.
 * MakeAssignmentToRole hands the configured roles to the assignment service. Cancel tears down
 * what the form state recorded (an open assignment, a queued job). It then always removes the form
 * session and clears the step's instructions from the top-level tracking data.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Scheduling;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using Aspose.Words;

namespace TorveNor.Design.Flow.CoreSteps
{
	public abstract partial class BaseAssignmentStep : BaseFlowAwareStep, IAsyncStep
	{
		/// <summary>
		/// Returns the union of the rights switched on by this step's AssignToUsersWith... flags
		/// and the rights in folderRights. Each of the nineteen rights is checked in turn. Example:
		/// folderRights [View] with only AssignToUsersWithEditPermissions set gives {Edit, View}.
		/// The HashSet keeps each right once even when both sources name it. folderRights must not
		/// be null, because the LINQ Contains call throws ArgumentNullException on a null source.
		/// An empty array leaves only the flagged rights.
		/// </summary>
		private HashSet<AssignmentFolderRights> GetAssignmentRights(AssignmentFolderRights[] folderRights)
		{
			HashSet<AssignmentFolderRights> assignmentRights = new HashSet<AssignmentFolderRights>();

			if (this.AssignToUsersWithAddPermissions
				|| folderRights.Contains(AssignmentFolderRights.Add))
			{
				assignmentRights.Add(AssignmentFolderRights.Add);
			}

			if (this.AssignToUsersWithAdministratePermissions
				|| folderRights.Contains(AssignmentFolderRights.Administrate))
			{
				assignmentRights.Add(AssignmentFolderRights.Administrate);
			}

			if (this.AssignToUsersWithDeletePermissions
				|| folderRights.Contains(AssignmentFolderRights.Delete))
			{
				assignmentRights.Add(AssignmentFolderRights.Delete);
			}

			if (this.AssignToUsersWithEditPermissions
				|| folderRights.Contains(AssignmentFolderRights.Edit))
			{
				assignmentRights.Add(AssignmentFolderRights.Edit);
			}

			if (this.AssignToUsersWithViewPermissions
				|| folderRights.Contains(AssignmentFolderRights.View))
			{
				assignmentRights.Add(AssignmentFolderRights.View);
			}

			if (this.AssignToUsersWithOpenPermissions
				|| folderRights.Contains(AssignmentFolderRights.Open))
			{
				assignmentRights.Add(AssignmentFolderRights.Open);
			}

			if (this.AssignToUsersWithUsePermissions
				|| folderRights.Contains(AssignmentFolderRights.Use))
			{
				assignmentRights.Add(AssignmentFolderRights.Use);
			}

			if (this.AssignToUsersWithCustomPermission1
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission1))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission1);
			}

			if (this.AssignToUsersWithCustomPermission2
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission2))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission2);
			}

			if (this.AssignToUsersWithCustomPermission3
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission3))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission3);
			}

			if (this.AssignToUsersWithCustomPermission4
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission4))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission4);
			}

			if (this.AssignToUsersWithCustomPermission5
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission5))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission5);
			}

			if (this.AssignToUsersWithCustomPermission6
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission6))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission6);
			}

			if (this.AssignToUsersWithCustomPermission7
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission7))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission7);
			}

			if (this.AssignToUsersWithCustomPermission8
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission8))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission8);
			}

			if (this.AssignToUsersWithCustomPermission9
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission9))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission9);
			}

			if (this.AssignToUsersWithCustomPermission10
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission10))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission10);
			}

			if (this.AssignToUsersWithCustomPermission11
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission11))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission11);
			}

			if (this.AssignToUsersWithCustomPermission12
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission12))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission12);
			}

			if (this.AssignToUsersWithCustomPermission13
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission13))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission13);
			}

			if (this.AssignToUsersWithCustomPermission14
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission14))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission14);
			}

			if (this.AssignToUsersWithCustomPermission15
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission15))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission15);
			}

			if (this.AssignToUsersWithCustomPermission16
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission16))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission16);
			}

			if (this.AssignToUsersWithCustomPermission17
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission17))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission17);
			}

			if (this.AssignToUsersWithCustomPermission18
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission18))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission18);
			}

			if (this.AssignToUsersWithCustomPermission19
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission19))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission19);
			}

			if (this.AssignToUsersWithCustomPermission20
				|| folderRights.Contains(AssignmentFolderRights.CustomPermission20))
			{
				assignmentRights.Add(AssignmentFolderRights.CustomPermission20);
			}

			return assignmentRights;
		}

		private void MakeAssignmentToRole(string assignmentID)
		{
			// With no roles configured nothing is assigned and the service is not called.
			if (ArrayUtilities.IsEmpty(this.AssignToRoles))
				return;
			AssignmentService.Instance.SetAssignmentForRoles(UserContextHolder.GetCurrent(), assignmentID, this.AssignToRoles);
		}

		/// <summary>
		/// Cancelling order: record a test token, close the form's assignment, drop its queued job,
		/// then remove the form session and clear instructions.
		/// </summary>
		public void Cancel(RunningStepData runningStepData, string reason)
		{
			if (this.FlowStep != null)
			{
				// The token is keyed by the step id, so it is recorded only when the step is
				// attached to a flow step.
				UnitTestController.AddToken("Cancel Form", this.FlowStep.Id);
			}

			// The form state may be absent; the assignment and job cleanup is then skipped, but
			// the session and instruction cleanup below still runs.
			FormWrapperStepData FormState = runningStepData.GetStepCustomData<FormWrapperStepData>();

			if (FormState != null)
			{
				if (FormState.AssignmentId != null)
				{
					// The lookup uses a system context, and a missing assignment is not completed.
					// The process assignment description is still cleared for any non-null
					// AssignmentId.
					TorveNor.ServiceLayer.Services.Assignments.Assignment assignment = AssignmentService.Instance.GetByID(new SystemUserContext(), FormState.AssignmentId);
					if (assignment != null)
					{
						// Completed as the root user with the outcome "Canceled". Without a
						// reason, the note names the step and the root context's current user.
						AssignmentService.Instance.CompleteAssignmentWithNotes(UserContextHolder.GetRootUserContext(), FormState.AssignmentId , reason ?? this.FlowStep.Name + " was canceled by  " + UserContextHolder.GetRootUserContext().GetCurrentUserString() , "Canceled");
					}
                    InfrastructureStepMethods.ClearProcessAssignmentDescriptionInternal(runningStepData.FlowTrackingId);
				}
				if (FormState.JobScheduleId != null)
				{
					// Removes the job recorded for this form from the thread job queue, so it does
					// not run after the cancel.
					ThreadJobService.RemoveFromQueue(FormState.JobScheduleId);
				}
			}

			// Instructions live on the top-level flow's tracking data, so they are cleared there
			// for this flow and step.
			PrimaryFlowTrackingData trackingData = FlowEngine.GetTopFlowTrackingData(runningStepData.FlowTrackingId);
			FormService.RemoveFormSessionForFlowStep(runningStepData.FlowTrackingId, runningStepData.StepTrackingId, true);
			trackingData.ClearInstructions(runningStepData.FlowTrackingId, runningStepData.StepTrackingId);
		}
	}
}
