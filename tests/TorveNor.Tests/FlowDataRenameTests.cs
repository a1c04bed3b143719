using TorveNor.Design.Flow.Mapping.OutputImpl;
using Xunit;

namespace TorveNor.Tests
{
	public class FlowDataRenameTests
	{
		/// <summary>
		/// Renaming a flow variable, as the designer does through each step's output mappings,
		/// changes only the leading variable name of a mapped path, not the same letters further on.
		/// </summary>
		[Fact]
		public void RenamingFlowDataChangesOnlyTheLeadingName()
		{
			RenameOutputMapping rename = new RenameOutputMapping { DataName = "Order.OrderId" };
			rename.ChangeDataName("Order", "Sale");
			Assert.Equal("Sale.OrderId", rename.DataName);

			ChangeValueOutputMapping change = new ChangeValueOutputMapping { DataPath = "a.data" };
			change.ChangeDataName("a", "b");
			Assert.Equal("b.data", change.DataPath);
		}
	}
}
