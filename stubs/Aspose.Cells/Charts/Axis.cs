// Stand-in for Aspose.Cells (not served): a value axis of a chart; no bound set means automatic.
namespace Aspose.Cells.Charts
{
	public class Axis
	{
		internal double? Minimum;
		internal double? Maximum;

		public double MinValue
		{
			get { return Minimum ?? 0; }
			set { Minimum = value; }
		}

		public double MaxValue
		{
			get { return Maximum ?? 0; }
			set { Maximum = value; }
		}
	}
}
