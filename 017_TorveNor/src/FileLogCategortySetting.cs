/*
 * Log category setting that redeclares the own-file flag so the editor shows it, where the base
 * marks it hidden.
 */
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor
{
    [DataContract]
    public class FileLogCategortySetting : LogCategorySetting
    { 
        [DataMember]
        [PropertyClassification("Log To Own File", 1)]
		public bool LogToOwnFileName { get; set; }
    };     
}
