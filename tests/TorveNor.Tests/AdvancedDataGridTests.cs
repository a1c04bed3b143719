using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;
using Xunit;

namespace TorveNor.Tests
{
	public class AdvancedDataGridTests
	{
		/// <summary>
		/// Asking for a row's validation issues, as the grid does while the row is still being
		/// edited, leaves the row in the grid as it was.
		/// </summary>
		[Fact]
		public void CheckingARowDoesNotSaveIt()
		{
			SilverAdvancedDataGrid grid = new SilverAdvancedDataGrid();
			GridRow row = new GridRow { Name = "Anna" };
			grid.SetServerStateData(new Dictionary<string, object> { { grid.ComponentId.ToString(), new[] { new DataPair("row1", row) } } });
			AdvancedDataGridDataSource source = new AdvancedDataGridDataSource { Component = grid };

			Assert.Empty(source.GetValidationIssues("row1", new DataPair[0]));
			Assert.Same(row, grid.GetData()[0].OutputValue);
		}

		[Writable]
		public class GridRow
		{
			[WritableValue]
			public string Name { get; set; }
		}
	}
}
