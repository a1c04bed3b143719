using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// The settings of a dimension's percentage entry, as edited in the designer; they are kept on
    /// the dimension itself.
    /// </summary>
    public class DimensionPercentConfig
    {
        private readonly AbstractDimension dimension;

        public DimensionPercentConfig(AbstractDimension dimension)
        {
            this.dimension = dimension;
        }

        [PropertyClassification(0, "Calculation", new string[] { "Percentage" })]
        public PercentCalculationType PercentCalculationType
        {
            get { return this.dimension.PercentCalculationType; }
            set { this.dimension.PercentCalculationType = value; }
        }

        [PropertyClassification(1, "Format", new string[] { "Percentage" })]
        public string PercentFormatString
        {
            get { return this.dimension.PercentFormatString; }
            set { this.dimension.PercentFormatString = value; }
        }
    }
}
