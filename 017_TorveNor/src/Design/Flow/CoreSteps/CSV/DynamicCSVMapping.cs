/*
 * A plain record that ties a CSV column number to a target field, its ImportCSVType, its default
 * text and its date parse mask, with every value marked for storage; Initialize registers the type
 * with TypeUtilities.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.CSV
{
    [Serializable]
    [Writable]
    public class DynamicCSVMapping : IInitializable
    {
        [WritableValue]
        public int ColumnNumber { get; set; }

        [WritableValue]
        public string FieldName { get; set; }

        [WritableValue]
        public ImportCSVType FieldType { get; set; }

        [WritableValue]
        public string DefaultValue { get; set; }

        [WritableValue]
        public string DateParseMask { get; set; }

        public void Initialize()
        {
            TypeUtilities.RegisterNativeType(typeof(DynamicCSVMapping), false, false);
        }

        public override string ToString()
        {
            // Column 2 with field "Price" gives "2 => Price".
            return string.Format("{0} => {1}", ColumnNumber, FieldName);
        }
    }
}
