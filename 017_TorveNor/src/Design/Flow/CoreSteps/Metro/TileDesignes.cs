/*
 * Defines the serializable data that describes a tile. TileReturn holds an action type, a set of
 * string target values, a background colour and one AbstractTileReturn that carries the tile's
 * content. Each subclass of AbstractTileReturn is one kind of content: HTML text, up to four line
 * holders, a metric range, an SLA metric or a list. The serializer finds these subclasses through
 * a static reflection lookup, and the BaseTileLine variants through attributes on that base.
 * TileLineHolder swaps its line object when its Type changes and raises change notifications.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// Plain value holder with no checks. Every setter stores its value as given, including null,
	/// and the properties are the serialized and writable surface.
	/// </summary>
	[DataContract]
	[Writable]
	public class TileReturn
	{
		private TileReturnActionType actionType;
		private string entityTypeName;
		private string entityId;
		private string url;
		private string folderId;
		private string pageName;
		private string flowId;
		private string dataBusName;
		private string dataBusValue;
		[DataMember, WritableValue]
		public TileReturnActionType ActionType
		{
			get { return actionType; }
			set { actionType = value; }
		}
		[DataMember, WritableValue]
		public string EntityTypeName
		{
			get { return entityTypeName; }
			set { entityTypeName = value; }
		}
		[DataMember, WritableValue]
		public string EntityId
		{
			get { return entityId; }
			set { entityId = value; }
		}
		[DataMember, WritableValue]
		public string Url
		{
			get { return url; }
			set { url = value; }
		}
		[DataMember, WritableValue]
		public string FolderId
		{
			get { return folderId; }
			set { folderId = value; }
		}
		[DataMember, WritableValue]
		public string PageName
		{
			get { return pageName; }
			set { pageName = value; }
		}
		[DataMember, WritableValue]
		public string FlowId
		{
			get { return flowId; }
			set { flowId = value; }
		}
		[DataMember, WritableValue]
		public string DataBusName
		{
			get { return dataBusName; }
			set { dataBusName = value; }
		}
		[DataMember, WritableValue]
		public string DataBusValue
		{
			get { return dataBusValue; }
			set { dataBusValue = value; }
		}
		private DesignerColor backgroundColor;
		[DataMember, WritableValue]
		public DesignerColor BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}
		/// <summary>
		/// Declared as the abstract base, so any concrete content subclass can be stored here.
		/// Serialization relies on GetKnownTypes in that base to resolve the runtime type.
		/// </summary>
		private AbstractTileReturn tileDetails;
		[DataMember, WritableValue]
		public AbstractTileReturn TileDetails
		{
			get { return tileDetails; }
			set { tileDetails = value; }
		}
	}

	/// <summary>
	/// The KnownType attribute names a static method instead of listing types. The serializer calls
	/// GetKnownTypes to learn which subclasses may appear where this base type is declared.
	/// </summary>
	[DataContract]
	[Writable]
	[KnownType("GetKnownTypes")]
	public abstract class AbstractTileReturn
	{
		/// <summary>
		/// Unlike most members in this file, the members of this base carry DataMember only,
		/// without WritableValue.
		/// </summary>
		[DataMember]
		public bool ShowImage { get => showImage; set => showImage = value; }
		private ImageInfo imageInfo;
		[DataMember]
		public ImageInfo Image { get => imageInfo; set => imageInfo = value; }
		private TileImageLocation imageLocation;
		[DataMember]
		public TileImageLocation ImageLocation { get => imageLocation; set => imageLocation = value; }
		private int imageWidth;
		private int imageHeight;
		private bool showImageInBackground;
		private bool showImage;
		private bool fitImageToTile;
		[DataMember]
		public bool ShowImageInBackground { get => showImageInBackground; set => showImageInBackground = value; }
		[DataMember]
		public bool FitImageToTile { get => fitImageToTile; set => fitImageToTile = value; }
		/// <summary>
		/// Width and height live in two int fields, and the getter builds a new UISize on every
		/// read. Changing the returned object therefore never writes back. Assign a whole UISize
		/// instead: setting it to 120 by 80 stores imageWidth 120 and imageHeight 80.
		/// </summary>
		[DataMember]
		public UISize ImageSize { get => new UISize(imageWidth, imageHeight); set { imageWidth = value.Width; imageHeight = value.Height; } }
		private TileImageVerticalAlign tileImageVerticalAlign;
		[DataMember]
		public TileImageVerticalAlign TileImageVerticalAlign { get => tileImageVerticalAlign; set => tileImageVerticalAlign = value; }
		private TileImageHorizontalAlign tileImageHorizontalAlign;
		[DataMember]
		public TileImageHorizontalAlign TileImageHorizontalAlign { get => tileImageHorizontalAlign; set => tileImageHorizontalAlign = value; }
		/// <summary>
		/// Must stay public, static and parameterless, because the KnownType attribute above finds
		/// it by name. It asks TypeUtilities for public types tied to AbstractTileReturn, with two
		/// flags whose meaning lies in that helper. The results are copied into a new list each
		/// call.
		/// </summary>
		public static IEnumerable<Type> GetKnownTypes()
		{
			var result = new List<Type>();
			result.AddRange(TypeUtilities.FindAllPublicTypes(typeof(AbstractTileReturn), true, false));
			return result;
		}
	}

	[DataContract]
	[Writable]
	public class TileHTMLText : AbstractTileReturn
	{
		private string htmlText;
		[DataMember, WritableValue]
		public string HtmlText { get => htmlText; set => htmlText = value; }
	}

	/// <summary>
	/// Each concrete line type must be listed here. Without that, a BaseTileLine-typed member such
	/// as TileLineHolder.Line cannot carry it through serialization.
	/// </summary>
	[DataContract]
	[Writable]
	[KnownType(typeof(TextTileLine))]
	[KnownType(typeof(TextWithIconLine))]
	[KnownType(typeof(ProgressBarTileLine))]
	public abstract class BaseTileLine
	{
		[DataMember, WritableValue]
		public TextSettings TextSettings { get; set; }
	}

	[DataContract]
	[Writable]
	public class TextTileLine : BaseTileLine
	{
		[DataMember, WritableValue]
		public string Text { get; set; }
	}

	[DataContract]
	[Writable]
	public class ProgressBarTileLine : BaseTileLine
	{
		[DataMember, WritableValue]
		public string Label { get; set; }
		[DataMember, WritableValue]
		public int Percent { get; set; }
		[DataMember, WritableValue]
		public DesignerColor ProgressBackgroundColor { get; set; }
		[DataMember, WritableValue]
		public DesignerColor ProgressColor { get; set; }
	}

	[DataContract]
	[Writable]
	public class TextSettings
	{
		/// <summary>
		/// Defaults for a new instance: size 28, black solid colour, Arial, centred both ways. Each
		/// instance builds its own DesignerColor, so changing one line's colour leaves the others
		/// alone.
		/// </summary>
		private int fontSize = 28;
		[DataMember, WritableValue]
		public int FontSize { get => fontSize; set => fontSize = value; }
		private DesignerColor fontColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
		[DataMember, WritableValue]
		public DesignerColor FontColor { get => fontColor; set => fontColor = value; }
		private string fontFamily = "Arial";
		[DataMember, WritableValue]
		public string FontFamily { get => fontFamily; set => fontFamily = value; }
		private TileVerticalAlign verticalAlign = TileVerticalAlign.Center;
		[DataMember, WritableValue]
		public TileVerticalAlign VerticalAlign { get => verticalAlign; set => verticalAlign = value; }
		private TileHorizontalAlign horizontalAlign = TileHorizontalAlign.Center;
		[DataMember, WritableValue]
		public TileHorizontalAlign HorizontalAlign { get => horizontalAlign; set => horizontalAlign = value; }
	}

	[DataContract]
	[Writable]
	public class TextWithIconLine : BaseTileLine
	{
		[DataMember, WritableValue]
		public ImageInfo Icon { get; set; }
		[DataMember, WritableValue]
		public IconSettings IconSettings { get; set; }
	}

	[DataContract]
	[Writable]
	public class IconSettings
	{
		[DataMember, WritableValue]
		public string Text { get; set; }
		[DataMember, WritableValue]
		public int Width { get; set; }
		[DataMember, WritableValue]
		public int Height { get; set; }
		[DataMember, WritableValue]
		public TileVerticalAlign VerticalAlign { get; set; }
		[DataMember, WritableValue]
		public TileHorizontalAlign HorizontalAlign { get; set; }
	}

	[DataContract]
	[Writable]
	public class NormalTile : AbstractTileReturn
	{
		[DataMember, WritableValue]
		public TileLineHolder Line1 { get; set; }
		[DataMember, WritableValue]
		public TileLineHolder Line2 { get; set; }
		[DataMember, WritableValue]
		public TileLineHolder Line3 { get; set; }
		[DataMember, WritableValue]
		public TileLineHolder Line4 { get; set; }
	}

	[DataContract]
	[Writable]
	public class TileLineHolder : INotifyPropertyChanged
	{
		private TileLineType type;
		[DataMember, WritableValue]
		public TileLineType Type
		{
			get
			{
				return type;
			}
			// Acts only when the value differs, so setting the same type again keeps the current
			// line and its settings. Text creates a TextWithIconLine, not a TextTileLine, and
			// ProgressBar creates a ProgressBarTileLine.
			set
			{
				if (type != value)
				{
					// The new line is assigned first, raising PropertyChanged for "Line". Only
					// then is the type stored and "Type" raised.
					switch (value)
					{
						case TileLineType.Text:
							Line = new TextWithIconLine();
							break;
						case TileLineType.ProgressBar:
							Line = new ProgressBarTileLine();
							break;
						default:
							// Any other value throws before the field is assigned, so the holder
							// keeps its previous type and line.
							throw new InvalidEnumArgumentException("Type", (int)value, type.GetType());
					}
					type = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Starts as a TextWithIconLine while the type field still holds the enum's default value.
		/// Setting Line directly never updates Type, so assigning a ProgressBarTileLine here leaves
		/// Type as it was.
		/// </summary>
		private BaseTileLine line = new TextWithIconLine();
		[DataMember, WritableValue]
		public BaseTileLine Line
		{
			get { return line; }
			set { line = value; OnPropertyChanged(); }
		}
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName fills in the calling property's name, so the Line setter raises "Line".
		/// The null-conditional call means nothing happens when no handler is attached.
		/// </summary>
		public void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}

	[DataContract]
	[Writable]
	public class TileMetricRange : AbstractTileReturn
	{
		private string rangeLabel;
		[DataMember, WritableValue]
		public string RangeLabel { get => rangeLabel; set => rangeLabel = value; }
		private int[] primaryRange;
		[DataMember, WritableValue]
		public int[] PrimaryRange { get => primaryRange; set => primaryRange = value; }
		private int[] comparisonRange;
		[DataMember, WritableValue]
		public int[] ComparisonRange { get => comparisonRange; set => comparisonRange = value; }
		/// <summary>
		/// Nullable, so a missing difference can be told apart from a real difference of zero. The
		/// same holds for DifferencePercentage.
		/// </summary>
		private int? difference;
		[DataMember, WritableValue]
		public int? Difference { get => difference; set => difference = value; }
		private int? differencePercentage;
		[DataMember, WritableValue]
		public int? DifferencePercentage { get => differencePercentage; set => differencePercentage = value; }
		private bool increaseIsGood;
		[DataMember, WritableValue]
		public bool IncreaseIsGood { get => increaseIsGood; set => increaseIsGood = value; }
		/// <summary>
		/// Both range dates are kept as strings. No parsing or ordering between them is enforced
		/// here.
		/// </summary>
		private string rangeFromDate;
		[DataMember, WritableValue]
		public string RangeFromDate { get => rangeFromDate; set => rangeFromDate = value; }
		private string rangeToDate;
		[DataMember, WritableValue]
		public string RangeToDate { get => rangeToDate; set => rangeToDate = value; }
	}

	[DataContract]
	[Writable]
	public class TileMetricSLA : AbstractTileReturn
	{
		private string slaLabel;
		[DataMember, WritableValue]
		public string SlaLabel { get => slaLabel; set => slaLabel = value; }
		private int? difference;
		[DataMember, WritableValue]
		public int? Difference { get => difference; set => difference = value; }
		private int? differencePercentage;
		[DataMember, WritableValue]
		public int? DifferencePercentage { get => differencePercentage; set => differencePercentage = value; }
		private bool increaseIsGood;
		[DataMember, WritableValue]
		public bool IncreaseIsGood { get => increaseIsGood; set => increaseIsGood = value; }
		/// <summary>
		/// The field is named value, the same as the setter's implicit parameter. The getter
		/// returns the field, while the setter must write this.value to store the incoming value
		/// into it.
		/// </summary>
		private int value;
		[DataMember, WritableValue]
		public int Value { get => value; set => this.value = value; }
		/// <summary>
		/// Nullable, unlike Value, so an SLA without an expected value can be stored distinctly
		/// from an expected value of zero.
		/// </summary>
		private int? expectedValue;
		[DataMember, WritableValue]
		public int? ExpectedValue { get => expectedValue; set => expectedValue = value; }
		private string rangeFromDate;
		[DataMember, WritableValue]
		public string RangeFromDate { get => rangeFromDate; set => rangeFromDate = value; }
		private string rangeToDate;
		[DataMember, WritableValue]
		public string RangeToDate { get => rangeToDate; set => rangeToDate = value; }
	}

	[DataContract]
	[Writable]
	public class TileList : AbstractTitleAndContentTile
	{
		private string[] list;
		[DataMember, WritableValue]
		public string[] List { get => list; set => list = value; }
		private TileBulletStyle bulletStyle;
		[DataMember, WritableValue]
		public TileBulletStyle BulletStyle { get => bulletStyle; set => bulletStyle = value; }
		/// <summary>
		/// Defaults to 0 and ListFontFamily to null, unlike TextSettings, which gives 28 and Arial.
		/// Only ListFontColor gets an initial value: black solid.
		/// </summary>
		private int listFontSize;
		[DataMember, WritableValue]
		public int ListFontSize { get => listFontSize; set => listFontSize = value; }
		private DesignerColor listFontColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
		[DataMember, WritableValue]
		public DesignerColor ListFontColor { get => listFontColor; set => listFontColor = value; }
		private string listFontFamily;
		[DataMember, WritableValue]
		public string ListFontFamily { get => listFontFamily; set => listFontFamily = value; }
	}
}
