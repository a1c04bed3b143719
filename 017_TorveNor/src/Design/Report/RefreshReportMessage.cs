/*
 * Defines data-contract refresh-report events that target a folder, a set of keys, or both, and
 * that can merge into a pending event of the same kind. CanMergeInto accepts only an event of the
 * same class with an equal folder id and a key set that AreArraysEqual judges equal. MergeInto
 * then writes the union of both key lists into the other event.
 */
using System.Linq;
using System.Runtime.Serialization;

using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// KnownType lets the data contract serializer recognise the three subclasses wherever a
    /// RefreshReportMessage is expected.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RefreshReportByFolderMessage))]
    [KnownType(typeof(RefreshReportByKeysMessage))]
    [KnownType(typeof(RefreshReportByFolderAndKeysMessage))]
    public abstract class RefreshReportMessage : IPlatformEvent
    {
        protected RefreshReportMessage()
        {

        }

        public static string ReportRefreshEventId = "ReportRefreshEvent";
    }

    [DataContract]
    public class RefreshReportByFolderMessage : RefreshReportMessage, IMergeableEvent
    {

        [DataMember]
        public string FolderId
        {
            get;
            set;
        }



        #region IMergableEvent Members

        bool IMergeableEvent.CanMergeInto(IMergeableEvent ev)
        {
            RefreshReportByFolderMessage message = ev as RefreshReportByFolderMessage;
            return message != null && message.FolderId == this.FolderId;
        }

        /// <summary>
        /// The folder id is the only payload, and CanMergeInto already required it to match, so the
        /// target needs no change.
        /// </summary>
        void IMergeableEvent.MergeInto(IMergeableEvent ev)
        {
            //Do nothing.
        }

        #endregion
    }

    [DataContract]
    public class RefreshReportByKeysMessage : RefreshReportMessage, IMergeableEvent
    {

        [DataMember]
        public string[] Keys
        {
            get;
            set;
        }

        #region IMergableEvent Members

        bool IMergeableEvent.CanMergeInto(IMergeableEvent ev)
        {
            RefreshReportByKeysMessage message = ev as RefreshReportByKeysMessage;
            return message != null && message.Keys.AreArraysEqual(Keys, false);
        }

        /// <summary>
        /// Null key lists count as empty; for example, target keys {a, b} merged with this event's
        /// {b, c} leave the target with {a, b, c}, since Union removes duplicates.
        /// </summary>
        void IMergeableEvent.MergeInto(IMergeableEvent ev)
        {
            ((RefreshReportByKeysMessage)ev).Keys = (((RefreshReportByKeysMessage)ev).Keys ?? new string[0])
                .Union(Keys ?? new string[0]).ToArray();
        }

        #endregion
    }

    [DataContract]
    public class RefreshReportByFolderAndKeysMessage : RefreshReportMessage, IMergeableEvent
    {

        [DataMember]
        public string FolderId
        {
            get;
            set;
        }

        [DataMember]
        public string[] Keys
        {
            get;
            set;
        }

        #region IMergableEvent Members

        bool IMergeableEvent.CanMergeInto(IMergeableEvent ev)
        {
            RefreshReportByFolderAndKeysMessage message = ev as RefreshReportByFolderAndKeysMessage;
            return message != null && message.FolderId == this.FolderId
                && message.Keys.AreArraysEqual(Keys, false);
        }

        void IMergeableEvent.MergeInto(IMergeableEvent ev)
        {
            ((RefreshReportByFolderAndKeysMessage)ev).Keys = (((RefreshReportByFolderAndKeysMessage)ev).Keys ?? new string[0])
                .Union(Keys ?? new string[0]).ToArray();
        }

        #endregion
    }
}
