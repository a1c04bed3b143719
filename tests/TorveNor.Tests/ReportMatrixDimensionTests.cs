using System;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.Matrix.Dimensions;
using Xunit;

namespace TorveNor.Tests
{
	public class ReportMatrixDimensionTests
	{
		/// <summary>
		/// With a -7 days and a +7 days summary, a row dated 3 days ahead falls in the +7 days bucket,
		/// not in the -7 days one.
		/// </summary>
		[Fact]
		public void AFutureRowFallsInTheAfterBucketNextToABeforeBucket()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Due", typeof(DateTime));
			DataRow row = table.Rows.Add(DateTime.Now.Date.AddDays(3));
			AgingDimension dimension = new AgingDimension { FieldName = "Due" };
			dimension.AgingSummaries = new[] {
				new AgingSummary { Direction = AgingSummaryDirection.InPast, TimeOffset = TimeSpan.FromDays(7), Label = "Before" },
				new AgingSummary { Direction = AgingSummaryDirection.InFuture, TimeOffset = TimeSpan.FromDays(7), Label = "After" } };

			Assert.Equal(new[] { row }, dimension.ProcessDimension(null, new[] { row }).Single(d => d.Name == "After").Rows);
		}
	}
}
