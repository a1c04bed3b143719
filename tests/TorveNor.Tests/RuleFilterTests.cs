using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using Xunit;

namespace TorveNor.Tests
{
	public class RuleFilterTests
	{
		/// <summary>
		/// A truth table search that matches no row shows a placeholder row with the result columns
		/// but none of the first row's result values.
		/// </summary>
		[Fact]
		public void ASearchWithoutMatchShowsAnEmptyPlaceholderRow()
		{
			RuleStepDisplayData[] table =
			{
				new RuleStepDisplayData { Id = "root", ValueInfo = "" },
				new RuleStepDisplayData { Id = "group", ParentGroupId = "root", ValueInfo = "" },
				new RuleStepDisplayData { Id = "row", ParentGroupId = "group", StepResults = new[] { new RuleOutputDisplayData { DisplayName = "Result", Value = "Approved" } } },
				new RuleStepDisplayData { Id = "cell", ParentGroupId = "row", ValueInfo = "10" }
			};
			RuleStepDisplayData[] shown = RuleFilterHelper.ApplyFilter(table, new DisplayFilter { TruthTableSearch = new TruthTableSearch { SearchText = "nothing" } });
			RuleOutputDisplayData result = shown.Single(s => s.Id == "EMPTY_ROW").StepResults.Single();
			Assert.Equal("Result", result.DisplayName);
			Assert.Null(result.Value);
		}
	}
}
