/*
 * Win-loss bars view of a report. It reuses the columns chart and overrides its chart-type value,
 * and exposes a win-loss chart wrapper over the chart container.
 */
#region Imports

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

#endregion

namespace Decisions.UnitTests.Web.PageModels.Report.Views
   {
   public class WinLossBarsChart : ColumnsChart
      {
      protected override string ChartType => "chart-type-win-loss-bars";
      private CommonWinLossChart columnChart = null;

      public WinLossBarsChart(ReportViewer reportViewer) : base(reportViewer) { }

      #region Properties

      public CommonWinLossChart WinLossChart
         {
         get
            {
            // The wrapper is built on first access and the same instance is returned afterwards.
            if (columnChart == null)
               columnChart = new CommonWinLossChart(ChartContainer, this);
            return columnChart;
            }
         }

      #endregion
      }
   }
