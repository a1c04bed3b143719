/*
 * Wraps a bullets chart part and builds its CommonBulletsChart on demand from the part's main
 * container.
 */
using JaltaTec.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Report.Common;

namespace Decisions.UnitTests.Web.PageModels.PageControls.Reports
{
  class BulletsChartPart: BaseChartPart
  {
    private CommonBulletsChart bulletChart = null;
    public BulletsChartPart(BasePage page, string componentId) : base(page, componentId)
    {
    }

    public CommonBulletsChart BulletChart
    {
      get
      {
        // The wrapper is rebuilt when its container element is stale, so callers never act on a
        // wrapper bound to a detached element.
        if (bulletChart == null || bulletChart.IsContainerStale)
          bulletChart = new CommonBulletsChart(MainContainer, this);
        return bulletChart;
      }
    }
  }
}
