/*
 * Serializable snapshot of a data converter, copying its name and the full names of its source and
 * target types as strings, so the converter can be described without sending the converter object
 * itself.
 */
using System.Runtime.Serialization;

using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.SelectValue
{
    [DataContract]
    public class ConverterDto
    {
        public ConverterDto()
        {
        }

        public ConverterDto(IDataConverter converter)
        {
            Name = converter.Name;
            FromType = converter.FromType.FullName;
            ToType = converter.ToType.FullName;
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string FromType { get; set; }
        [DataMember]
        public string ToType { get; set; }
    }
}
