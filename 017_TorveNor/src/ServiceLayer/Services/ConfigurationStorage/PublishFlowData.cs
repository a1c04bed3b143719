using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Form model for publishing a flow to the workflow catalog: the item name, the catalog folder
    /// it goes in and whether it shows on mobile.
    /// </summary>
    [DataContract]
    public class PublishFlowData
    {
        private string[] serviceCatalogNames;

        [DataMember]
        [EmptyStringRule]
        [PropertyClassification(0, "Name", new string[] { "Publish Flow" })]
        public string Name { get; set; }

        [DataMember]
        [PropertyClassification(1, "Catalog", new string[] { "Publish Flow" })]
        [SelectStringEditor("ServiceCatalogNames", SelectStringEditorType.DropdownList, true)]
        public string ServiceCatalogName { get; set; }

        [DataMember]
        [PropertyClassification(2, "Show On Mobile", new string[] { "Publish Flow" })]
        public bool ShowOnMobile { get; set; }

        /// <summary>
        /// The names of the folders of the workflow catalog, read once per form.
        /// </summary>
        [PropertyHidden]
        public string[] ServiceCatalogNames
        {
            get
            {
                if (serviceCatalogNames == null)
                    serviceCatalogNames = Folder.Folder.GetEntitiesInFolder<Folder.Folder>("SERVICE CATALOG FOLDER").Select(f => f.EntityName).ToArray();
                return serviceCatalogNames;
            }
            set { serviceCatalogNames = value; }
        }
    }
}
