/*
 * Adds two string members, ApplicationName and Count, on top of AbstractTileReturn for the tile
 * classes that derive from it. Each is both a data member and a WritableValue, and Count stays
 * text with no parsing or range check.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public abstract class AbstractMetroTileReturn
		: AbstractTileReturn
	{
		private string applicationName;
		[System.Runtime.Serialization.DataMemberAttribute]
		[WritableValue]
		public string ApplicationName
		{
			get
			{
				return this.applicationName;
			}

			set
			{
				this.applicationName = value;
			}
		}

		private string count;
		[System.Runtime.Serialization.DataMemberAttribute]
		[WritableValue]
		public string Count
		{
			get
			{
				return this.count;
			}

			set
			{
				this.count = value;
			}
		}
	}
}
