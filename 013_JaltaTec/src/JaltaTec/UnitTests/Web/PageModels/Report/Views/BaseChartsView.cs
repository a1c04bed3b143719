using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// Represents the base chart view class for charts
    /// </summary>
    /// <seealso cref="JaltaTec.UnitTests.Web.PageModels.Report.Views.ChartsView" />
    public class BaseChartsView : BaseSubPage
    {
        /// <summary>
        /// The outer chart element, which holds the title, breadcrumb, buttons and no-data message.
        /// </summary>
        protected IWebElement chartContainer;
        /// <summary>
        /// The drawing area inside the container; axis, legend and tooltip lookups are scoped to
        /// it.
        /// </summary>
        protected IWebElement chartMainDiv;
        /// <summary>
        /// Default series colours in the browser's computed rgb format, so they can be compared
        /// directly with CSS values read from the page.
        /// </summary>
        public static string DEFAULT_COLOR_1 = "rgb(79, 98, 196)";
        public static string DEFAULT_COLOR_2 = "rgb(252, 181, 64)";
        public static string DEFAULT_COLOR_3 = "rgb(241, 105, 32)";
        public static string DEFAULT_COLOR_4 = "rgb(214, 61, 40)";

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseChartsView"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="page">The page.</param>
        public BaseChartsView(IWebElement parent, BasePage page) : base(page)
        {
            chartContainer = parent;
            // Looked up once in the constructor and kept, so a re-rendered chart needs a new view
            // instance.
            chartMainDiv = FindElementByCss(chartContainer, ".ChartMainDiv",true);
        }



        /// <summary>
        /// Determines whether this instance is view loaded.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsViewLoaded()
        {
            bool result = false;
            WaitUntil(() =>
            {
                // The result is recorded on each poll so that a timeout still returns the last
                // observed state instead of throwing.
                return result = chartMainDiv != null && chartMainDiv.Displayed;
            }, TimeSpan.FromSeconds(5));
            return result;
        }

        /// <summary>
        /// Determines whether this chart view is the view type.
        /// </summary>
        /// <param name="types">The <see cref="T:ChartTypes"/></param>
        /// <returns>
        ///   <c>true</c> if [is chart view type] [the specified types]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsChartTypeLoaded(ChartTypes types)
        {
            string chartType = string.Empty;

            // Multi-word enum names need hyphenated ids; any other value is lower-cased, so a new
            // enum member must already match its id in that form.
            switch (types)
            {
                case ChartTypes.StackedBars:
                    chartType = "stacked-bars";
                    break;
                case ChartTypes.MixedBars:
                    chartType = "mixed-bars";
                    break;
                case ChartTypes.SimpleBars:
                    chartType = "simple-bars";
                    break;
                case ChartTypes.WinLossBars:
                    chartType = "win-loss-bars";
                    break;
                default:
                    chartType = types.ToString().ToLower();
                    break;
            }
            
            // Waits up to 10 seconds for the marker with the type id, for example
            // "chart-type-stacked-bars".
            IWebElement identify = chartMainDiv.FindElementSafeWithWait(By.CssSelector($"[data-chart-type-id = 'chart-type-{chartType}']"), 10);
            return identify != null && identify.Displayed;
        }

        #region General Chart Actions
        #region Title Related Operations
        private IWebElement TitleElement => chartContainer.FindElementSafe(By.ClassName("dpc-chart-header"));
        public bool IsTitleDisplayed => TitleElement != null && TitleElement.Displayed;

        public string Title => TitleElement.Text;

        public void AssertTitleStyle(string css, string value, string message)
        {
            AssertCssValue(TitleElement, css, value, message, 2, true);
        }
        #endregion
        #region ShowData Related Operations
        private IWebElement ShowDataElement()
        {
            // The show-data button only appears while the pointer is over the chart, so every
            // lookup hovers first.
            chartContainer.Hover();
            return chartContainer.FindElementSafe(By.ClassName("dpc-chart-control-buttons__show-data-button"));
        }

        /// <summary>
        /// Each call hovers and searches again, so this returns the state at the moment of the call
        /// without waiting.
        /// </summary>
        public bool IsShowDataButtonHidden => ShowDataElement() == null || !ShowDataElement().Displayed;
        public bool IsShowDataButtonDisplayed 
        { 
            get 
            {
                bool result=false;
                WaitUntil(() =>
                {
                    return result = ShowDataElement() != null && ShowDataElement().Displayed;
                },TimeSpan.FromSeconds(5));
                return result;
            }
        }
        public void ClickOnShowDataButton()
        {
            ShowDataElement().Click();
        }
        public void AssertShowDataStyle(string css, string value, string message)
        {
            AssertCssValue(ShowDataElement(), css, value, message, 2, true);
        }
        #endregion
        #region BreadcrumbOperations
        private IWebElement BreadCrumb => chartContainer.FindElementSafe(By.ClassName("breadcrumbParent"));
        public bool IsBreadCrumbDisplayed()
        {
            return BreadCrumb != null && BreadCrumb.Displayed;
        }
        public string BreadCrumbPath => BreadCrumb.Text;

        public void NavigateTo(string navigationText)
        {
            IWebElement[] crumbs = BreadCrumb.FindElementsSafe(By.ClassName("breadcrumb")).ToArray();
            // Throws if no crumb text matches exactly, since the click is made on a null element.
            crumbs.FirstOrDefault(i => i.Text == navigationText).Click();
        }
        #endregion

        #region Axis related operations
        /// <summary>
        /// Gets the element related to all axis labels [Includes Y & Axis labels]
        /// </summary>
        /// <value>
        /// The Arry of <see cref="IWebElement"/> the axis labels
        /// </value>
        protected virtual IWebElement[] AllAxisLabel => chartMainDiv.FindElementsSafe(By.ClassName("dp-chart-axis-tick__text")).ToArray();

        /// <summary>
        /// Gets the element related to all Y axis labels
        /// </summary>
        /// <value>
        /// The Arry of <see cref="IWebElement"/> the Y axis labels
        /// </value>
        protected virtual IWebElement[] Y_AxisLabels => AllAxisLabel.Where(x => x.GetAttribute("dominant-baseline") == "central").ToArray();
        /// <summary>
        /// Gets the element related to all X axis labels
        /// </summary>
        /// <value>
        /// The Arry of <see cref="IWebElement"/> the X axis labels
        /// </value>
        protected virtual IWebElement[] X_AxisLabels => AllAxisLabel.Where(x => x.GetAttribute("dominant-baseline") == "text-before-edge").ToArray();
        /// <summary>
        /// Gets the element related to all legend boxes
        /// </summary>
        /// <value>
        /// The Arry of <see cref="IWebElement"/> of Legend box
        /// </value>
        protected virtual IWebElement[] LegendBoxes => chartMainDiv.FindElementsSafe(By.CssSelector("rect[width='20']")).ToArray();
        /// <summary>
        /// Gets the element related to y axis container [g] element.
        /// </summary>
        /// <value>
        /// The element <code>IWebElement</code> related to the Y axis container.
        /// </value>
        protected virtual IWebElement YaxisContainer => chartMainDiv.FindElementSafeWithWait(By.CssSelector("g[transform='translate(0,0)']:not(.dp-chart-axis-tick)"),10);
        /// <summary>
        /// Gets the element related to x axis container [g] element.
        /// </summary>
        /// <value>
        /// The element <code>IWebElement</code> related to the x axis container.
        /// </value>
        protected virtual IWebElement XaxisContainer => chartMainDiv.FindElementSafeWithWait(By.CssSelector($"g[transform='translate(0,{YaxisContainer.Size.Height})']"),10);

        /// <summary>
        /// Gets the texts of all the Legends
        /// </summary>
        /// <value>
        /// The collection of the string for the currently displayed legend box texts in the chart
        /// </value>
        protected virtual string[] LegendTexts => LegendBoxes.Select(x => x.FindSibling("text").Text.Trim()).ToArray();

        /// <summary>
        /// Gets the total count of axis labels.
        /// </summary>
        /// <value>
        /// The total count of axis labels.
        /// </value>
        public int TotalAxisLabelCount => AllAxisLabel.Count();
        /// <summary>
        /// Asssert the axis label count.
        /// </summary>
        /// <param name="expectedCount">The expected count.</param>
        /// <param name="failMessage">The fail message.</param>
        /// <param name="timeout">The timeout in seconds</param>
        public void AsssertAxisLabelCount(int expectedCount,string failMessage,int timeout=10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = TotalAxisLabelCount == expectedCount;
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected count as '{expectedCount}' but getting {TotalAxisLabelCount}'");
        }
        /// <summary>
        /// Asserts the axis labels for based on the Axis.
        /// <para> Asserting the Axis label exact count and ordering.</para>
        /// </summary>
        /// <param name="labels">The labels.</param>
        /// <param name="forAxis_Y">if set to <c>true</c> [for axis_ y], will consider the Y Axis else X Axis.</param>
        /// <param name="timeout"></param>
        public void AssertAxisLabels(string[] labels, bool forAxis_Y=true, int timeout = 10)
        {
            string[] axis_texts = new string[0];
            bool isMatched = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // Y labels are reversed so the expected array is listed top to bottom,
                    // matching how the chart reads.
                    axis_texts = forAxis_Y ? Y_AxisLabels.Select(x => x.Text.Trim()).Reverse().ToArray() : X_AxisLabels.Select(x => x.Text.Trim()).ToArray();
                    // Polled until the labels match in both count and order or the timeout runs
                    // out; the last texts read are kept for the failure message.
                    return isMatched = axis_texts.SequenceEqual(labels);
                }, TimeSpan.FromSeconds(timeout));
            });
            FrameworkUnitTestAssertion.Assert(isMatched, "Fail: Y Axis is labels not matching, Expected " + String.Join(", ", labels) + ", Actaul: " + String.Join(", ", axis_texts));
        }

        /// <summary>
        /// Asserts the legends.
        /// <para>Assert legend count and ordering of legend labels</para>
        /// </summary>
        /// <param name="legends">The legends.</param>
        public void AssertLegends(string[] legends, int timeout = 10)
        {
            bool isMatched = false;
            WaitUntil(() =>
            {
                return isMatched = LegendTexts.SequenceEqual(legends);
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(isMatched, "Fail: Legends not matching, Expected " + String.Join(", ", legends) + ", Actaul: " + String.Join(", ", LegendTexts));
        }

        /// <summary>
        /// Asserts the axis legend.
        /// </summary>
        /// <param name="legendText">The legend text.</param>
        /// <param name="forXaxis">if set to <c>true</c> for x axis, otherwise Y Axis legend container</param>
        public void AssertHasAxisLegend(string legendText, bool forXaxis = true)
        {
            IWebElement axis = forXaxis ? XaxisContainer : YaxisContainer;
            IWebElement legend = axis.FindElementSafeWithWait(By.CssSelector("text:not(.dp-chart-axis-tick__text)"), 10);
            FrameworkUnitTestAssertion.AssertNotNull(legend, $"Fail: No legend element found for {(forXaxis ? 'X' : 'Y')}-Axis");
            string actualLegend = legend.Text.Trim();
            FrameworkUnitTestAssertion.Assert(actualLegend.Equals(legendText), $"Fail: Legend text not matched, Expected: '{legendText}', Actual: '{actualLegend}'");
        }
        /// <summary>
        /// Asserts the axis label orientation.
        /// </summary>
        /// <param name="orientation">The orientation.</param>
        /// <param name="forXaxis">if set to <c>true</c> for x axis, otherwise Y Axis labels Orientation</param>
        public void AssertAxisLabelOrientation(int orientation, bool forXaxis = true)
        {
            // Only the first label is checked, and this throws when the axis has no labels.
            IWebElement label = forXaxis ? X_AxisLabels[0] : Y_AxisLabels[0];
            string transform = label.GetAttribute("transform");
            // A plain substring test, so an orientation of 4 would also match a rotate(45)
            // transform.
            FrameworkUnitTestAssertion.Assert(transform.Contains($"rotate({orientation})"), $"Fail: Label orientation not matched for {(forXaxis ? 'X' : 'Y')}-Axis.");
        }
        /// <summary>
        /// Gets the axis label based on label Text .
        /// </summary>
        /// <param name="labelText">The label text.</param>
        /// <returns></returns>
        protected IWebElement GetAxisLabel(string labelText)
        {
            IWebElement axisLabel = null;
            DoSafeFromStaling(() =>
            {
                // Each label is scrolled into view before its text is read, because text from an
                // off-screen label may not be returned correctly.
                axisLabel = AllAxisLabel.FirstOrDefault(i => i.ScrollTo().Text == labelText);
            });
            return axisLabel;
        }
        /// <summary>
        /// Determines whether [is axis label is present with the given label text].
        /// </summary>
        /// <param name="labelText">The label text.</param>
        /// <param name="timeout"> The timeout in seconds</param>
        /// <returns>
        ///   <c>true</c> if [is axis label present] [the specified label text]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasAxisLabel(string labelText, int timeout=10)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    // The label is searched twice per poll; a re-render between the two lookups is
                    // tolerated by the surrounding stale guard.
                    return result = GetAxisLabel(labelText) != null && GetAxisLabel(labelText).Displayed;
                }, TimeSpan.FromSeconds(timeout));
               
            });
            return result;
        }

        public void AssertAxisLabelStyle(string labelText, string css, string value, string message)
        {
            AssertCssValue(GetAxisLabel(labelText), css, value, message, 2, true);
        }
        #endregion
        #region Tooltip Related Operations 
        /// <summary>
        /// The tooltip is recognised only by a pointer-events inline style, which is how it differs
        /// from other divs in the chart.
        /// </summary>
        private IWebElement ToolTip => chartMainDiv.FindElementSafe(By.CssSelector("div[style*='pointer-events']"));

        public bool IsToolTipDisplayed()
        {
            bool result = false;
            WaitUntil(() =>
            {
                // Requires a span inside the tooltip, so an empty tooltip shell does not count as
                // displayed.
                return result = ToolTip != null && ToolTip.Displayed && ToolTip.FindElementSafe(By.TagName("span")) != null;
            }, TimeSpan.FromSeconds(5));
            return result;
        }

        public string ToolTipText => ToolTip.Text.Trim();

        public void AssertTootipText(string expectedText)
        {
            string actual_text = ToolTipText;
            FrameworkUnitTestAssertion.Assert(actual_text.Equals(expectedText), $"Fail: Tool-tip text not matched, Expected: '{expectedText}', Actual: '{actual_text}'");
        }
        #endregion

        public void AssertChartContainerStyle(string css, string value, string message)
        {
            AssertCssValue(chartMainDiv, css, value, message, 2, true);
        }
        #endregion
        #region NoData Operations
        public bool HasNoDataWithWait(int timeoutInSeconds = 5)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    IWebElement noData = chartContainer.FindElementSafe(By.ClassName("dp-chart-no-data__message"));
                    return result = noData != null && noData.Displayed;
                }, TimeSpan.FromSeconds(timeoutInSeconds));
            });
            return result;
        }
        #endregion

        #region Common Bar Chart Operations

        /// <summary>
        /// Gets the tranform value either for X-Axis or Y-Axis for the given tracker
        /// </summary>
        /// <param name="element">The <see cref="IWebElement"/></param>
        /// <param name="X_Axis">if true, get for x-axis</param>
        /// <returns>The transfrom value</returns>
        protected decimal GetTransformValue(IWebElement element, bool X_Axis = true)
        {
            string value = null;
            // Splits the parent group's transform on anything that is not a digit or dot, so
            // "translate(12.5,40)" gives 12.5 for X and 40 for Y; minus signs are dropped, so
            // negative offsets read as positive.
            var regex = Regex.Split(element.FindParent("g").GetAttribute("transform"), @"[^0-9\.]+").Where(i => i != string.Empty);
            value = X_Axis ? regex.FirstOrDefault() : regex.LastOrDefault();
            // Converting null gives 0, so a transform without numbers is read as position 0.
            return Convert.ToDecimal(value);
        }
        /// <summary>
        /// Finds the tracker by X and Y axis labels.
        /// </summary>
        /// <param name="listOfTrackers">The list of trackers.</param>
        /// <param name="x_Label">The x label.</param>
        /// <param name="y_Label">The y label.</param>
        /// <returns></returns>
        protected IWebElement FindTrackerByAxisLabels(IWebElement[] listOfTrackers, string x_Label, string y_Label)
        {
            decimal x_LabelTransfromValue = GetTransformValue(GetAxisLabel(x_Label));
            decimal y_LabelTransfromValue = GetTransformValue(GetAxisLabel(y_Label), false);

            IWebElement tracker = null;
            foreach (IWebElement item in listOfTrackers)
            {
                decimal x_Value = GetTransformValue(item);
                decimal y_Value = GetTransformValue(item, false);

                decimal x_offset = x_Value - x_LabelTransfromValue;
                decimal y_offset = y_Value - y_LabelTransfromValue;
                // A tolerance of 2 pixels on each axis absorbs rounding between the label and bar
                // positions.
                bool x_flag = x_offset <= 2 && x_offset >= -2;
                bool y_flag = y_offset <= 2 && y_offset >= -2;
                // The loop does not stop at the first hit, so when several trackers fit, the last
                // one is returned.
                if (x_flag && y_flag)
                    tracker = item;
            }
            return tracker;
        }
        #endregion
        #region Legend Related Operations
        public bool MatchLegendPosition(LegendPosition position)
        {
            bool isMatched = false;
            // The first g in the chart is taken as the plot area that the legend is compared
            // against.
            IWebElement xAxisContainer = chartMainDiv.FindElementSafeWithWait(By.TagName("g"), 10);
            if (LegendBoxes.Count() > 0)
            {
                IWebElement legend_Box = LegendBoxes[0].FindParent("g");
                Point xAxisLocation = xAxisContainer.Location;
                Point legend_BoxLoaction = legend_Box.Location;

                double xAxisValue = 0, legend_BoxValue = 0;
                switch (position)
                {
                    //Y-Axis 
                    case LegendPosition.South:
                        xAxisValue = (xAxisLocation.Y + xAxisContainer.Size.Height);
                        legend_BoxValue = (legend_BoxLoaction.Y + legend_Box.Size.Height);
                        break;
                    case LegendPosition.North:
                        xAxisValue = xAxisLocation.Y;
                        legend_BoxValue = legend_BoxLoaction.Y;
                        break;
                    //X-Axis
                    case LegendPosition.East:
                        xAxisValue = (xAxisLocation.X + xAxisContainer.Size.Width);
                        legend_BoxValue = (legend_BoxLoaction.X + legend_Box.Size.Width);
                        break;
                    case LegendPosition.West:
                        xAxisValue = xAxisLocation.X;
                        legend_BoxValue = legend_BoxLoaction.X;
                        break;
                    case LegendPosition.Off:
                        return false;

                }
                // The legend counts as placed when its matching edge lies within 2 pixels of the
                // plot area's edge.
                double result = xAxisValue - legend_BoxValue;
                isMatched = WebTestsHelper.IsBetween(result, -2, 2);
            }
            else
            {
                // No legend swatches is a match only when the expected position is Off.
                isMatched = position == LegendPosition.Off;
            }
            return isMatched;
        }
        #endregion
    }
}
