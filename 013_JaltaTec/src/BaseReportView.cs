using JaltaTec.UnitTests.Web.
PageModels.PageControls;
using JaltaTec.UnitTests.Web.
PageModels.Common;
using JaltaTec.UnitTests.Web.
PageModels.Report.Common;
using TorveNor;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.
PageModels.Report.Views;

/// <summary>
/// Abstract class which decleare all functionality and propert of Report View
/// </summary>
public abstract class BaseReportView : BaseSubPage
{
    private ReportViewer reportViewer;
    private IWebElement reportView = null;
    private string reportViewSelector = string.Empty;

    /// <summary>
    /// Initialize single report view Object mapped with .reportViewer class of WebElement
    /// </summary>
    /// <param name="reportViewer"></param>
    /// <param name="selector"></param>
    public BaseReportView(ReportViewer reportViewer, string selector) : base(reportViewer)
    {
        reportViewSelector = selector;
        this.reportViewer = reportViewer;
    }

    /// <summary>
    /// The reference to Report view element identified by .reportViewer
    /// </summary>
    public IWebElement ReportView
    {
        get
        {
            // The cached element is looked up again when missing or stale, so a re-rendered view
            // is found afresh; the selector is a class name, so a "." is prefixed.
            if (reportView == null || reportView.IsStale())
                reportView = FindElementByCss(reportViewer.ReportViewerElement, "."+ reportViewSelector , true);
            return reportView;
        }
    }

    /// <summary>
    /// Implicitly Wait for Page Element To be available and return true if get available
    /// </summary>
    /// <returns></returns>
    public virtual bool IsViewLoaded(){
        // The lambda assigns result on each poll, so the method returns the last value seen, which
        // stays false if the wait ends without the view showing.
        bool result=false;
        WaitUntil(() =>  result = ReportView.Displayed);
        return result;
    }


    public Size GetSize(int timeOut = 1)
    {
        // The wait is for a non-zero width and height, since a view that is present but not yet
        // laid out reports a zero size; timeOut is in seconds.
        WaitUntil(()=> ReportView.Size.Height > 0 && ReportView.Size.Width > 0,TimeSpan.FromSeconds(timeOut));
        return ReportView.Size;
    }

    /// <summary>
    /// retrieve the row element according to its id
    /// </summary>
    /// <param name="rowID"></param>
    /// <returns>IWebElement</returns>
    protected virtual IWebElement GetRowByID(string rowID)
    {
        IWebElement row = null;
        // The lookup runs inside the staling guard so that a row re-rendered between finding and
        // use is looked up again; the exception reports a missing row instead of returning null.
        WebTestsHelper.DoSafeFromStaling(WaitableDriver, ()=>
        {
            row = ReportView.FindElementSafe(By.CssSelector("tr[rowid='" + rowID + "']"));
            if (row == null) throw new Exception("Row with rowId: " + rowID + " is not found");
        });
        return row;
    }

    /// <summary>
    /// retrieve the row element according to its row Index(0 based)
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <returns>IWebElement</returns>
    protected virtual IWebElement GetRowByIndex(int rowIndex)
    {
        IWebElement row = null;
        WebTestsHelper.DoSafeFromStaling(WaitableDriver, ()=>
        {
            // Only rows with the jqgrow class are counted, so rowIndex is 0 based over data rows;
            // an index past the end throws from the list indexer before the null check is reached.
            row = ReportView.FindElementsSafe(By.CssSelector("tr.jqgrow"))[rowIndex];
            if (row == null) throw new Exception(string.Format("Row with rowIndex: {0} is not found", rowIndex));
        });
        return row;
    }

    /// <summary>
    /// Wait for the row element with the given id and check whether it is visible currenly or not
    /// </summary>
    /// <param name="rowId"></param>
    /// <returns></returns>
    public bool IsRowVisible(string rowId,int timeout = 5)
    {
        // The row is looked up again after the wait, because the element seen inside the wait may
        // be stale by the time the result is read.
        WaitUntil(() => GetRowByID(rowId).Displayed, TimeSpan.FromSeconds(timeout));
        return GetRowByID(rowId).Displayed;
    }

    /// <summary>
    /// Wrapper method to get Row From index and check whether visible currenly or not
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <returns></returns>
    public bool IsRowVisibleWithIndex(int rowIndex)
    {
        WaitUntil(() => GetRowByIndex(rowIndex).Displayed, TimeSpan.FromSeconds(5));
        return GetRowByIndex(rowIndex).Displayed;
    }


    /// <summary>
    /// Override this method in child classes for selecting Row element based on row id in child classes
    /// </summary>
    /// <param name="rowId"></param>
    /// <returns></returns>
    public virtual void SelectRowById(string rowId)
    {
        GetRowByID(rowId).Click();
    }
    public void ContextClickOnRow(string rowId)
    {
        // A right-click is sent through an Actions chain because IWebElement has no context-click
        // method.
        new Actions(_driver).
            ContextClick(GetRowByID(rowId)).
            Build().
            Perform();
    }

    /// <summary>
    /// Override this method in child classes to scroll to specific Row element based on row id in child classes
    /// </summary>
    /// <param name="rowId"></param>
    /// <returns></returns>
    public virtual void ScrollToRow(string rowId)
    {
        GetRowByID(rowId).ScrollTo();
    }
    /// <summary>
    /// rbgaValue must match the browser's computed CSS string exactly, for example "rgba(255, 0, 0,
    /// 1)".
    /// </summary>
    public virtual void AssertRowBackgroundColor(string rowId, string rbgaValue, string message)
    {
        AssertCssValue(GetRowByID(rowId), "background-color", rbgaValue, message);

    }
    public virtual void AssertRowForegroundColor(string rowId, string rbgaValue, string message)
    {
        AssertCssValue(GetRowByID(rowId), "color", rbgaValue, message);
    }
    protected IWebElement GetCellById(string rowID)
    {
        // Only the first td of the row is used, so the cell colour asserts check the first column
        // only.
        var cell = GetRowByID(rowID).FindElementSafe(By.TagName("td"));
        if (cell == null) throw new Exception("Cell with rowId: " + rowID + " is not found");
        return cell;
    }
    public void AssertCellBackgroundColor(string rowId, string rbgaValue, string message)
    {
        AssertCssValue(GetCellById(rowId), "background-color", rbgaValue, message);
    }
    public void AssertCellForegroundColor(string rowId, string rbgaValue, string message)
    {
        AssertCssValue(GetCellById(rowId), "color", rbgaValue, message);
    }

    /// <summary>
    /// The action bar is looked up inside the row, so it holds only for rows that render an
    /// action-bar-holder.
    /// </summary>
    public BaseActionBar ActionBar(string rowId)
    {
        return new BaseActionBar(reportViewer, 
            GetRowByID(rowId).FindElementSafe(By.ClassName("action-bar-holder")));
    }

    #region No Data, Actions on no data

    protected virtual IWebElement NoDataElement()
    {
        // Returns null when the view shows no "no data" element, so callers must handle null.
        return ReportView.FindElementSafe(By.ClassName("NoDataavailable"));
    }

    /// <summary>
    /// Wait is returning true is NoDataElement not null and displayed
    /// </summary>
    /// <param name="timeoutInSeconds"></param>
    /// <returns></returns>
    public bool HasNoDataWithWait(int timeoutInSeconds=5)
    {
        bool result = false;
        // The wait runs inside the staling guard because the no-data element can be replaced while
        // the report reloads; result keeps the last polled value, so it is false on timeout.
        DoSafeFromStaling(() => WaitUntil(() =>
        {
            var noDateElement = this.NoDataElement();
            return result = (noDateElement != null && noDateElement.Displayed);
        }, TimeSpan.FromSeconds(timeoutInSeconds)));
        return result;
    }

    /// <summary>
    /// NoData Message
    /// </summary>
    /// <returns></returns>
    public string GetNoDataMessage()
    {
        // Throws when the no-data element is absent, because NoDataElement returns null in that
        // case.
        return NoDataElement().Text.Trim();
    }

    /// <summary>
    /// Get The NoData Message witih timeout to wait if message not matched with expeceted value
    /// </summary>
    /// <param name="expectedValue"></param>
    /// <param name="timeOut"></param>
    /// <returns></returns>
    public bool MatchNoDataMessageWithWait(string expectedValue,int timeOut)
    {
        WaitUntil(() =>
        {
            return GetNoDataMessage() == expectedValue;
        }, TimeSpan.FromSeconds(timeOut));

        // The message is read again after the wait, so the return value is true only when it
        // matches at that moment.
        return GetNoDataMessage() == expectedValue;
    }

    /// <summary>
    /// Assert The NoData element Style
    /// </summary>
    /// <param name="cssProperty"></param>
    /// <param name="cssValue"></param>
    /// <param name="failMessage"></param>
    public void AssertNoDataMessageStyle(string cssProperty, string cssValue, string failMessage)
    {
        AssertCssValue(NoDataElement(), cssProperty , cssValue, failMessage);
    }

    #endregion
    /// <summary>
    /// A new PaginationBar is built on each access, so it always wraps the current ReportView
    /// element.
    /// </summary>
    public PaginationBar Pagination => new PaginationBar(reportViewer, ReportView,".pagination-bar");

}
