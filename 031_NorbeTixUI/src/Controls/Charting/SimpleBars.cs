/*
 * Draws one data series as a collection of SimpleBar elements, each sized as its share of a total
 * and coloured by one of several schemes. BuildChartElements rebuilds Bars from DataSource,
 * optionally folding groups outside a chosen set into a summary bar. It then calls UpdateBarValues
 * to compute each bar's fraction, which ends in UpdateBarColor, and finally UpdateLegendItems.
 * Property setters and dependency-property callbacks push later changes onto the existing bars.
 * Selecting a bar looks up its data item by label and either opens a navigate/browse menu or
 * browses directly.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls.Charting.Primitives;
using System;

namespace NorbeTix.UI.Controls.Charting
{
  public class SimpleBars : SingleSeriesChart
  {
    public static readonly DependencyProperty ShowBarContainerProperty =
            DependencyProperty.Register("ShowBarContainer", typeof(bool), typeof(SimpleBars),
                new PropertyMetadata(false, OnShowBarContainerChanged));

    public static readonly DependencyProperty BarColorProperty =
        DependencyProperty.Register("BarColor", typeof(DesignerColor), typeof(SimpleBars),
            new PropertyMetadata(ColorUtilities.GetColorFromString("#4b9cd1").ConvertToDesignerColor(), OnBarColorChanged));


    /// <summary>
    /// Registered without a change callback, so a new value reaches bars only at the next
    /// UpdateBarColor run.
    /// </summary>
    public static DependencyProperty NegativeBarColorProperty =
        DependencyProperty.Register("NegativeBarColor", typeof(DesignerColor), typeof(SimpleBars),
            new PropertyMetadata(Colors.Red.ConvertToDesignerColor()));

    public static DependencyProperty PositiveBarColorProperty =
      DependencyProperty.Register("PositiveBarColor", typeof(DesignerColor), typeof(SimpleBars),
          new PropertyMetadata(Colors.Green.ConvertToDesignerColor()));


    /// <summary>
    /// When true, colours come from the BadValue/WarningValue bands instead of the data items, and
    /// the legend lists each bar.
    /// </summary>
    public static readonly DependencyProperty UseThresholdValuesProperty =
            DependencyProperty.Register("UseThresholdValues", typeof(bool), typeof(SimpleBars),
                new PropertyMetadata(false, OnUserThresholdValuesChanged));

    /// <summary>
    /// Fixed for the control's lifetime; the Bars setter throws, so callers change its contents and
    /// not the reference.
    /// </summary>
    private ObservableCollection<SimpleBar> bars;

    /// <summary>
    /// Thresholds are compared against each bar's ActualValue fraction, not its raw value.
    /// </summary>
    private double badValue;
    private double warningValue;
    private double okValue;
    private double originValue;
    private DesignerColor badColor;
    private DesignerColor warningColor;
    private DesignerColor okColor;
    /// <summary>
    /// Plain field, not a dependency property: setting MixedBars recolours nothing until
    /// UpdateBarColor next runs.
    /// </summary>
    private bool mixedBars;

    public SimpleBars()
    {
      chartInfo = TorveNor.Design.Report.ChartInfo.BuildChartInfo(TorveNor.Design.Report.ChartType.SimpleBars);
      bars = new ObservableCollection<SimpleBar>();

      originValue = 0;

      // Defaults give the bands up to 0.25, up to 0.55, and above 0.55; they already satisfy the
      // bad <= warning <= ok order that UpdateThresholdValues enforces.
      badValue = .25;
      warningValue = .55;
      okValue = .75;

      badColor = "Dashboard.BarsSimple.LowLevelBack".ConvertToDesignerColor();
      warningColor = "Dashboard.BarsSimple.MidLevelBack".ConvertToDesignerColor();
      okColor = "Dashboard.BarsSimple.HighLevelBack".ConvertToDesignerColor();

      ThemeManager.SetStyleKey(this, "Charts.SimpleBars");
    }

    #region Dependency properties

    public ObservableCollection<SimpleBar> Bars
    {
      get { return bars; }
      set { throw new NotSupportedException("Changing the Bars property is not supported."); }
    }

    #endregion

    #region Template methods

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      UpdateBarColor();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      Size desiredSize = base.MeasureOverride(availableSize);

      // Enumerable.Max throws on an empty sequence, so the alignment step is skipped when there
      // are no bars.
      if(Bars.Count > 0)
      {
        double maxLabelWidth = Bars.Max(item => item.LegendTextWidth);
        double maxPercentWidth = Bars.Max(item => item.LegendPercentWidth);

        foreach(Bar item in Bars)
        {
          // Gives every bar the widest label and percentage widths so legend columns line up
          // across rows.
          item.UpdateLegendElementsWidth(maxLabelWidth, maxPercentWidth);
        }
      }

      return desiredSize;
    }

    public bool ShowBarContainer
    {
      get { return (bool)GetValue(ShowBarContainerProperty); }
      set { SetValue(ShowBarContainerProperty, value); }
    }
    private static void OnShowBarContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SimpleBars source = d as SimpleBars;
      if(d == null)
        return;

      // Existing bars are updated here; bars built later read ShowBarContainer in BuildSimpleBar.
      source.UpdateBarContainer();
    }

    public DesignerColor BarColor
    {
      get { return (DesignerColor)GetValue(BarColorProperty); }
      set { SetValue(BarColorProperty, value); }
    }
    private static void OnBarColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SimpleBars source = d as SimpleBars;
      if(d == null)
        return;

      source.UpdateBarColor();
    }

    #region Mixed bars properties
    public DesignerColor NegativeBarColor
    {
      get { return (DesignerColor)GetValue(NegativeBarColorProperty); }
      set { SetValue(NegativeBarColorProperty, value); }
    }
    
    public DesignerColor PositiveBarColor
    {
      get { return (DesignerColor)GetValue(PositiveBarColorProperty); }
      set { SetValue(PositiveBarColorProperty, value); }
    }
    #endregion

    #region double threshold properties

    public bool UseThresholdValues
    {
      get { return (bool)GetValue(UseThresholdValuesProperty); }
      set { SetValue(UseThresholdValuesProperty, value); }
    }
    private static void OnUserThresholdValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SimpleBars source = d as SimpleBars;
      if(d == null)
        return;

      source.UpdateBarColor();
    }

    /// <summary>
    /// If true, each bars color will be determined by its positivity or negativity
    /// </summary>
    public bool MixedBars
    {
      get { return mixedBars; }
      set { mixedBars = value; }
    }

    /// <summary>
    /// A value above which the bar will be drawn green, below red.
    /// Defaults to 0
    /// </summary>
    public double OriginValue
    {
      get
      {
        return originValue;
      }
      set
      {
        originValue = value;
      }
    }

    public double BadValue
    {
      get { return badValue; }
      set
      {
        badValue = value;
        // May raise WarningValue and OKValue so the three thresholds stay in ascending order.
        UpdateThresholdValues();
      }
    }

    public DesignerColor BadColor
    {
      get { return badColor; }
      set
      {
        badColor = value;
        OnPropertyChanged("BadColor");
        UpdateBarColor();
      }
    }

    public double WarningValue
    {
      get { return warningValue; }
      set
      {
        warningValue = value;
        UpdateThresholdValues();
      }
    }

    public DesignerColor WarningColor
    {
      get { return warningColor; }
      set
      {
        warningColor = value;
        OnPropertyChanged("WarningColor");
        UpdateBarColor();
      }
    }

    public double OKValue
    {
      get { return okValue; }
      set
      {
        okValue = value;
        UpdateThresholdValues();
      }
    }

    public DesignerColor OKColor
    {
      get { return okColor; }
      set
      {
        okColor = value;
        OnPropertyChanged("OKColor");
        UpdateBarColor();
      }
    }

    #endregion

    #endregion

    #region Build methods

    public override void BuildChartElements()
    {
      // Clearing first means a null DataSource leaves the chart empty rather than showing stale
      // bars.
      Bars.Clear();

      if(DataSource == null) return;

      #region Aggregation of groups

      System.Collections.Generic.Dictionary<string, AggregatedDataItem> maxTen = null;
      System.Collections.Generic.Dictionary<string, AggregatedDataItem> minTen = null;

      // Grouping applies only when there are more source items than GroupsOverXCount.
      if(ChartInfo.PutAnyGroupOverXIntoOtherCategory && ChartInfo.GroupsOverXCount < DataSource.Count)
      {
        maxTen = ChartHost.FindNMaxElements(DataSource,  ChartInfo.GroupsOverXCount);
        minTen = ChartHost.FindNMinElements(DataSource, ChartInfo.GroupsOverXCount);

        foreach(var item in maxTen)
        {
          // Removing the shared keys means no label is in both sets.
          if(minTen.ContainsKey(item.Key))
            minTen.Remove(item.Key);
        }
      }

      double other1 = 0;
      double other2 = 0;
      foreach(AggregatedDataItem aggrItem in DataSource)
      {
        SimpleBar bar = BuildSimpleBar(aggrItem);

        // With grouping active, every item whose label is not in maxTen is summed into the first
        // bucket rather than drawn. For example, 15 items with GroupsOverXCount 10 give ten bars
        // plus one "Other 1" bar holding the remaining five values.
        if(maxTen != null && !maxTen.ContainsKey(aggrItem.Label))
        {
          other1 += Convert.ToDouble(aggrItem.Value);
        }
        else if(minTen != null && minTen.ContainsKey(aggrItem.Label))
        {
          other2 += Convert.ToDouble(aggrItem.Value);
        }
        else
        {
          Bars.Add(bar);
        }
      }
      // A summary bar is added only when its total differs from zero by more than double.Epsilon,
      // so an empty bucket, or one whose values cancel out, adds nothing.
      if(Math.Abs(other1) > double.Epsilon)
      {
        AggregatedDataItem otherItem1 = new AggregatedDataItem("Other 1", other1, false);
        Bars.Add(BuildSimpleBar(otherItem1));
      }
      if(Math.Abs(other2) > double.Epsilon)
      {
        AggregatedDataItem otherItem2 = new AggregatedDataItem("Other 2", other2, false);
        Bars.Add(BuildSimpleBar(otherItem2));
      }
      #endregion

      // Values must be computed before legend items, because threshold colours depend on
      // ActualValue and the threshold legend copies each bar's colour.
      UpdateBarValues();
      UpdateLegendItems();
    }

    protected override void OnChartInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if(e.PropertyName == "ChartLabelType")
      {
        // Only the label type forces a rebuild, because ShowLabel and ShowPercentage are fixed
        // when a bar is created.
        BuildChartElements();
      }
    }

    public override void UpdateLegendItems()
    {
      LegendItems.Clear();

      if(!UseThresholdValues)
      {
        // A null AvailableSeries is replaced by an empty array, giving no series entries.
        foreach(var item in ChartInfo.AvailableSeries??new TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[0])
        {
          LegendItems.Add(new ChartLegendItem()
          {
            Label = item.OutputName,
            Color = BarColor
          });
        }

        foreach(AggregatedDataItem item in DataSource.Where(i => i.UseCustomColor))
        {
          LegendItems.Add(new ChartLegendItem()
          {
            Label = item.Label,
            Color = item.Color
          });
        }
      }
      else
      {
        // In threshold mode, each bar gets its own entry with its computed band colour.
        foreach(SimpleBar item in Bars)
        {
          LegendItems.Add(new ChartLegendItem()
          {
            Label = item.DataItem.Label,
            Color = item.BarColor
          });
        }
      }
    }

    private SimpleBar BuildSimpleBar(AggregatedDataItem dataItem)
    {
      //Make a bar, style and color it based on the dataItem:
      return new SimpleBar()
      {
        Owner = this,
        DataItem = dataItem,
        ShowContainer = ShowBarContainer,
        SelectionHandler = HandleBarSelection,
        BarColor = dataItem.Color,
        ShowLabel = ChartInfo.ChartLabelType == TorveNor.Design.Report.ChartLabelType.Name || ChartInfo.ChartLabelType == TorveNor.Design.Report.ChartLabelType.NameAndValue,
        ShowPercentage = ChartInfo.ChartLabelType == TorveNor.Design.Report.ChartLabelType.Value || ChartInfo.ChartLabelType == TorveNor.Design.Report.ChartLabelType.NameAndValue
      };
    }

    #endregion

    #region Private methods

    private void UpdateBarValues()
    {
      double posSum = 0, negSum = 0;

      // Values equal to OriginValue count as positive.
      posSum = Bars.Where(item => item.Value >= OriginValue).Sum(item => item.Value);
      if (MixedBars)
      {
        // Outside mixed mode negSum stays 0, so a negative bar with OriginValue 0 gets total 0 and
        // ActualValue 0.
        negSum = Bars.Where(item => item.Value < OriginValue).Sum(item => item.Value);
      }
      
      bool isMixedBar = posSum >= OriginValue && negSum < OriginValue;

      foreach(SimpleBar item in Bars)
      {
        double value = item.Value;
        bool isPositiveBar = value >= OriginValue;

        // Each bar is divided by the sum of its own side. With origin 0, MixedBars true and values
        // 30, 10 and -20, posSum is 40 and negSum is -20, giving 0.75, 0.25 and 1.
        double total = OriginValue + (isPositiveBar ? posSum : negSum);
        item.IsMixedBar = isMixedBar;
        item.IsPositiveBar = isPositiveBar;
        // The zero check keeps ActualValue at 0 instead of producing infinity or NaN.
        item.ActualValue = total != 0 ? value/total : 0;
      }

      UpdateBarColor();
    }

    private void UpdateThresholdValues()
    {
      // Values are raised, never lowered: setting BadValue to 0.6 with WarningValue 0.55 lifts
      // WarningValue to 0.6.
      if(warningValue < badValue) warningValue = badValue;
      if(okValue < warningValue) okValue = warningValue;

      // All three are raised because clamping may have changed any of them.
      OnPropertyChanged("BadValue");
      OnPropertyChanged("WarningValue");
      OnPropertyChanged("OKValue");

      UpdateBarColor();
    }

    private void UpdateBarColor()
    {

      foreach(SimpleBar item in Bars)
      {
        // Resetting to the data item's colour first stops a colour computed on a previous pass
        // being read back as the bar's own colour by GetMixedBarColor or GetBarColor.
        item.BarColor = item.DataItem.Color;
        item.BarColor = mixedBars ? GetMixedBarColor(item) : GetBarColor(item);
      }
    }

    private void UpdateBarContainer()
    {
      foreach(SimpleBar item in Bars)
      {
        item.ShowContainer = ShowBarContainer;
      }
    }

    private DesignerColor GetMixedBarColor(SimpleBar bar)
    {
      // A data item's own colour wins; only uncoloured items fall back to the sign colour, then to
      // GetBarColor.
      if(bar.BarColor != null)
        return bar.BarColor;
      else if(bar.IsPositiveBar)
        return PositiveBarColor ?? GetBarColor(bar);
      else
        return NegativeBarColor ?? GetBarColor(bar);
    }

    private DesignerColor GetBarColor(Bar bar)
    {
      // Callers here pass only SimpleBar items, so the casts below hold. Bounds are inclusive:
      // with the defaults, 0.25 takes BadColor, 0.5 takes WarningColor, and anything above
      // WarningValue takes OKColor.
      if (!UseThresholdValues)
        return bar.BarColor ?? BarColor;
      else if (((SimpleBar)bar).ActualValue <= BadValue)
        return BadColor;
      else if (((SimpleBar)bar).ActualValue <= WarningValue)
        return WarningColor;
      else
        return OKColor;
    }

    #endregion

    #region Bar actions

    internal void HandleBarSelection(Bar bar)
    {
      // Matching is by label and takes the first hit; a summary bar such as "Other 1" has no
      // source item unless one shares that label, so selecting it does nothing.
      var item = DataSource.FirstOrDefault(i => i.Label == bar.Label);

      if(item == null) return;

      if(item.Navigable)
      {
        var contextMenuItemList = new[] 
        {
            new ContextMenuItem(string.Format("Go to {0}", item.Label), i => Host.NavigateTo(item)),
            new ContextMenuItem(string.Format("Browse {0}", item.Label), i => Host.BrowseData(item))
        };

        ContextMenuView vw = new ContextMenuView(contextMenuItemList);
        // The menu closes itself after use, so nothing here has to dismiss it.
        vw.AutoHideMenu = true;
        bar.ShowMenu(vw);
      }
      else
      {
        // Items that cannot be navigated skip the menu and go straight to browsing.
        Host.BrowseData(item);
      }
    }

    #endregion

  }
}
