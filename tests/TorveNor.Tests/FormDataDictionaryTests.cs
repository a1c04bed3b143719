using TorveNor.Utilities.Data;
using Xunit;

namespace TorveNor.Tests
{
	public class FormDataDictionaryTests
	{
		/// <summary>
		/// A dotted key that was stored flat, for want of its parent, is removed; one that is not
		/// there is not reported removed and is not added.
		/// </summary>
		[Fact]
		public void ADottedKeyWithoutItsParentIsRemovedWhole()
		{
			FormDataDictionary data = new FormDataDictionary();
			data["order.total"] = 5;

			Assert.True(data.Remove("order.total"));
			Assert.False(data.ContainsKey("order.total"));
			Assert.False(data.Remove("order.count"));
			Assert.Empty(data);
		}
	}
}
