/*
 * Defines the concrete form event types, the validation issue records some of them carry, and a
 * holder that batches events for one session. Visibility and enabled events can match an event of
 * their own type for the same component, parent and surface. The holder's MergeInto uses that
 * matching to drop duplicates from another holder's batch. The other holder is left with its
 * unmatched events, followed by all of this holder's events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form
{
    [Writable]
    [DataContract]
    public class DranoFenControlEvent : DecisionsFormInfoServerEvent
    {
	    [WritableValue]
	    [DataMember]
	    public string ComponentID { get; set; } 
    }

	[Writable]
    [DataContract]
    public class ValidationChangedEvent : DecisionsFormInfoServerEvent
    {
	    [WritableValue]
	    [DataMember]
	    public FormInfoValidationIssue[] CurrentValidations { get; set; } 
    }
	
	[Writable]
    [DataContract]
    public class CustomValidationChangedEvent : ValidationChangedEvent
    {
	    [WritableValue]
	    [DataMember]
	    public string RuleID { get; set; }
    }

    /// <summary>
    /// Derives from the component event rather than the validation one, so it names a component and
    /// a rule but carries no issues.
    /// </summary>
    [Writable]
    [DataContract]
    public class ClearValidationIssuesEvent : DranoFenControlEvent
    {
	    [WritableValue]
	    [DataMember]
	    public string RuleID { get; set; }
    }
    
    [Writable]
    [DataContract]
    public class NextInstructionEvent : DecisionsFormInfoServerEvent
    {
	    public NextInstructionEvent()
	    {
	    }

	    public NextInstructionEvent(FlowExecutionStateInstruction nextInstruction)
	    {
		    this.NextInstruction = nextInstruction;
	    }

	    [WritableValue]
	    [DataMember]
	    public FlowExecutionStateInstruction NextInstruction { get; set; } 
    }

	[Writable]
    [DataContract]
    public class NextFormInstructionEvent : DecisionsFormInfoServerEvent
    {
	    public NextFormInstructionEvent()
	    {
	    }

	    public NextFormInstructionEvent(string flowTrackingId, string stepTrackingId)
	    {
		    this.FlowTrackingId = flowTrackingId;
		    this.StepTrackingId = stepTrackingId;
	    }

	    [WritableValue]
	    [DataMember]
	    public string FlowTrackingId { get; set; }

	    [WritableValue]
	    [DataMember]
	    public string StepTrackingId { get; set; }
	}

	[Writable]
    [DataContract]
    public class OutcomeRuleEvent : DecisionsFormInfoServerEvent
    {
	    public OutcomeRuleEvent()
	    {
	    }

	    public OutcomeRuleEvent(string outcomeName)
	    {
		    this.OutcomeName = outcomeName;
	    }

	    [WritableValue]
	    [DataMember]
	    public string OutcomeName { get; set; }
	}

    [Writable]
    [DataContract]
    public class FormInfoValidationIssue
    {
		/// <summary>
		/// Backing store for ValidationIssues, which only grows through AddValidation and skips any
		/// entry equal to one already held.
		/// </summary>
		List<DecisionsValidationIssue> issuesList = new List<DecisionsValidationIssue>();

		[WritableValue]
	    [DataMember]
	    public string ComponentID { get; set; }

	    /// <summary>
	    /// The getter builds a new array on each call, so changing that array does not alter the
	    /// list, and the setter discards whatever is assigned.
	    /// </summary>
	    [WritableValue]
	    [DataMember]
	    public DecisionsValidationIssue[] ValidationIssues
	    {
		    get { return issuesList.ToArray(); }
		    set { }
	    }

	    /// <summary>
	    /// Contains relies on DecisionsValidationIssue.Equals, which compares BreakLevel, Message
	    /// and RuleID only. An issue that differs just in ForData or ValidationType counts as a
	    /// duplicate and is not added.
	    /// </summary>
	    internal void AddValidation(DecisionsValidationIssue issue)
	    {
		    if (!issuesList.Contains(issue))
		    {
			    issuesList.Add(issue);
		    }
	    }

	    /// <summary>
	    /// Issues are added one at a time, so duplicates within the same sequence are also dropped:
	    /// adding X, Y, X keeps only X and Y.
	    /// </summary>
	    internal void AddValidations(IEnumerable<DecisionsValidationIssue> issues)
	    {
		    foreach (DecisionsValidationIssue binding in issues)
		    {
			    AddValidation(binding);
		    }
	    }
    }

    [Writable]
    [DataContract]
    public class DecisionsValidationIssue
    {
	    [WritableValue]
	    [DataMember]
		public BreakLevel BreakLevel { get; set; }
		
	    [WritableValue]
	    [DataMember]
	    public string Message { get; set; }
		
	    [WritableValue]
	    [DataMember]
	    public string ForData { get; set; }

	    [WritableValue]
	    [DataMember]
	    public SelvoMex ValidationType { get; set; }

	    [WritableValue]
	    [DataMember]
	    public string RuleID { get; set; }

		/// <summary>
		/// Equality ignores ForData and ValidationType, and a null argument or one of another type
		/// compares unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var issue = obj as DecisionsValidationIssue;
			return issue != null &&
				this.BreakLevel == issue.BreakLevel &&
				this.Message == issue.Message &&
				this.RuleID == issue.RuleID;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	[Writable]
    [DataContract]
	public class FormRuleOrFlowEvent
	{
		public FormRuleOrFlowEvent()
		{
		}
	}

	[Writable]
    [DataContract]
    public class NewFormDataEvent : DecisionsFormInfoServerEvent
    {
	    [WritableValue]
	    [DataMember]
	    public DataPair[] Data { get; set; } 
    }

	[Writable]
    [DataContract]
    public class NewFormDataWithHideLoadingIndicatorEvent : NewFormDataEvent
    {
	}

	[Writable]
    [DataContract]
    public class VisibiltyEvent : DranoFenControlEvent, IMergeableEvent
    {
	    [WritableValue]
	    [DataMember]
	    public bool IsVisible { get; set; } 

		/// <summary>
		/// Matches only another VisibiltyEvent with the same ComponentID, ParentComponentId and
		/// SurfaceId. These are string comparisons, so two null values count as equal.
		/// </summary>
		public bool CanMergeInto(IMergeableEvent ev)
		{
			var visEv = ev as VisibiltyEvent;
			return visEv != null &&
				visEv.ComponentID == this.ComponentID &&
				visEv.ParentComponentId == this.ParentComponentId &&
				visEv.SurfaceId == this.SurfaceId;
		}

		/// <summary>
		/// Copies the argument's IsVisible onto this instance, so the event this is called on takes
		/// the argument's state. An argument of another type leaves it unchanged.
		/// </summary>
		public void MergeInto(IMergeableEvent ev)
		{
			var visEv = ev as VisibiltyEvent;
			if (visEv != null)
			{
				this.IsVisible = visEv.IsVisible;
			}
		}
	}

	[Writable]
    [DataContract]
    public class EnabledEvent : DranoFenControlEvent, IMergeableEvent
    {
	    [WritableValue]
	    [DataMember]
	    public bool IsEnabled { get; set; }

	    [WritableValue]
	    [DataMember]
	    public bool HideControlValue { get; set; } 


		/// <summary>
		/// Uses the same matching keys as VisibiltyEvent, but only another EnabledEvent qualifies,
		/// so an enabled event and a visibility event for one component never match.
		/// </summary>
		public bool CanMergeInto(IMergeableEvent ev)
		{
			var visEv = ev as EnabledEvent;
			return visEv != null &&
				visEv.ComponentID == this.ComponentID &&
				visEv.ParentComponentId == this.ParentComponentId &&
				visEv.SurfaceId == this.SurfaceId;
		}

		/// <summary>
		/// Both IsEnabled and HideControlValue are taken from the argument.
		/// </summary>
		public void MergeInto(IMergeableEvent ev)
		{
			var visEv = ev as EnabledEvent;
			if (visEv != null)
			{
				this.IsEnabled = visEv.IsEnabled;
				this.HideControlValue = visEv.HideControlValue;
			}
		}
	}

	[Writable]
	[DataContract]
	public class RefreshEvent : DranoFenControlEvent
	{
		public RefreshEvent() : base()
		{
		}
	}

	[Writable]
	[DataContract]
	public class DranoFenControlEventsHolder : IMergeableEvent, ILocalPlatformEvent
	{
		public DranoFenControlEventsHolder() { }

		/// <summary>
		/// The params array is stored by reference, so an array the caller passes in is shared with
		/// this holder.
		/// </summary>
		public DranoFenControlEventsHolder(string sessionId, params DecisionsFormInfoServerEvent[] serverEvents)
		{
			this.SessionId = sessionId;
			this.Events = serverEvents;
		}

		/// <summary>
		/// Get-only and without a DataMember, so it is set only by the constructor above. The
		/// parameterless constructor leaves it null, which makes any two such holders count as the
		/// same session.
		/// </summary>
		public string SessionId { get; }

		[DataMember]
		[WritableValue]
		public DecisionsFormInfoServerEvent[] Events { get; set; }

		/// <summary>
		/// Only the session IDs are compared here; the events themselves are not inspected.
		/// </summary>
		public bool CanMergeInto(IMergeableEvent ev)
		{
			return ev is DranoFenControlEventsHolder &&
				((DranoFenControlEventsHolder)ev).SessionId == this.SessionId;
		}

		public void MergeInto(IMergeableEvent ev)
		{
			var thatHolder = ev as DranoFenControlEventsHolder;
			if(thatHolder == null)
			{
				throw new ArgumentException("Cannot merge into a different type of event.", nameof(ev));
			}
			// Holders from different sessions are both left untouched.
			if(((DranoFenControlEventsHolder)ev).SessionId != this.SessionId)
			{
				return;
			}

			// Collects the other holder's events that match none of this holder's mergeable
			// events.
			List<DecisionsFormInfoServerEvent> eventsThatCantBeMerged = new List<DecisionsFormInfoServerEvent>();
			foreach (DecisionsFormInfoServerEvent thatEvent in thatHolder.Events)
			{
				bool thisEventWasMergedIn = false;
				if(thatEvent is IMergeableEvent thatMergeableEvent)
				{
					// The first matching event of this holder wins. The other holder's event
					// copies that event's state and is then dropped, because only unmatched events
					// are kept.
					foreach(IMergeableEvent thisMergeableEvent in Events.OfType<IMergeableEvent>())
					{
						if(thatMergeableEvent.CanMergeInto(thisMergeableEvent))
						{
							thatMergeableEvent.MergeInto(thisMergeableEvent);
							thisEventWasMergedIn = true;
							break;
						}
					}
				}
				if(!thisEventWasMergedIn)
				{
					eventsThatCantBeMerged.Add(thatEvent);
				}
			}
			// The other holder ends up with its unmatched events first, then all of this holder's
			// events, and a null Events here adds nothing. Example: that holds [Visibility A
			// hidden, Refresh B] and this holds [Visibility A shown]. Visibility A matches, so
			// that becomes [Refresh B, Visibility A shown].
			thatHolder.Events = eventsThatCantBeMerged.Concat(this.Events ?? new DecisionsFormInfoServerEvent[] { }).ToArray();
		}
	}
}
