/*
 * Holds the designer settings of a bar chart step and turns them into the data a chart is drawn
 * from. Each setter stores its value and raises a change notice under the property's name.
 * ChartStyle and SpecifyUpperBound also raise a notice for InputData, because both change which
 * inputs the step takes. GetAdditionalData passes the view settings on as named pairs after the
 * base class's pairs. InputData builds the input list from the base list, an optional bound and
 * the series that the style asks for.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.CoreSteps.Branch;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.Annotations
{
	[Writable]
	public class BarsChartStep: BaseChartStep
	{
		/// <summary>
		/// Passed through unchanged as the BarWidth pair; its starting value is -1.
		/// </summary>
		[WritableValue]
		private int barWidth = -1;
		[WritableValue]
		private string xAxisLabel;
		[WritableValue]
		private string yAxisLabel;
		[WritableValue]
		private TextDisplay showLabel;
		[WritableValue]
		private TextDisplay showValue;
		[WritableValue]
		private ChartOrientation orientation;
		[WritableValue]
		private bool showGrid = false;
		[WritableValue]
		private bool showLeftAndBottomBorder = true;
		[WritableValue]
		private bool specifyUpperBound;
		[WritableValue]
		private SeriesChartStyle chartStyle = SeriesChartStyle.SimpleSingleSeries;

		[PropertyClassification("Chart Setup")]
		 public SeriesChartStyle ChartStyle
		{
			get { return chartStyle; }
			set
			{
				chartStyle = value;
				OnPropertyChanged("ChartStyle");
				// InputData depends on chartStyle, so a notice for it lets anything bound to the
				// input list read that list again.
				OnPropertyChanged("InputData");
			}
		}
		
		[PropertyClassification("Chart Setup")]
		public bool SpecifyUpperBound
		{
			get { return specifyUpperBound; }
			set
			{
				specifyUpperBound = value;
				OnPropertyChanged("SpecifyUpperBound");
				// An extra notice for InputData, since this flag adds or removes the Upper Bound
				// input.
				OnPropertyChanged("InputData");
			}
		}
		
		[PropertyClassification("Chart Setup - View")]
		public int BarWidth
		{
			get { return barWidth; }
			set
			{
				barWidth = value;
				OnPropertyChanged("BarWidth");
			}
		}
		[PropertyClassification("Chart Setup - View")]
		public string XAxisLabel
		{
			get { return xAxisLabel; }
			set
			{
				xAxisLabel = value;
				OnPropertyChanged("XAxisLabel");
			}
		}
		[PropertyClassification("Chart Setup - View")]
		public string YAxisLabel
		{
			get { return yAxisLabel; }
			set
			{
				yAxisLabel = value;
				OnPropertyChanged("YAxisLabel");
			}
		}
		[PropertyClassification("Chart Setup - View")]
		public TextDisplay ShowLabel
		{
			get { return showLabel; }
			set
			{
				showLabel = value;
				OnPropertyChanged("ShowLabel");
			}
		}
		[PropertyClassification("Chart Setup - View")]
		public TextDisplay ShowValue
		{
			get { return showValue; }
			set
			{
				showValue = value;
				OnPropertyChanged("ShowValue");
			}
		}
		[PropertyClassification("Chart Setup - View")]
		public ChartOrientation Orientation
		{
			get { return orientation; }
			set
			{
				this.ChangeProperty(ref orientation, value, "Orientation");
			}
		}

		[PropertyClassification("Chart Setup - View")]
		public bool ShowGrid
		{
			get { return showGrid; }
			set
			{
				showGrid = value;
				OnPropertyChanged("ShowGrid");
			}
		}

		[PropertyClassification("Chart Setup - View")]
		public bool ShowLeftAndBottomBorder
		{
			get { return showLeftAndBottomBorder; }
			set
			{
				showLeftAndBottomBorder = value;
				OnPropertyChanged("ShowLeftAndBottomBorder");
			}
		}
		
		public override DataPair[] GetAdditionalData()
		{
			// The two TextDisplay settings become booleans that are true only for TextDisplay.Yes,
			// and orientation becomes IsVertical, true only for ChartOrientation.Vertical; the
			// other settings go out as stored.
			return base.GetAdditionalData().Concat(new DataPair[] { new DataPair("ShowLabel", this.ShowLabel == TextDisplay.Yes),
				new DataPair("ShowValue", this.ShowValue == TextDisplay.Yes),
				new DataPair("BarWidth", this.barWidth),
				new DataPair("IsVertical", this.orientation == ChartOrientation.Vertical),
				new DataPair("XAxisLabel", this.xAxisLabel),
				new DataPair("YAxisLabel", this.yAxisLabel),
				new DataPair("ShowGrid", this.showGrid),
				new DataPair("ShowLeftAndBottomBorder", this.showLeftAndBottomBorder)
			}).ToArray();
		}
		
		public override DataDescription[] InputData
		{
			get
			{
				DataDescription[] inputs = base.InputData;
				// The bound is added before the series. For example, with SpecifyUpperBound set
				// and SimpleDoubleSeries chosen, the list is the base inputs, then Upper Bound,
				// Series1 and Series2.
				if (specifyUpperBound) {
					inputs = inputs.Concat( new DataDescription[] { new DataDescription(typeof(int), "Upper Bound") } ).ToArray();
				}
				
				if (chartStyle == SeriesChartStyle.SimpleSingleSeries)
				{
					return inputs.Concat(new DataDescription[] { new DataDescription(typeof(decimal), "Series1", true) }).ToArray();
				}
				else if (chartStyle == SeriesChartStyle.SimpleDoubleSeries)
				{
					return inputs.Concat(new DataDescription[] { new DataDescription(typeof(decimal), "Series1", true), 
						new DataDescription(typeof(decimal), "Series2", true) }).ToArray();
				}
				else // List style chart
				{
					// Any style other than the two simple ones ends here and takes a single
					// LineDefinition input named Bar Data.
					return inputs.Concat(new DataDescription[] { new DataDescription(typeof(LineDefinition), "Bar Data", true) }).ToArray();
				}
			}
		}
	}
}
