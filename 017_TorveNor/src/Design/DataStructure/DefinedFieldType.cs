/*
 * Field kinds a defined data type member can use. Text is the default value (0).
 */
using System;
using System.Xml.Serialization;


using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using System.ComponentModel;

namespace TorveNor.Design.DataStructure
{
    public enum DefinedFieldType
    {
        /// <summary>
        /// Only Text carries a Description, which gives it the display name String.
        /// </summary>
        [Description("String")]
        Text, 
        LongText, 
        RichText,
        StringList,
        SimpleLookupList,
        Password,
        Logical, 
        IntNumber, 
        DecimalNumber, 
        DateTime,
        Other
    }
}
