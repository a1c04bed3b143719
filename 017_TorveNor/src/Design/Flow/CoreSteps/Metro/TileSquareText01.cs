/*
 * Four square text tiles. 01 extends TileSquareBlock with SmallText2, so it holds LargeText,
 * SmallText1 and SmallText2. 02 adds nothing and carries TileSquareBlock's members under its own
 * contract name. 03 and 04 skip TileSquareBlock and extend AbstractMetroTileReturn directly, with
 * four small texts or one Text.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquareText01 : TileSquareBlock
	{
		private string smallText2;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SmallText2
		{
			get
			{
				return this.smallText2;
			}

			set
			{
				this.smallText2 = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// The empty body means it serializes exactly TileSquareBlock's members. Its data contract name
	/// follows this class, though, so renaming it changes what stored data must match.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquareText02 : TileSquareBlock
	{
	}

	/// <summary>
	/// Has no LargeText because it does not extend TileSquareBlock. Its SmallText1 is its own
	/// field, not TileSquareBlock's.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileSquareText03 : AbstractMetroTileReturn
	{
		private string smallText1;
		private string smallText2;
		private string smallText3;
		private string smallText4;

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

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SmallText2
		{
			get
			{
				return this.smallText2;
			}

			set
			{
				this.smallText2 = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SmallText3
		{
			get
			{
				return this.smallText3;
			}

			set
			{
				this.smallText3 = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SmallText4
		{
			get
			{
				return this.smallText4;
			}

			set
			{
				this.smallText4 = value;
			}
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquareText04 : AbstractMetroTileReturn
	{
		private string text;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text
		{
			get
			{
				return this.text;
			}

			set
			{
				this.text = value;
			}
		}
	}
	#endregion
}
