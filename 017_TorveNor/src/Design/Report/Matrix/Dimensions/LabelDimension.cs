/*
 * Supplies a single caption entry to a matrix axis and passes the calculation down from the level
 * above it; since no field is read, the result set is asked for nothing.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// A fixed caption on the axis: one entry named by Label holding every incoming row. It groups
    /// by no field.
    /// </summary>
    [DataContract]
    [Writable]
    public class LabelDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "Label";

        [WritableValue]
        private string label = "Label";

        public LabelDimension()
        {
            this.DimensionTypeName = DefaultDimensionName;
        }

        [DataMember]
        [PropertyClassification(0, "Label", new string[] { "Edit" })]
        public string Label
        {
            get { return this.label; }
            set
            {
                this.label = value;
                OnPropertyChanged("Label");
            }
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            // A null row array becomes empty, so the caption entry still appears, holding no rows.
            DataRow[] rows = fromRows ?? new DataRow[0];
            // The entry takes the parent's calculator, so values under the caption are computed as
            // they are one level up; with no parent it has none.
            return new List<DataDimension>
            {
                new DataDimension(this.Id, this.Label, rows, dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden)
            };
        }

        public override string[] GetResultSetFields()
        {
            // No field is read, so nothing needs to be fetched for this dimension.
            return new string[0];
        }
    }
}
