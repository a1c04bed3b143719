/*
 * Produces a single matrix dimension that spans every incoming row, with no grouping by field.
 * ProcessDimension returns one data-selection entry over all rows. It can add a total summary and
 * a percent-of-total summary after it, and DimensionName supplies the label for all of them.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using System.Data;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public class AllDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "All Dimension";
        /// <summary>
        /// Label used for every entry ProcessDimension emits. The name-taking constructor writes it
        /// directly, so DimensionTitle is not updated there, unlike the DimensionName setter.
        /// </summary>
        private string dimensionName = "All Dimension";

        public AllDimension()
        {
            this.DimensionTypeName = DefaultDimensionName;
        }

        public AllDimension(string dimensionName) : this()
        {
            this.dimensionName = dimensionName;
        }

        [DataMember]
        [PropertyClassification(0, "Title", new string[] { "Edit" })]
        public string DimensionName
        {
            get
            {
                return this.dimensionName;
            }
            set
            {
                if (this.dimensionName != value)
                {
                    this.dimensionName = value;
                    // Keeps the displayed title in step with the name whenever the name actually
                    // changes.
                    this.DimensionTitle = dimensionName;
                    OnPropertyChanged("DimensionName");
                }
            }
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            List<DataDimension> dims = new List<DataDimension>();

            dims.Add(new DataDimension(this.Id, this.dimensionName, fromRows, dataParent, this, null, DataDimensionType.DataSelection, null, IsHidden));
            if (TotalDimension)
                dims.Add(new DataDimension(this.Id, GetTotalFieldName(this.dimensionName), fromRows, dataParent, null, null, DataDimensionType.Summary, null));

            if (ComputePercentageDimension)
                dims.Add(new DataDimension(this.Id, GetPercentFieldName(this.dimensionName), fromRows, dataParent, null, DimensionPercentCalculator.GetInstance(PercentCalculationType.Total), DataDimensionType.Summary, this.PercentFormatString, IsHidden));

            return dims;
        }

        public override string[] GetResultSetFields()
        {
            // Returns null rather than an empty array; this dimension reads no row field.
            return null;
        }
    }
}
