/*
 * Stores a two-factor token for an email address as a logically deletable ORM entity.
 * EncryptedToken is kept exactly as assigned, and this class does no encryption itself.
 */
using TorveNor.Data.ORMapper;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class TwoFactorAuthenticationToken : BaseORMEntityWithLogicalDelete
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        public string Id { get; set; }

        [WritableValue]
        [ORMField]
        public string ForEmailAddress { get; set; }

        [WritableValue]
        [ORMField]
        public string EncryptedToken { get; set; }

        [WritableValue]
        [ORMField]
        public virtual DateTime CreatedOn
        {
            get { return this.createdOn; }
            set { this.createdOn = value; }
        }
        /// <summary>
        /// Until it is set, CreatedOn holds zero ticks marked as UTC, the earliest DateTime value.
        /// </summary>
        private DateTime createdOn = new DateTime(0, DateTimeKind.Utc);
    }
}
