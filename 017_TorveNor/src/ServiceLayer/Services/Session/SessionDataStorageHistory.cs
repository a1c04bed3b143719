/*
 * Stores archived copies of sessions in entity_account_session_history. The class inherits every
 * session column and adds archive and logical-delete fields. AfterSave is overridden with an empty
 * body, so saving a copy skips the base license purge and creates no further history.
 */
namespace TorveNor.ServiceLayer.Services.Session
{
    using System;
    using System.Data.Common;

    using TorveNor;
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;

    [ORMEntity("entity_account_session_history")]
    public class SessionDataStorageHistory : SessionDataStorage, IArchivedEntity, ILogicalDeleteEntity
    {
        public SessionDataStorageHistory() { }

        /// <summary>
        /// CreatedDate and LastUpdateDate are not copied: CreatedDate gets its initializer value at
        /// copy time. Assigning SessionSource decodes the original's context and serializes it
        /// again into this copy's own bytes.
        /// </summary>
        public SessionDataStorageHistory(SessionDataStorage sessionDataStorage)
        {
            this.AccountId = sessionDataStorage.AccountId;
            this.AdditionalData = sessionDataStorage.AdditionalData;
            this.ExpireDate = sessionDataStorage.ExpireDate;
            this.IpAddress = sessionDataStorage.IpAddress;
            this.MachineName = sessionDataStorage.MachineName;
            this.NoTimeTranslate = sessionDataStorage.NoTimeTranslate;
            this.Os = sessionDataStorage.Os;
            this.SessionId = sessionDataStorage.SessionId;
            this.Server = sessionDataStorage.Server;
            this.SessionSource = sessionDataStorage.SessionSource;
        }

        [ORMField]
        public bool Archived { get; set; }

        [ORMField]
        public string ArchivedBy { get; set; }

        [ORMField]
        public DateTime ArchivedDate { get; set; }

        [ORMField]
        public bool Deleted { get; set; }

        [ORMField]
        public string DeletedBy { get; set; }

        [ORMField]
        public DateTime DeletedOn { get; set; }

        /// <summary>
        /// Undeleting a history record triggers no extra work.
        /// </summary>
        public void AfterUndelete() { }

        public override void AfterSave() { }
    }
}
