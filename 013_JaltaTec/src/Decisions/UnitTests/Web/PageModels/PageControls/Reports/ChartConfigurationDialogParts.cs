/*
 * Page objects for the chart settings callout. A shared base locates the callout by CSS class,
 * finds it again whenever the cached element is stale, and exposes the callout's property grid and
 * footer buttons. ChartConfigurationLayer sets named editors in that grid through setters that
 * return the same layer, so calls can be chained. ChartFilterLayer hands out wrappers for the
 * Labels and Series entry filters. Each footer action clicks a button matched by its text and then
 * waits for the spinner to disappear before returning.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System.Linq;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.PageControls.Reports
{
  /// <summary>
  /// Base for the chart callouts; subclasses reach the grid through Content or PropertyGrid and
  /// finish with Save, SaveForAll or Reset.
  /// </summary>
  public abstract class BaseChartLayer : BaseSubPage
  {
    /// <summary>
    /// Cached callout element; null until first use, and replaced once it goes stale.
    /// </summary>
    private IWebElement layer = null;
    public BaseChartLayer(RemoteWebDriver driver) : base(driver)
    {
    }

    /// <summary>
    /// Content and Footer are searched inside Layer on every access, so they follow a callout that
    /// has been found again.
    /// </summary>
    protected IWebElement Content => Layer.FindElementSafeWithWait(By.ClassName("dpc-property-grid"), 10);

    private IWebElement Footer => Layer.FindElementSafeWithWait(By.ClassName("dp-callout-footer"), 10);

    private IWebElement Layer
    {
      get
      {
        if (layer == null || layer.IsStale())
          layer = _driver.GetWaitableDriver().GetElementByCssSelector(".dpc-chart-controls-callout",false);
        return layer;
      }
    }
    /// <summary>
    /// A new BasePropertyGrid is built on each access over the current Content element.
    /// </summary>
    public BasePropertyGrid PropertyGrid => new BasePropertyGrid(_driver, Content);

    /// <summary>
    /// Matching uses string.Equals on the visible text, so it is exact and case-sensitive. When no
    /// button matches, FirstOrDefault returns null and the caller's Click throws a
    /// NullReferenceException.
    /// </summary>
    private IWebElement GetFooterButtonByName(string buttonName) =>
      Footer.FindElementsSafe(By.ClassName("dpc-text-button"))
        .FirstOrDefault(x => x.Text.Equals(buttonName));
    
    public void Save()
    {
      GetFooterButtonByName("SAVE").Click();
      // Waiting for the spinner stops the next test step from touching the grid while the save is
      // still being processed.
      WaitUntilSpinnerGone();
    }

    public void SaveForAll()
    {
      GetFooterButtonByName("SAVE FOR ALL").Click();
      WaitUntilSpinnerGone();
    }
    public void Reset()
    {
      GetFooterButtonByName("RESET").Click();
      WaitUntilSpinnerGone();
    }
  }

  /// <summary>
  /// Chart settings callout; each setter writes one labelled editor and returns this for chaining.
  /// </summary>
  public class ChartConfigurationLayer : BaseChartLayer
  {
    /// <summary>
    /// Cached on first read of BaseColors and reused after that.
    /// </summary>
    private ColorPaletteEditor baseColors;
    public ChartConfigurationLayer(RemoteWebDriver driver) : base(driver)
    {      
    }
    
    public ChartConfigurationLayer SetShowElementLabels(bool value)
    {
      SetSetting("Show Element Labels", value);
      return this;
    }
    public ChartConfigurationLayer SetShowToolTip(bool value)
    {
      SetSetting("Show Tooltip", value);
      return this;
    }
    public ChartConfigurationLayer SetStackDisplay(bool value)
    {
      SetSetting("Stack Display", value);
      return this;
    }
    public ChartConfigurationLayer SetShowTitle(bool value)
    {
      SetSetting("Show Title", value);
      return this;
    }
    /// <summary>
    /// The value editor is written only when the checkbox is ticked. For example,
    /// SetAxisMinimum(true, 5) ticks "Set Axis Minimum" and types "5" into "Axis Minimum", while
    /// SetAxisMinimum(false) only unticks the box.
    /// </summary>
    public ChartConfigurationLayer SetAxisMinimum(bool isTrue,int? value = null)
    {
      SetSetting("Set Axis Minimum", isTrue);
      if (isTrue)
      {
        SetSetting("Axis Minimum", value);
      }
      return this;
    }
    public ChartConfigurationLayer SetAxisMaximum(bool isTrue, int? value = null)
    {
     // Same pattern as SetAxisMinimum, but the value editor's label here is "Axis Maximum Value".
     SetSetting("Set Axis Maximum", isTrue);
      if (isTrue)
      {
        SetSetting("Axis Maximum Value", value);
      }
      return this;
    }

    /// <summary>
    /// The overload is picked by argument type: a bool goes to a BoolEditor and an int? goes to a
    /// StringEditor.
    /// </summary>
    private void SetSetting(string settingName,bool setting)
    {
      BoolEditor bs = PropertyGrid.GetEditorByDataLabel<BoolEditor>(settingName);
      bs.Value = setting;
    }
    private void SetSetting(string settingName, int? setting)
    {
      StringEditor se = PropertyGrid.GetEditorByDataLabel<StringEditor>(settingName);
      // Clearing first makes the typed text replace the old value rather than being added to it.
      se.Clear();
      se.Text = setting.ToString();
    }

    public ChartConfigurationLayer SetMaxLabelLength(int? value)
    {
      SetSetting("Max Label Length", value);
      return this;
    }
    public ChartConfigurationLayer SetLabelRotation(int? value)
    {
      SetSetting("Label Rotation", value);
      return this;
    }
    public ChartConfigurationLayer SetLegendPosition(LegendPosition position)
    {      
      // Items are chosen by the enum member's name, so each LegendPosition name must match a
      // dropdown entry exactly.
      PropertyGrid.GetEditorByDataLabel<ComboEditor>("Legend Position").ClickOnDropDownButton().SelectItem(position.ToString());
      return this;
    }
    
    public ChartConfigurationLayer PickChartType(ChartTypes type)
    {
      PropertyGrid.GetEditorByDataLabel<ChartTypePickerEditor>("Chart Type").PickType(type);
      return this;
    }
    public ChartConfigurationLayer SetLabelNumberFormat(ChartNumberFormats format,string precision = null)
    {
      SetNumberFormat("Label Format", format, precision);
      return this;
    }
    public ChartConfigurationLayer SetTootipNumberFormat(ChartNumberFormats format, string precision = null)
    {
      SetNumberFormat("Tooltip Format", format, precision);
      return this;
    }
    /// <summary>
    /// Shared by the label and tooltip format setters; editorLabel picks which NumberFormatEditor
    /// inside the "Number Formats" group is changed.
    /// </summary>
    private void SetNumberFormat(string editorLabel, ChartNumberFormats format, string precision = null)
    {
      // The group is expanded first so the editors inside it can be reached.
      PropertyGrid.Expand(new string[] {"Number Formats"},false);
      NumberFormatEditor tooltipFormat = PropertyGrid.GetEditorByDataLabel<NumberFormatEditor>(editorLabel);      
      tooltipFormat.Format.ClickOnArrowIcon();
      tooltipFormat.Format.SelectItem(format.ToString(),false);
      // The decimal dropdown is left untouched when no precision is given.
      if (precision != null)
      {
        tooltipFormat.Decimal.ClickOnArrowIcon();
        tooltipFormat.Decimal.SelectItem(precision,false);
      }
    }

    public ColorPaletteEditor BaseColors
    {
      get
      {
        if(baseColors==null)
          baseColors = PropertyGrid.GetEditorByDataLabel<ColorPaletteEditor>("Base Colors");
        return baseColors;
      }
    }

  }

  /// <summary>
  /// Filter callout exposing the Labels and Series entry filters.
  /// </summary>
  public class ChartFilterLayer : BaseChartLayer
  {
    private ChartEntryFilter labelFilter;
    private ChartEntryFilter seriesFilter;
    public ChartFilterLayer(RemoteWebDriver driver) : base(driver)
    {
    }

    /// <summary>
    /// Finds the field label titled 'Labels', then moves up to its enclosing
    /// .dp-chart-entry-filter; the wrapper is cached after the first lookup.
    /// </summary>
    public ChartEntryFilter LabelFilter
    {
      get
      {
        if (labelFilter == null)
        {
          var filter = Content.FindElementSafeWithWait(By.CssSelector(".dpc-field-label__text[title='Labels']"), 10).FindParent(".dp-chart-entry-filter");
          labelFilter = new ChartEntryFilter(filter,this);
        }
        return labelFilter;
      }
    }
    /// <summary>
    /// Same lookup as LabelFilter, keyed on the 'Series' title.
    /// </summary>
    public ChartEntryFilter SeriesFilter
    {
      get
      {
        if (seriesFilter == null)
        {
          var filter = Content.FindElementSafeWithWait(By.CssSelector(".dpc-field-label__text[title='Series']"), 10).FindParent(".dp-chart-entry-filter");
          seriesFilter = new ChartEntryFilter(filter,this);
        }
        return seriesFilter;
      }
    }
  }
}
