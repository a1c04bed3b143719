using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// A data description sent to the designer together with the value the data has in the
    /// current sample data, as display text. Values of password constants are masked.
    /// </summary>
    [DataContract]
    public class DataDescriptionWithValue
    {
        public DataDescriptionWithValue()
        {
        }

        public DataDescriptionWithValue(DataDescription dataDescription, object value)
        {
            DataDescription = dataDescription;
            Name = dataDescription?.Name;
            HasValue = value != null;
            ValueText = value == null ? null
                : FlowConstant.HasPasswordConstant(dataDescription?.Name) ? SelectValueHelper.MASKED_VALUE
                : ResolveDataUtility.GetValueTextPresentation(value);
        }

        [DataMember]
        public DataDescription DataDescription { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>Whether the sample data holds a non-null value for this data.</summary>
        [DataMember]
        public bool HasValue { get; set; }

        /// <summary>The value as text, or null when there is none or it cannot be shown as text.</summary>
        [DataMember]
        public string ValueText { get; set; }

        /// <summary>The description with its value found by name (ignoring case) in <paramref name="data"/>.</summary>
        public static DataDescriptionWithValue Create(DataDescription dataDescription, DataPair[] data)
        {
            object value = null;
            if (dataDescription?.Name != null && data != null && data.Length > 0)
            {
                DataPair pair = data.FirstOrDefault(dp => dp?.Name == dataDescription.Name)
                    ?? data.FirstOrDefault(dp => dp?.Name != null && string.Equals(dp.Name, dataDescription.Name, System.StringComparison.OrdinalIgnoreCase));
                value = pair?.OutputValue;
            }
            return new DataDescriptionWithValue(dataDescription, value);
        }

        public static DataDescriptionWithValue[] Create(IEnumerable<DataDescription> dataDescriptions, DataPair[] data)
        {
            return (dataDescriptions ?? Enumerable.Empty<DataDescription>()).Select(dd => Create(dd, data)).ToArray();
        }

        public override string ToString()
        {
            return HasValue ? $"{Name} = {ValueText}" : Name;
        }
    }
}
