/*
 * Page object for a report's chart view. It waits for the view to load, and setting Type builds
 * the matching chart object, which the typed properties below hand out. Each chart subclass
 * overrides ChartType, and ChartMainDiv uses that value to find the div under .ChartContainer
 * whose data-chart-type-id matches, caching the element until it goes stale. The back button is
 * found inside that div, so path checks and GoBack depend on the same chart type.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.Extensions;
using System;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Interactions;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class ChartsView : BaseReportView
    {
        private const string CHARTS_SELECTOR = "chartView";

        protected ReportViewer reportViewer;
        /// <summary>
        /// Cache for ChartMainDiv; only that property refreshes it.
        /// </summary>
        private IWebElement chartMainDiv; 


        private ChartTypes chartType;
        /// <summary>
        /// Subclasses override this with their own data-chart-type-id value; the base value selects
        /// the areas chart.
        /// </summary>
        protected virtual string ChartType => "chart-type-areas";
        /// <summary>
        /// Set only by the Type setter; the typed accessors read it.
        /// </summary>
        private ChartsView ChartView { get; set; }

        public ChartsView(ReportViewer reportViewer) : base(reportViewer, CHARTS_SELECTOR)
        {
            this.reportViewer = reportViewer;
        }

        protected IWebElement ChartContainer => FindElementByCss(ReportView, ".ChartContainer");

        public override bool IsViewLoaded()
        {
            var result = false;
            // WaitUntilSpinnerGone runs on every poll before the check, and result keeps the value
            // of the last poll, which is what gets returned.
            reportViewer.WaitUntil(() => {
                WaitUntilSpinnerGone();
                return result = ReportView.Displayed && ReportView.HasClass(CHARTS_SELECTOR);
            });
            return result;
        }

        public ChartTypes Type
        {
            get
            {
                return chartType;
            }
            set
            {
                chartType = value;

                // Each case creates a new chart object bound to the same ReportViewer; a value
                // with no case changes chartType but leaves the previous ChartView in place.
                switch (chartType)
                {
                    case ChartTypes.Areas:
                        ChartView = new AreasChart(reportViewer);
                        break;
                    case ChartTypes.Bars:
                        ChartView = new BarsChart(reportViewer);
                        break;
                    case ChartTypes.Bubbles:
                        ChartView = new BubblesChart(reportViewer);
                        break;
                    case ChartTypes.Columns:
                        ChartView = new ColumnsChart(reportViewer);
                        break;
                    case ChartTypes.Dots:
                        ChartView = new DotsChart(reportViewer);
                        break;
                    case ChartTypes.Lines:
                        ChartView = new LinesChart(reportViewer);
                        break;
                    case ChartTypes.Pies:
                        ChartView = new PiesChart(reportViewer);
                        break;
                    case ChartTypes.Rings:
                        ChartView = new RingsChart(reportViewer);
                        break;
                    case ChartTypes.StackedBars:
                        ChartView = new StackedBarsChart(reportViewer);
                        break;
                    case ChartTypes.MixedBars:
                        ChartView = new MixedBarsChart(reportViewer);
                        break;
                    case ChartTypes.SimpleBars:
                        ChartView = new SimpleBarsChart(reportViewer);
                        break;
                    case ChartTypes.WinLossBars:
                        ChartView = new WinLossBarsChart(reportViewer);
                        break;
                    case ChartTypes.Bullets:
                        ChartView = new BulletsChart(reportViewer);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Each accessor casts with as, so it yields null unless ChartView is that class or derives
        /// from it; after Type = Columns, Bars also returns the ColumnsChart, because ColumnsChart
        /// derives from BarsChart.
        /// </summary>
        public AreasChart Areas => ChartView as AreasChart;
        public BarsChart Bars => ChartView as BarsChart;
        public BubblesChart Bubbles => ChartView as BubblesChart;
        public ColumnsChart Columns => ChartView as ColumnsChart;
        public DotsChart Dots => ChartView as DotsChart;
        public LinesChart Lines => ChartView as LinesChart;
        public PiesChart Pies => ChartView as PiesChart;
        public RingsChart Rings => ChartView as RingsChart;
        public StackedBarsChart StackedBars => ChartView as StackedBarsChart;
        public MixedBarsChart MixedBars => ChartView as MixedBarsChart;
        public SimpleBarsChart SimpleBars => ChartView as SimpleBarsChart;
        public WinLossBarsChart WinLossBars => ChartView as WinLossBarsChart;
        public BulletsChart Bullets => ChartView as BulletsChart;
        public virtual bool IsTypeViewLoaded()
        {
            var result = false;
            reportViewer.WaitUntil(() => {
                // Polls for up to 5 seconds; ChartMainDiv is re-evaluated each time, so a missing
                // or stale element is looked up again.
                return result = ChartMainDiv is not null && ChartMainDiv.Displayed;
            }, TimeSpan.FromSeconds(5));
            return result;
        }
        protected IWebElement ChartMainDiv
        {
            get
            {
                // A null cache or a stale element triggers a new lookup; otherwise the same
                // element is reused across calls.
                if (chartMainDiv == null || chartMainDiv.IsStale())
                    chartMainDiv = FindElementByCss(ChartContainer, $"[data-chart-type-id = '{ChartType}']");
                return chartMainDiv;
            }
        }
        /// <summary>
        /// Overrides NoDataElement to look for the chart no-data message class under the report
        /// view.
        /// </summary>
        protected override IWebElement NoDataElement()
        {
            return ReportView.FindElementSafe(By.ClassName("dp-chart-no-data__message"));
        }

        /// <summary>
        /// Looked up again on every access with 10 passed to FindElementSafeWithWait, so
        /// GoBackButtonDisplayed does two separate lookups.
        /// </summary>
        private IWebElement BackButton => ChartMainDiv.FindElementSafeWithWait(By.ClassName("dpc-chart-control-buttons__go-back-button"), 10);

        public void AssertGoneToPath(string pathName)
        {
            // The button's visible text is taken as the current path and must equal pathName
            // exactly.
            var actualPath = BackButton.Text;
            FrameworkUnitTestAssertion.Assert(actualPath.Equals(pathName), $"Fail: Go to path is not matching, Expected: {pathName}, Actual: {actualPath}");
        }

        public bool GoBackButtonDisplayed => BackButton != null && BackButton.Displayed;
        public void GoBack()
        {
            BackButton.Click();
        }
    }
}
