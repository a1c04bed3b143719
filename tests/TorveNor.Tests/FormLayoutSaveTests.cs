/*
 * Round-trips a horizontal split panel through the object graph serializer and checks that its one
 * child keeps panel index 2 and its vertical panel keeps InitialPercent 30.
 */
using TorveNor.Design.ConfigurationStorage;
using Welnotec.Designers.Forms.Containers;
using Xunit;

namespace TorveNor.Tests
{
	public class FormLayoutSaveTests
	{
		/// <summary>
		/// A split panel's content is stored under its panel and read back there.
		/// </summary>
		[Fact]
		public void ASplitPanelKeepsItsContentThroughSaveAndRead()
		{
			SilverSplitPanelHorizontal panel = new SilverSplitPanelHorizontal();
			panel.Children.Add(new SilverSplitPanelChildInfo(2, new SilverSplitPanelVertical { InitialPercent = 30 }));

			SilverSplitPanelHorizontal copy = ObjectGraphSerializer.Deserialize<SilverSplitPanelHorizontal>(ObjectGraphSerializer.Serialize(panel));

			SilverSplitPanelChildInfo child = Assert.Single(copy.Children);
			Assert.Equal(2, child.PanelIndex);
			Assert.Equal(30, Assert.IsType<SilverSplitPanelVertical>(child.Child).InitialPercent);
		}
	}
}
