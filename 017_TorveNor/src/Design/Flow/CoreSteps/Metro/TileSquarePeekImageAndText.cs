/*
 * Four square peek tiles that all extend TileSquareImage, so each carries ImageUrl,
 * ApplicationName and Count before adding its own text slots. 01 adds a large text and three small
 * texts, 02 a large text and one small text, 03 four small texts and 04 a single text. Each class
 * declares its own fields, so LargeText in 01 and LargeText in 02 are unrelated members that share
 * only a name. Code that reads them has to know the concrete type.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquarePeekImageAndText01 : TileSquareImage
	{
		/// <summary>
		/// All four fields start as null, and the setters accept any string, including an empty
		/// one, with no length or format check.
		/// </summary>
		private string largeText;
		private string smallText1;
		private string smallText2;
		private string smallText3;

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
		#endregion
	}

	/// <summary>
	/// Uses SmallText without a number where 01 and 03 use SmallText1, so the member name differs
	/// for the same kind of slot.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquarePeekImageAndText02 : TileSquareImage
	{
		private string largeText;
		private string smallText;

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
		public string SmallText
		{
			get
			{
				return this.smallText;
			}

			set
			{
				this.smallText = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Has no LargeText; its text lies only in four small slots next to the inherited ImageUrl.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquarePeekImageAndText03 : TileSquareImage
	{
		private string smallText1;
		private string smallText2;
		private string smallText3;
		private string smallText4;

		#region DFX Properties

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
		#endregion
	}

	/// <summary>
	/// Adds one free Text member. In total it serializes ImageUrl, Text and the two inherited
	/// AbstractMetroTileReturn strings, plus whatever AbstractTileReturn declares.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileSquarePeekImageAndText04 : TileSquareImage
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
		#endregion
	}
}
