using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A value list: a user-defined enum, generated as code from its values.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class EnumDataType : AbstractDataType
    {
        [WritableValue]
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] enumValues;

        [DataMember]
        [PropertyClassification(2, "Values", "Type")]
        public string[] EnumValues
        {
            get { return enumValues; }
            set { enumValues = value; }
        }

        /// <summary>
        /// The values as EnumValue objects, read from and written to EnumValues.
        /// </summary>
        public EnumValue[] Values
        {
            get { return enumValues == null ? null : enumValues.Select(v => new EnumValue { ValueName = v }).ToArray(); }
            set { enumValues = value == null ? null : value.Select(v => v.ValueName).ToArray(); }
        }

        /// <summary>
        /// A copy with the same values under newFullName in newFolderId.
        /// </summary>
        public EnumDataType CreateCopy(string newFullName, string newFolderId, Dictionary<string, string> newTypeNames)
        {
            EnumDataType copy = WritableHelper.Clone(this, false);
            int dot = newFullName.LastIndexOf('.');
            copy.DataTypeNameSpace = dot < 0 ? null : newFullName.Substring(0, dot);
            copy.DataTypeName = dot < 0 ? newFullName : newFullName.Substring(dot + 1);
            copy.DataTypeFullName = newFullName;
            copy.EntityFolderID = newFolderId;
            copy.EnumValues = enumValues == null ? null : (string[])enumValues.Clone();
            return copy;
        }
    }
}
