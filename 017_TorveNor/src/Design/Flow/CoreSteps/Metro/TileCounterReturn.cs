/*
 * Tile return holding one string, CounterName, beside whatever AbstractTileReturn holds. It
 * extends AbstractTileReturn directly rather than AbstractMetroTileReturn, so it has no
 * ApplicationName or Count.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileCounterReturn : AbstractTileReturn
	{
		private string counterName;
		[System.Runtime.Serialization.DataMemberAttribute]
		[WritableValue]
		public string CounterName
		{
			get
			{
				return this.counterName;
			}

			set
			{
				this.counterName = value;
			}
		}
	}
}
