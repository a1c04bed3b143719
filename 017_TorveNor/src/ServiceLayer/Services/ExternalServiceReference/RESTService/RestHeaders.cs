/*
 * Stores one REST header mapping as an ORM entity, pairing the HTTP header key with the name of
 * the flow step variable that supplies its value. The class is marked Obsolete, and
 * EmptyStringRule applies to both the key and the name.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    [ORMEntity, DataContract]
    [Obsolete]
    [Writable]
    [Exportable]
    [ValidationRules]
    public class RestHeaders : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string restHeaderId;

        [DataMember]
        [PropertyHidden]
        public string RestHeaderId
        {
            get
            {
                return restHeaderId;
            }
            set
            {
                this.restHeaderId = value;
            }
        }
		
        [ORMField]
        [WritableValue]
        private string headerKey;

        [DataMember]        
        [EmptyStringRule]
        [PropertyClassification(new string[] { "Rest Header" }, "Rest Header Key", 0)]
        public string HeaderKey
        {
            get
            {
                return headerKey;
            }
            set
            {
                this.headerKey = value;
            }
        }
        [ORMField]
        [WritableValue]
        private string name;

        [DataMember]
        [EmptyStringRule]
        [PropertyClassification(new string[] { "Rest Header" }, "Flow Step Variable Name", 1)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Falls back to "Rest Header" when the name is null or whitespace; otherwise it shows the
        /// name followed by "[Rest Header]".
        /// </summary>
        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(name) ? "Rest Header" : $"{name} [Rest Header]";
        }
    }

}
