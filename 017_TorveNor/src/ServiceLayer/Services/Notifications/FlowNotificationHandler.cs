/*
 * Delivers a notification by starting the flow named by FlowId. The message and the three
 * recipient lists become the flow's inputs, and the flow runs under a new SystemUserContext rather
 * than the caller's context. Equals, GetHashCode and ToString are all built on FlowId plus one
 * normalized key of the e-mail addresses, so handlers for the same flow and the same set of
 * addresses collapse into one entry in a hash set or dictionary. CompareTo orders handlers by
 * DeliveryOrder first and then by ToString. Users and Groups are passed into the flow but play no
 * part in equality, hashing or ordering.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Delivers a notification by running a sending flow (see SendNotificationFlowBehavior) with
    /// the message and its recipients. Handlers for the same flow and the same addresses are
    /// equal.
    /// </summary>
    public class FlowNotificationHandler : INotificationHandler
    {
        /// <summary>
        /// Id of the flow to start. When it is null or empty, DoNotification returns without doing
        /// anything. Equals compares it exactly and case-sensitively.
        /// </summary>
        public string FlowId { get; set; }

        /// <summary>
        /// A null array counts as empty everywhere in this class. The addresses themselves decide
        /// equality, not their order or letter case.
        /// </summary>
        public string[] EmailAddresses { get; set; }

        /// <summary>
        /// Handed to the flow as given, with null replaced by an empty array. Two handlers that
        /// differ only here still count as equal.
        /// </summary>
        public Account[] Users { get; set; }

        /// <summary>
        /// Handed to the flow as given, with null replaced by an empty array. This property has no
        /// part in Equals, GetHashCode or CompareTo.
        /// </summary>
        public Group[] Groups { get; set; }

        /// <summary>
        /// Flows run last.
        /// </summary>
        public int DeliveryOrder
        {
            // Fixed at 3 for every instance, so two handlers of this type always tie here and
            // CompareTo falls through to ToString.
            get { return 3; }
        }

        public void DoNotification(NotificationMessage message)
        {
            // Without a flow id there is nothing to start, so no flow runs and no error is raised.
            if (string.IsNullOrEmpty(FlowId))
                return;
            // Every input is always supplied, with null arrays swapped for empty ones, so the flow
            // never receives a missing or null recipient list.
            FlowExecutionService.Instance.StartFlowWithData(new SystemUserContext(), FlowId, new DataPair[]
            {
                new DataPair(SendNotificationFlowBehavior.MESSAGE_INPUT, message),
                new DataPair(SendNotificationFlowBehavior.EMAIL_ADDRESSES_INPUT, EmailAddresses ?? new string[0]),
                new DataPair(SendNotificationFlowBehavior.USERS_INPUT, Users ?? new Account[0]),
                new DataPair(SendNotificationFlowBehavior.GROUPS_INPUT, Groups ?? new Group[0])
            });
        }

        private string RecipientKey
        {
            get { return string.Join(";", (EmailAddresses ?? new string[0]).Select(e => (e ?? string.Empty).ToLowerInvariant()).OrderBy(e => e, StringComparer.Ordinal)); }
        }

        public int CompareTo(object obj)
        {
            // Any INotificationHandler can be compared, not only this type. Anything else,
            // including null, throws ArgumentException.
            INotificationHandler other = obj as INotificationHandler;
            if (other == null)
                throw new ArgumentException("object is not an INotificationHandler");
            // DeliveryOrder decides first. A tie is broken by an ordinal comparison of ToString,
            // so handlers of this type sort by flow id and then by address key; for example,
            // "Flow: A a@x" comes before "Flow: B a@x".
            int result = DeliveryOrder.CompareTo(other.DeliveryOrder);
            return result != 0 ? result : string.CompareOrdinal(ToString(), other.ToString());
        }

        public override bool Equals(object obj)
        {
            FlowNotificationHandler other = obj as FlowNotificationHandler;
            // FlowId must match exactly (null equals only null) and the normalized keys must
            // match. So, with the same flow, { "A@x", "b@x" } equals { "b@x", "a@x" }.
            return other != null && string.Equals(FlowId, other.FlowId) && RecipientKey == other.RecipientKey;
        }

        public override int GetHashCode()
        {
            // Uses the same two parts as Equals, so equal handlers always hash alike. A null
            // FlowId hashes like an empty one.
            return ((FlowId ?? string.Empty) + "|" + RecipientKey).GetHashCode();
        }

        public override string ToString()
        {
            // Also the tie-breaker in CompareTo, so changing this format changes how handlers with
            // the same DeliveryOrder are ordered.
            return "Flow: " + FlowId + " " + RecipientKey;
        }
    }
}
