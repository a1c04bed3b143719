/*
 * Adds to each ElementRegistration an extension record that carries a single action category name.
 * The record is marked for ORM persistence, export and writing, and it is flagged as not
 * user-settable.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.ToolboxFilter
{
    [Writable]
    [ORMEntity]
    [Exportable]
    [ExtensionForType(typeof(ServiceLayer.Services.ConfigurationStorage.ElementRegistration))]
    public class FlowCategoryExtensionData : AbstractEntityExtensionData
    {
        public override bool IsUserSettable => false;

        /// <summary>
        /// This is the only persisted value. Both ORMField and WritableValue sit on the backing
        /// field rather than on the property.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string categoryName;

        [PropertyClassification("Action Category")]
        public string CategoryName
        {
            get { return this.categoryName; }
            set { this.categoryName = value; }
        }
    }
}
