/*
 * Gives pie, ring and column chart steps their common slice settings: three colours, a chart type,
 * and separator and label options. The chart type decides both which colour properties are shown
 * and which inputs the step takes, so its setter raises notices for InputData, the ShowColor flags
 * and the colours together. ShowLabel and ShowValue likewise raise notices for the two ShouldSet
 * flags, which gate the matching label colour editors. GetAdditionalData turns these settings into
 * named pairs. SegmentData and SegmentDataWithColor describe the items of the list input used when
 * the type is MultipleValues.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.Branch;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Annotations
{
	[Writable]
	public abstract class BaseSliceChartStep: BaseChartStep
	{	
		[WritableValue]
		private int separatorWidth = 0;	

		[WritableValue]
		private DesignerColor color1 = new DesignerColor() { ColorName = "red" };
		[WritableValue]
		private DesignerColor color2 = new DesignerColor() { ColorName = "blue" };
		[WritableValue]
		private DesignerColor color3 = new DesignerColor() { ColorName = "yellow" };
		[WritableValue]
		private SliceChartType chartType = SliceChartType.Percentage;

		[WritableValue]
		private SliceTextDisplay showLabel;
		[WritableValue]
		private SliceTextDisplay showValue;

		[WritableValue]
		private DesignerColor separatorColor;

		[WritableValue]
		private string insideLabelColor = "white";
		[WritableValue]
		private string outsideLabelColor = "black";		

		/// <summary>
		/// Colours 1 and 2 are offered for every chart type except MultipleValues, where each
		/// segment carries its own colour; colour 3 is offered only for ThreeValues.
		/// </summary>
		[PropertyHidden]
		public bool ShowColor1 { get { return chartType != SliceChartType.MultipleValues; } }

		[PropertyHidden]
		public bool ShowColor2 { get { return chartType != SliceChartType.MultipleValues; } }

		[PropertyHidden]
		public bool ShowColor3 { get { return chartType == SliceChartType.ThreeValues; } }

		[PropertyClassification("Chart Setup")]
		[BooleanPropertyHidden("ShowColor1", false)]
		public DesignerColor Color1
		{
			get { return color1; }
			set
			{
				color1 = value;
				OnPropertyChanged("Color1");
			}
		}
		[PropertyClassification("Chart Setup")]
		[BooleanPropertyHidden("ShowColor2", false)]
		public DesignerColor Color2
		{
			get { return color2; }
			set
			{
				color2 = value;
				OnPropertyChanged("Color2");
			}
		}
		[PropertyClassification("Chart Setup")]
		[BooleanPropertyHidden("ShowColor3", false)]
		public DesignerColor Color3
		{
			get { return color3; }
			set
			{
				color3 = value;
				OnPropertyChanged("Color3");
			}
		}
		[PropertyClassification("Chart Setup")]
		public SliceChartType ChartType
		{
			get { return chartType; }
			set
			{
				chartType = value;
				OnPropertyChanged("ChartType");
				// Every property whose value or visibility follows from chartType is announced
				// here, so the input list and the three colour editors are refreshed together.
				OnPropertyChanged("InputData");
				OnPropertyChanged("ShowColor1");
				OnPropertyChanged("ShowColor2");
				OnPropertyChanged("ShowColor3");
				OnPropertyChanged("Color1");
				OnPropertyChanged("Color2");
				OnPropertyChanged("Color3");
			}
		}

		[PropertyClassification("Chart Setup - View")]
		public int SeparatorWidth
		{
			get { return separatorWidth; }
			set
			{
				separatorWidth = value;
				OnPropertyChanged("SeparatorWidth");
			}
		}
		[PropertyClassification("Chart Setup - View")]
		public DesignerColor SeparatorColor
		{
			get { return separatorColor; }
			set
			{
				separatorColor = value;
				OnPropertyChanged("SeparatorColor");
			}
		}

		[PropertyClassification("Chart Setup - View")]
		public SliceTextDisplay ShowLabel
		{
			get { return showLabel; }
			set
			{
				// Besides ShowLabel, the two ShouldSet flags are named here, because their values
				// are computed from this setting.
				ChangeProperty(ref showLabel, value, nameof(ShowLabel), nameof(ShouldSetInsideLabelColor), nameof(ShouldSetOutsideLabelColor));
			}
		}

		[PropertyClassification("Chart Setup - View")]
		public SliceTextDisplay ShowValue
		{
			get { return showValue; }
			set
			{
				ChangeProperty(ref showValue, value, nameof(ShowValue), nameof(ShouldSetInsideLabelColor), nameof(ShouldSetOutsideLabelColor));
			}
		}

		/// <summary>
		/// True when the label or the value is drawn on the slice. For example, ShowLabel
		/// NextToSlice with ShowValue OnSlice makes both this flag and the outside flag true.
		/// </summary>
		[PropertyHidden]
		public bool ShouldSetInsideLabelColor { get { return ShowLabel == SliceTextDisplay.OnSlice || ShowValue == SliceTextDisplay.OnSlice; } }
		[PropertyHidden]
		public bool ShouldSetOutsideLabelColor { get { return ShowLabel == SliceTextDisplay.NextToSlice || ShowValue == SliceTextDisplay.NextToSlice; } }

		[PropertyClassification(50, "Label Color On Slice", new string[] { "Chart Setup - View" })]
		[PropertyHiddenByValue(nameof(ShouldSetInsideLabelColor), false, true)]
		[ColorPickerEditor()]
		public string InsideLabelColor
		{
			get { return insideLabelColor; }
			set { ChangeProperty(ref insideLabelColor, value, nameof(InsideLabelColor)); }
		}

		[PropertyClassification(60, "Outside Label Color", new string[] { "Chart Setup - View" })]
		[PropertyHiddenByValue(nameof(ShouldSetOutsideLabelColor), false, true)]
		[ColorPickerEditor()]
		public string OutsideLabelColor
		{
			get { return outsideLabelColor; }
			set { ChangeProperty(ref outsideLabelColor, value, nameof(OutsideLabelColor)); }
		}		

		public override DataPair[] GetAdditionalData()
		{
			// Each SliceTextDisplay setting is split into two booleans, one for on the slice and
			// one for next to it; a value matching neither gives false for both. A null separator
			// colour is sent as the colour name transparent.
			return base.GetAdditionalData().Concat(new DataPair[] {
				new DataPair("ShowLabelOnSlice", this.ShowLabel == SliceTextDisplay.OnSlice),
				new DataPair("ShowLabelNextToSlice", this.ShowLabel == SliceTextDisplay.NextToSlice),
				new DataPair("ShowValueOnSlice", this.ShowValue == SliceTextDisplay.OnSlice),
				new DataPair("ShowValueNextToSlice", this.ShowValue == SliceTextDisplay.NextToSlice),
				new DataPair("SeparatorWidth", this.separatorWidth),
				new DataPair("SeparatorColor", this.separatorColor?.ColorName ?? "transparent"),
				new DataPair("InsideLabelColor", this.insideLabelColor),
				new DataPair("OutsideLabelColor", this.outsideLabelColor),
			}).ToArray();
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Percentage takes one PercentValue; TwoValues and ThreeValues take that many
				// decimal values after the base inputs.
				if (chartType == SliceChartType.Percentage)
				{
					return base.InputData.Concat(new DataDescription[] { new DataDescription(typeof(decimal), "PercentValue") }).ToArray();
				}
				else if (chartType == SliceChartType.TwoValues)
				{
					return base.InputData.Concat(new DataDescription[] { new DataDescription(typeof(decimal), "Value1"), new DataDescription(typeof(decimal), "Value2") }).ToArray();
				}
				else if (chartType == SliceChartType.ThreeValues)
				{
					return base.InputData.Concat(new DataDescription[] { new DataDescription(typeof(decimal), "Value1"), new DataDescription(typeof(decimal), "Value2")
						, new DataDescription(typeof(decimal), "Value3") }).ToArray();
				}
				else // Multiple values
				{
					// MultipleValues, and any type not matched above, takes a single list input of
					// SegmentDataWithColor named Chart Data.
					return base.InputData.Concat(new DataDescription[] { new DataDescription(typeof(SegmentDataWithColor), "Chart Data",true)}).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// One named value in a segment list. Label, Value and Emphasized are marked as data members,
	/// so they take part in data contract serialization.
	/// </summary>
	[DataContract]
	public class SegmentData
	{
		private string label;

		[DataMember]
		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		private decimal value;

		[DataMember]
		public decimal Value
		{
			get { return this.value; }
			set { this.value = value; }
		}


		private bool emphasized;
		[DataMember]
		public bool Emphasized
		{
			get
			{
				return emphasized;
			}

			set
			{
				emphasized = value;
			}
		}

		/// <summary>
		/// Label A with value 3 gives Segment A : 3; a null label leaves an empty gap after the
		/// word Segment.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Segment {0} : {1}", this.Label, this.Value);
		}
	}

	/// <summary>
	/// Adds a colour to each segment. This is the item type of the Chart Data input that
	/// MultipleValues takes, which is why the three shared colour editors are hidden in that mode.
	/// </summary>
	[DataContract]
	public class SegmentDataWithColor : SegmentData
	{		
		private DesignerColor _color;
		
		[DataMember]
		public DesignerColor Color
		{
			get
			{
				return _color;
			}

			set
			{
				_color = value;
			}
		}		
	}
}
