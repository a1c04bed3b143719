using System.Globalization;
using TorveNor.Utilities.Data;
using Xunit;

namespace TorveNor.Tests
{
	public class ExcelNumberFormatTests
	{
		/// <summary>
		/// The general format of an exported integer column has no decimal part; a floating-point
		/// column keeps its nine decimals.
		/// </summary>
		[Fact]
		public void AnIntegerColumnIsFormattedWithoutADecimalPart()
		{
			Assert.Equal("#,#########0;-#,#########0", ExcelUtility.GetExcelNumberFormatString(NumberFormat.General, CultureInfo.InvariantCulture, typeof(int)));
			Assert.Equal("#,0.000000000;-#,0.000000000", ExcelUtility.GetExcelNumberFormatString(NumberFormat.General, CultureInfo.InvariantCulture, typeof(double)));
		}
	}
}
