/*
 * Wide tile shapes built from three bases. TileWideImage adds nothing to TileSquareImage, and the
 * peek image and peek image collection classes extend it, the latter through the abstract
 * TileWidePeekImageCollection, which supplies four extra image addresses. TileWideImageCollection,
 * TileWideImageAndText and TileWideSmallImageAndText extend TileSquareImage directly, and the two
 * TileWideBlockAndText classes extend AbstractMetroTileReturn, so they carry no image. Every
 * property is a plain string data member that is also WritableValue, defaults to null and is
 * stored without checks. Type tests therefore depend on the branch: a TileWideSmallImageAndText01
 * is a TileSquareImage but not a TileWideImage.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// The empty body gives the same members as TileSquareImage, but under a distinct type and
	/// contract name. This gives the peek classes below a shared base that the square peek classes
	/// do not derive from.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideImage : TileSquareImage
	{

	}

	/// <summary>
	/// Declares four image addresses of its own beside the inherited ImageUrl, giving five in all.
	/// These fields are separate from TileWidePeekImageCollection's Image1Url to Image4Url, since
	/// the two classes share no base below TileSquareImage.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideImageCollection : TileSquareImage
	{
		/// <summary>
		/// All four start null, and nothing requires them to be filled in order, so Image3Url may
		/// be set while Image2Url stays null.
		/// </summary>
		private string image1URL;
		private string image2URL;
		private string image3URL;
		private string image4URL;

		#region DFX Properties

		/// <summary>
		/// Each accessor pair only reads or writes its field. Data contract serialization goes
		/// through these properties, so a check added to a setter also runs when stored data is
		/// read back.
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image1Url
		{
			get
			{
				return this.image1URL;
			}

			set
			{
				this.image1URL = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image2Url
		{
			get
			{
				return this.image2URL;
			}

			set
			{
				this.image2URL = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image3Url
		{
			get
			{
				return this.image3URL;
			}

			set
			{
				this.image3URL = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image4Url
		{
			get
			{
				return this.image4URL;
			}

			set
			{
				this.image4URL = value;
			}
		}
	}
	#endregion

	/// <summary>
	/// Wide image with one caption. Its members are ImageUrl, Text, ApplicationName and Count, plus
	/// those of AbstractTileReturn.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideImageAndText01 : TileSquareImage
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

	/// <summary>
	/// Two captions, Text1 and Text2, beside the inherited image address.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideImageAndText02 : TileSquareImage
	{
		private string text1;
		private string text2;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text1
		{
			get
			{
				return this.text1;
			}

			set
			{
				this.text1 = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text2
		{
			get
			{
				return this.text2;
			}

			set
			{
				this.text2 = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Has no image member at all, since it skips TileSquareImage. Its four Text slots are the only
	/// content next to ApplicationName and Count.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideBlockAndText01 : AbstractMetroTileReturn
	{
		private string text1;
		private string text2;
		private string text3;
		private string text4;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text1
		{
			get
			{
				return this.text1;
			}

			set
			{
				this.text1 = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text2
		{
			get
			{
				return this.text2;
			}

			set
			{
				this.text2 = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text3
		{
			get
			{
				return this.text3;
			}

			set
			{
				this.text3 = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Text4
		{
			get
			{
				return this.text4;
			}

			set
			{
				this.text4 = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Single-text counterpart of the block tile above, also without an image.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideBlockAndText02 : AbstractMetroTileReturn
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

	/// <summary>
	/// Abstract, so only the numbered subclasses can be created. It gathers the four extra image
	/// addresses so that 01 to 06 share them, and code can read Image1Url to Image4Url through this
	/// type.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public abstract class TileWidePeekImageCollection : TileWideImage
	{
		private string image1URL;
		private string image2URL;
		private string image3URL;
		private string image4URL;

		#region DFX Properties

		/// <summary>
		/// Under default data contract ordering, these come after the members of TileWideImage and
		/// its bases, and each subclass's own text members come after these.
		/// </summary>
		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image1Url
		{
			get
			{
				return this.image1URL;
			}

			set
			{
				this.image1URL = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image2Url
		{
			get
			{
				return this.image2URL;
			}

			set
			{
				this.image2URL = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image3Url
		{
			get
			{
				return this.image3URL;
			}

			set
			{
				this.image3URL = value;
			}
		}

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string Image4Url
		{
			get
			{
				return this.image4URL;
			}

			set
			{
				this.image4URL = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Worked count: ImageUrl, Image1Url to Image4Url, LargeText and SmallText, plus
	/// ApplicationName and Count, give nine string members above those of AbstractTileReturn.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImageCollection01 : TileWidePeekImageCollection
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
	/// The largest text layout in this group: one large and four small texts. With the five
	/// inherited image addresses and the two metro strings, it exposes twelve members.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImageCollection02 : TileWidePeekImageCollection
	{
		private string largeText;
		private string smallText1;
		private string smallText2;
		private string smallText3;
		private string smallText4;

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
	/// Large text only, with no small text.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImageCollection03 : TileWidePeekImageCollection
	{
		private string largeText;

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
		#endregion
	}

	/// <summary>
	/// Small text only, the reverse of 03.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImageCollection04 : TileWidePeekImageCollection
	{
		private string smallText;

		#region DFX Properties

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
	/// Adds a second image address that is independent of ImageUrl and Image1Url to Image4Url, plus
	/// one large and one small text.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImageCollection05 : TileWidePeekImageCollection
	{
		/// <summary>
		/// With the inherited members, the class exposes ten: five image addresses from its bases,
		/// this second image, two texts, and ApplicationName and Count.
		/// </summary>
		private string secondarySmallImageURL;
		private string largeText;
		private string smallText;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SecondarySmallImageUrl
		{
			get
			{
				return this.secondarySmallImageURL;
			}

			set
			{
				this.secondarySmallImageURL = value;
			}
		}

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
	/// Same as 05 without SmallText. Because each subclass declares its own fields, changing 05
	/// does not change 06.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImageCollection06 : TileWidePeekImageCollection
	{
		private string secondarySmallImageURL;
		private string largeText;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SecondarySmallImageUrl
		{
			get
			{
				return this.secondarySmallImageURL;
			}

			set
			{
				this.secondarySmallImageURL = value;
			}
		}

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
		#endregion
	}

	/// <summary>
	/// The peek tiles from here on extend TileWideImage directly, so they have only the single
	/// ImageUrl and none of the four collection addresses.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImageAndText01 : TileWideImage
	{
		private string smallText;

		#region DFX Properties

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

	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImageAndText02 : TileWideImage
	{
		/// <summary>
		/// Four small texts and no large text. Compare TileWidePeekImage02, which adds LargeText to
		/// the same four.
		/// </summary>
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
	/// Same text members as TileWidePeekImageCollection01 but without Image1Url to Image4Url. The
	/// two are related by inheritance only through TileWideImage.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImage01 : TileWideImage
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

	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImage02 : TileWideImage
	{
		private string smallText1;
		private string smallText2;
		private string smallText3;
		private string smallText4;
		/// <summary>
		/// Declared last, yet under the serializer's default alphabetical order within a class,
		/// LargeText is written before SmallText1 to SmallText4. Reordering these fields does not
		/// change the serialized order.
		/// </summary>
		private string largeText;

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
		#endregion
	}

	/// <summary>
	/// Only a large text beside ImageUrl; there is no small text field.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImage03 : TileWideImage
	{
		private string largeText;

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
		#endregion
	}

	/// <summary>
	/// 03 and 04 each keep one of the two texts that 01 holds; this one keeps SmallText.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImage04 : TileWideImage
	{
		private string smallText;

		#region DFX Properties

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
	/// Same member set as TileWidePeekImageCollection05, minus the four collection images.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable]
	public class TileWidePeekImage05 : TileWideImage
	{
		/// <summary>
		/// Second image address. Like ImageUrl, it is stored as given, so a relative or empty value
		/// passes through unchanged.
		/// </summary>
		private string secondarySmallImageURL;

		private string largeText;

		private string smallText;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SecondarySmallImageUrl
		{
			get
			{
				return this.secondarySmallImageURL;
			}

			set
			{
				this.secondarySmallImageURL = value;
			}
		}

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
	/// Same fields as TileWidePeekImageCollection06, minus the collection images.
	/// SecondarySmallImageUrl and LargeText both default to null when left unset.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWidePeekImage06 : TileWideImage
	{
		private string secondarySmallImageURL;
		private string largeText;

		#region DFX Properties

		[WritableValue]
		[System.Runtime.Serialization.DataMemberAttribute]
		public string SecondarySmallImageUrl
		{
			get
			{
				return this.secondarySmallImageURL;
			}

			set
			{
				this.secondarySmallImageURL = value;
			}
		}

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
		#endregion
	}

	/// <summary>
	/// Despite the Wide name, this class and the next two extend TileSquareImage, not
	/// TileWideImage, so a check for TileWideImage does not match them.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideSmallImageAndText01 : TileSquareImage
	{
		private string largeText;

		#region DFX Properties

		/// <summary>
		/// Single large text beside the square image address.
		/// </summary>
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
		#endregion
	}

	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideSmallImageAndText02 : TileSquareImage
	{
		private string smallText1;
		private string smallText2;
		private string smallText3;
		private string smallText4;

		/// <summary>
		/// Declared after the small texts but, as in TileWidePeekImage02, it serializes first
		/// within this class under default ordering.
		/// </summary>
		private string largeText;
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
		#endregion
	}

	/// <summary>
	/// Single small text beside the image, the smallest of the small-image set.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[Writable()]
	public class TileWideSmallImageAndText03 : TileSquareImage
	{
		private string smallText;

		#region DFX Properties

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
}
