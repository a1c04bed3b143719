/*
 * Maps one login session to the login_history table with caching turned off. It also defines
 * LoginUserInfo, a writable subset of the same fields. Each LoginHistory property passes straight
 * through to a private field, and the ORM attribute on that field names its column. After a new
 * record with an instance id is saved on the control instance, AfterSave moves that instance's
 * LastLoginDate forward.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ServerManagement;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [DataContract]
    [ORMEntity("login_history", CachePolicy = ORMCachePolicy.DoNotCache)]
    public class LoginHistory: BaseORMEntity
    {
        [DataMember]
        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// This is the primary key, stored in the "id" column.
        /// </summary>
        [ORMPrimaryKeyField("id")]
        private string id;

        [DataMember]
        public string AccountId
        {
            get
            {
                return this.accountId;
            }

            set
            {
                this.accountId = value;
            }
        }

        /// <summary>
        /// Unlike the other fields, accountId is stored through KeyFieldConverter.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private String accountId;

        [DataMember]
        public DateTime LoginDate
        {
            get
            {
                return this.loginDate;
            }

            set
            {
                this.loginDate = value;
            }
        }

        [ORMField]
        private DateTime loginDate;

        /// <summary>
        /// Nullable, so a record saved without a logout time keeps null here.
        /// </summary>
        [DataMember]
        public DateTime? LogoutDate
        {
            get
            {
                return this.logoutDate;
            }

            set
            {
                this.logoutDate = value;
            }
        }

        [ORMField]
        private DateTime? logoutDate;

        [DataMember]
        public String AccountEmailAddress
        {
            get
            {
                return this.accountEmailAddress;
            }

            set
            {
                this.accountEmailAddress = value;
            }
        }

        [ORMField]
        private String accountEmailAddress;

        [DataMember]
        public String SessionId
        {
            get
            {
                return this.sessionId;
            }

            set
            {
                this.sessionId = value;
            }
        }

        [ORMField]
        private String sessionId;

        [DataMember]
        public String AccountUserIdentifier
        {
            get
            {
                return this.accountUserIdentifier;
            }

            set
            {
                this.accountUserIdentifier = value;
            }
        }

        [ORMField]
        private string accountUserIdentifier;

        [DataMember]
        public String InstanceId
        {
            get
            {
                return this.instanceId;
            }

            set
            {
                this.instanceId = value;
            }
        }

        [ORMField]
        private string instanceId;

        [DataMember]
        public String IPAddress
        {
            get
            {
                return this.ipAddress;
            }

            set
            {
                this.ipAddress = value;
            }
        }

        [ORMField]
        private string ipAddress;

        /// <summary>
        /// The instance update needs three conditions: the record is new, InstanceId is non-empty
        /// and the current instance is the control one. Saving an existing record again does not
        /// touch the instance.
        /// </summary>
        public override void AfterSave()
        {
            if (this.IsNew() && !string.IsNullOrEmpty(this.InstanceId) && InstanceService.CurrentInstanceIsControl())
            {
                var instance = InstanceData.GetByFolderID(this.InstanceId);

                // The date only moves forward. If the stored value is 10:00, a 09:00 login leaves
                // it and an 11:00 login replaces it. A null stored value is always replaced.
                if (instance.LastLoginDate == null || instance.LastLoginDate < this.LoginDate) {
                    instance.LastLoginDate = this.LoginDate;
                    instance.Store();
                }
            }
            // The base hook runs last, after any instance update and whether or not that branch
            // ran.
            base.AfterSave();
        }
    }

    /// <summary>
    /// This is the value handed to login flows as their single input. It carries the login fields
    /// but not Id, LogoutDate or SessionId.
    /// </summary>
    [Design.ConfigurationStorage.Attributes.Writable]
    public class LoginUserInfo
    {
        [Design.ConfigurationStorage.Attributes.WritableValue]
        public String AccountId { get; set; }

        [Design.ConfigurationStorage.Attributes.WritableValue]
        public DateTime LoginDate { get; set; }

        [Design.ConfigurationStorage.Attributes.WritableValue]
        public String AccountEmailAddress { get; set; }

        [Design.ConfigurationStorage.Attributes.WritableValue]
        public String AccountUserIdentifier { get; set; }
        
        [Design.ConfigurationStorage.Attributes.WritableValue]
        public String InstanceId { get; set; }
        
        [Design.ConfigurationStorage.Attributes.WritableValue]
        public String IPAddress { get; set; }
    }
}
