using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.Dummy_Data
{
    [DataContract]
    public partial class DummyEntity : AbstractFolderEntity
    {
        /// <summary>
        /// Identifier value. Unlike the other dummies, it is not marked as the ORM primary key
        /// here.
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// The three fields share classification index 0 under "Details", so they are grouped
        /// together in the property grid.
        /// </summary>
        [DataMember]
        [PropertyClassification(0, "Details")]
        public string ShortName { get; set; }
        [DataMember]
        [PropertyClassification(0, "Details")]
        public string Description { get; set; }
        [DataMember]
        [PropertyClassification(0, "Details")]
        public string Password { get; set; }
       
       
    }
}
