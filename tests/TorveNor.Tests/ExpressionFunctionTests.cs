using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using Xunit;

namespace TorveNor.Tests
{
	public class ExpressionFunctionTests
	{
		/// <summary>
		/// The median of an even count of values is the mean of the two middle ones; of an odd
		/// count, the middle one.
		/// </summary>
		[Fact]
		public void TheMedianOfAnEvenCountAveragesTheTwoMiddleValues()
		{
			Assert.Equal(2.5, new TelvaVan("median(4, 1, 3, 2)").Evaluate());
			Assert.Equal(2.0, new TelvaVan("median(3, 1, 2)").Evaluate());
		}
	}
}
