/*
 * ORM-persisted record with a string primary key, a check name and a date-time. Each property only
 * reads or writes its backing field, with no validation or defaults.
 */
using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.DataStructure
{
    [ORMEntity]
    public class ChecksPerformed : BaseORMEntity
    {
        [ORMPrimaryKeyField()]
        private string id;
        [ORMField]
        private string checkName;
        /// <summary>
        /// The value is stored as given; nothing here sets or converts its DateTimeKind.
        /// </summary>
        [ORMField]
        private DateTime checkDateTime;

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                this.id = value;
            }
        }

        public string CheckName
        {
            get
            {
                return checkName;
            }
            set
            {
                this.checkName = value;
            }
        }

        public DateTime CheckDateTime
        {
            get
            {
                return checkDateTime;
            }
            set
            {
                this.checkDateTime = value;
            }
        }
    }
}
