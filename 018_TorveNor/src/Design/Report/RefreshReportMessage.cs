/*
 * Report-refresh events that can be serialized as data contracts. The abstract base registers its
 * three concrete forms as known types, so a serializer can round-trip them when the declared type
 * is the base. Each form implements IMergeableEvent: a caller first asks CanMergeInto whether
 * another event targets the same folder and/or key set, and only then calls MergeInto, which folds
 * this event's keys into the other event. The casts in MergeInto depend on that check having
 * passed.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;

namespace TorveNor.Design.Report
{
    [DataContract]
    [KnownType(typeof (RefreshReportByFolderMessage))]
    [KnownType(typeof (RefreshReportByKeysMessage))]
    [KnownType(typeof (RefreshReportByFolderAndKeysMessage))]
    public abstract class RefreshReportMessage : IPlatformEvent
    {
        /// <summary>
        /// Shared identifier string for report-refresh events, held once on the base type rather
        /// than per instance.
        /// </summary>
        public static String ReportRefreshEventId = "ReportRefreshEvent";

        protected RefreshReportMessage()
        {
        }
    }

    [DataContract]
    public class RefreshReportByFolderMessage : RefreshReportMessage, IMergeableEvent
    {
        [DataMember]
        public string FolderId { get; set; }

        /// <summary>
        /// Mergeable only into another folder message with the same FolderId; string == also treats
        /// two null ids as equal.
        /// </summary>
        bool IMergeableEvent.CanMergeInto(IMergeableEvent ev)
        {
            var typedEvent = ev as RefreshReportByFolderMessage;
            return typedEvent != null && typedEvent.FolderId == this.FolderId;
        }

        /// <summary>
        /// Nothing is copied here: CanMergeInto already requires the target to carry the same
        /// FolderId, which is this type's only data member.
        /// </summary>
        void IMergeableEvent.MergeInto(IMergeableEvent ev)
        { }
    }

    [DataContract]
    public class RefreshReportByKeysMessage : RefreshReportMessage, IMergeableEvent
    {
        [DataMember]
        public string[] Keys { get; set; }

        bool IMergeableEvent.CanMergeInto(IMergeableEvent ev)
        {
            var typedEvent = ev as RefreshReportByKeysMessage;
            return typedEvent != null && ArrayUtilities.AreArraysEqual(typedEvent.Keys, Keys, false);
        }

        void IMergeableEvent.MergeInto(IMergeableEvent ev)
        {
            // The hard cast throws InvalidCastException for any other event type, so CanMergeInto
            // must approve ev first.
            var typedEvent = (RefreshReportByKeysMessage)ev;
            // Null arrays act as empty, and Union keeps the target's keys first and drops
            // duplicates, e.g. target {"a","b"} merged with {"b","c"} gives {"a","b","c"}.
            typedEvent.Keys = (typedEvent.Keys ?? new string[0]).Union(Keys ?? new string[0]).ToArray();
        }
    }

    [DataContract]
    public class RefreshReportByFolderAndKeysMessage : RefreshReportMessage, IMergeableEvent
    {
        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string[] Keys { get; set; }

        bool IMergeableEvent.CanMergeInto(IMergeableEvent ev)
        {
            var typedEvent = ev as RefreshReportByFolderAndKeysMessage;
            return typedEvent != null && typedEvent.FolderId == this.FolderId && ArrayUtilities.AreArraysEqual(typedEvent.Keys, Keys, false);
        }

        void IMergeableEvent.MergeInto(IMergeableEvent ev)
        {
            var typedEvent = (RefreshReportByFolderAndKeysMessage)ev;
            // Uses the same key union as the keys-only message; FolderId is left unchanged because
            // CanMergeInto required it to match.
            typedEvent.Keys = (typedEvent.Keys ?? new string[0]).Union(Keys ?? new string[0]).ToArray();
        }
    }
}
