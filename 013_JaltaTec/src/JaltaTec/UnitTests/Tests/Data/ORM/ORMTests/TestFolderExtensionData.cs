/*
 * Extension data tied to Folder through ExtensionForType, carrying one ORM-mapped name field
 * behind a plain read/write property.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    [ExtensionForType(typeof(Folder))]
    public class TestFolderExtensionData : AbstractEntityExtensionData
    {
        [ORMField]
        private String name;

        /// <summary>
        /// Returns false unconditionally, whatever value the name field holds.
        /// </summary>
        public override bool IsUserSettable
        {
            get { return false; }
        }

        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
    }
}
