using TorveNor.Data.ORMapper;
using System;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    /// <summary>
    /// Page entity on the other side of StaffTestEntity's many-to-many relationship.
    /// </summary>
    [ORMEntity]
    public class PageTestEntity : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private String pageId;

        public String PageId
        {
            get { return this.pageId; }
            set { this.pageId = value; }
        }

        [ORMField]
        private String title;

        public String Title
        {
            get { return this.title; }
            set { this.title = value; }
        }
    }
}
