/*
 * Base for assignment escalation handlers: it gives each instance a persistent ID, leaves the
 * lifecycle callbacks and action lists abstract, and supplies a default schedule of upcoming
 * escalation checks. NextCheckDateTimes reads the assignment's State string and returns one entry
 * for each later transition whose date is set. Subclasses can override it to change which dates
 * are watched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
	/// <summary>
	/// Base class for IAssignmentEscalationHandler that implements general properties
	/// </summary>
	[DataContract]
	[Writable]
	public abstract class BaseAssignmentEscalationHandler : IAssignmentEscalationHandler
	{

		/// <summary>
		/// Each instance starts with a fresh GUID string. The field is marked WritableValue and
		/// exposed through the DataMember ID property, whose setter lets a stored value replace the
		/// generated one.
		/// </summary>
		[WritableValue]
		private string id = Guid.NewGuid().ToString();

		[DataMember]
		public string ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public abstract void AssignmentCurrent(AbstractUserContext userContext, Assignment assignment);
		public abstract void AssignmentWarn(AbstractUserContext userContext, Assignment assignment);
		public abstract void AssignmentLate(AbstractUserContext userContext, Assignment assignment);
		public abstract void AssignmentExpired(AbstractUserContext userContext, Assignment assignment);
		public abstract void AssignmentEscalate(AbstractUserContext userContext, Assignment assignment);
		public abstract void AssignmentComplete(AbstractUserContext userContext, Assignment assignment);
		public abstract void AssignmentCheck(AbstractUserContext userContext, Assignment assignment);
		public abstract BaseActionType[] GetActions(AbstractUserContext userContext, Assignment assignment);

		public abstract BaseActionType[] GetCreateActions(AbstractUserContext userContext, Assignment assignment);

		/// <summary>
		/// Each state yields the later transitions reachable from it whose dates are set, in the
		/// order Current, Warn, Late, Escalate, Expired. For example, a "Current" assignment with
		/// WarnDate and ExpirationDate set but no LateDate or EscalateDate returns two entries,
		/// Warn then Expired. State is compared by exact string match, so "Pending Date" yields
		/// only Current. Any state not named here, such as "Expired", yields an empty array.
		/// </summary>
		public virtual AssignmentEscalationCheckData[] NextCheckDateTimes(AbstractUserContext userContext,
			Assignment assignment)
		{
			List<AssignmentEscalationCheckData> checkWhen = new List<AssignmentEscalationCheckData>();
				
			// Pending date
			if (assignment.State == "Pending Date")
			{
				if (assignment.StartDate.HasValue)
					checkWhen.Add(new AssignmentEscalationCheckData()
					{
						EscalationType = AssignmentHandlerEscalationType.Current,
						When = assignment.StartDate.Value
					});
			}

			// Current
			if (assignment.State == "Current")
			{
				if (assignment.WarnDate.HasValue)
					checkWhen.Add(new AssignmentEscalationCheckData()
					{
						EscalationType = AssignmentHandlerEscalationType.Warn,
						When = assignment.WarnDate.Value
					});
			} 

			// Warning or current
			if (assignment.State == "Warn" || assignment.State == "Current")
			{
				if (assignment.LateDate.HasValue)
					checkWhen.Add(new AssignmentEscalationCheckData()
					{
						EscalationType = AssignmentHandlerEscalationType.Late,
						When = assignment.LateDate.Value
					});
			}

			// A bunch of other states
			if (assignment.State == "Warn" || assignment.State == "Current" ||
				assignment.State == "Late")
			{
				if (assignment.EscalateDate.HasValue)
					checkWhen.Add(new AssignmentEscalationCheckData()
					{
						EscalationType = AssignmentHandlerEscalationType.Escalate,
						When = assignment.EscalateDate.Value
					});
			}

			// A bunch of other states
			if (assignment.State == "Warn" || assignment.State == "Current" ||
				assignment.State == "Late" || assignment.State == "Escalated")
			{
				// Expiration is the only check that remains once an assignment is "Escalated".
				if (assignment.ExpirationDate.HasValue)
					checkWhen.Add(new AssignmentEscalationCheckData()
					{
						EscalationType = AssignmentHandlerEscalationType.Expired,
						When = assignment.ExpirationDate.Value
					});
			}

			return checkWhen.ToArray();
		}
	}
}
