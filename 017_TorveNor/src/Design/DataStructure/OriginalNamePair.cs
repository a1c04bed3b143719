/*
 * Pairs a data structure property name with an output name override; both are kept as
 * data-contract and writable values.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    [Writable]
    public class OriginalNamePair
    {
        [DataMember]
        [WritableValue]
        [PropertyClassification(0, "Property Name", new[] { "[Settings]" })]
        public string PropertyName { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(1, "Output Name", new[] { "[Settings]" })]
        public string OriginalName { get; set; }

        /// <summary>
        /// Null parts print as "(null)", for example "Amount -&gt; (null)".
        /// </summary>
        public override string ToString()
        {
            return (PropertyName ?? "(null)") + " -> " + (OriginalName ?? "(null)");
        }
    }
}
