using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using Xunit;

namespace TorveNor.Tests
{
	public class DefinedDataContextTests
	{
		/// <summary>
		/// A list item that is a dynamic object is edited in its own context, and saving that
		/// context puts the object back in the list.
		/// </summary>
		[Fact]
		public void SavingADynamicListItemContextKeepsTheItem()
		{
			DynamicObject order = new DynamicObject { Type = new DecisionsDefinedType { DefinitionId = "Sales.Order" } };
			DefinedDataContextProvider provider = new DefinedDataContextProvider(new AbstractDefinedData[] { new DefinedData("Data", "Orders", typeof(DynamicObject), true, new[] { order }) });
			string[] path = { "Data", "Orders" };

			Assert.IsType<DynamicObjectContextProvider>(provider.CreateContextForProperty(path, 0));
			provider.EditComplete(EditCompleteType.Saved, path, 0);

			Assert.Same(order, provider.GetValue(path, 0));
		}
	}
}
