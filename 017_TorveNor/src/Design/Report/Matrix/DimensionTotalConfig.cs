using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// The settings of a dimension's total entry, as edited in the designer; they are kept on the
    /// dimension itself.
    /// </summary>
    public class DimensionTotalConfig
    {
        private readonly AbstractDimension dimension;

        public DimensionTotalConfig(AbstractDimension dimension)
        {
            this.dimension = dimension;
        }

        [PropertyClassification(0, "Total Title", new string[] { "Total" })]
        public string TotalTitle
        {
            get { return this.dimension.TotalTitle; }
            set { this.dimension.TotalTitle = value; }
        }
    }
}
