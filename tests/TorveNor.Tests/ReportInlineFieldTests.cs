using TorveNor.Design.Report.Service.Utils;
using Xunit;

namespace TorveNor.Tests
{
	public class ReportInlineFieldTests
	{
		/// <summary>
		/// A report link value whose address part is empty shows its text.
		/// </summary>
		[Fact]
		public void AReportLinkWithoutAnAddressShowsItsText()
		{
			Assert.Contains(">Details</a>", ReportHelper.GetInlineFieldText("|^|Details", 1, null));
		}
	}
}
