/*
 * Two tile shapes that both extend AbstractMetroTileReturn: TileSquareImage adds one image
 * address, and TileSquareBlock adds a large text and a first small text. Many other tile classes
 * build on these two, so a member added here appears in every subclass's data contract.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquareImage : AbstractMetroTileReturn
	{
		/// <summary>
		/// Left null until set. The property stores any string, empty or not, without checking its
		/// form.
		/// </summary>
		private string imageURL;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string ImageUrl
		{
			get
			{
				return this.imageURL;
			}

			set
			{
				this.imageURL = value;
			}
		}

		#endregion
	}

	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquareBlock : AbstractMetroTileReturn
	{
		private string largeText;
		private string smallText1;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string LargeText
		{
			get
			{
				return this.largeText;
			}

			set
			{
				this.largeText = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SmallText1
		{
			get
			{
				return this.smallText1;
			}

			set
			{
				this.smallText1 = value;
			}
		}
	}
	#endregion
}
