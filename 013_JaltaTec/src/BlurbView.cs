/*
 * Maps the blurb report view, in which each blurb is an element with class blurb-data-container
 * whose trimmed text serves as that row's value. Every read goes through the Rows property, which
 * searches the view again on each access, so counts and values always reflect the page at the
 * moment of the call. The checking methods share one pattern: wait for a condition until a
 * timeout, then evaluate it again so the return value or assertion comes from the page's state
 * after the wait.
 */
using JaltaTec.UnitTests.Web.
PageModels.Common;
using JaltaTec.UnitTests.Web.
PageModels.Report.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.
PageModels.Report.Views;

/// <summary>
/// Blurb View Mapping for Page Model
/// </summary>
public class BlurbView : BaseReportView, IRowsValueProvider
{
    /// <summary>
    /// Used twice: the base class prefixes it with a dot to locate the view element, and
    /// IsViewLoaded checks that the same class is still on that element.
    /// </summary>
    private const string BLURB_SELCTOR = "blurbview";
    /// <summary>
    /// Kept here because the base class's copy is private, and IsViewLoaded calls WaitUntil on the
    /// viewer itself.
    /// </summary>
    private ReportViewer reportViewer;
    public BlurbView(ReportViewer reportViewer) : base(reportViewer, BLURB_SELCTOR)
    {
        this.reportViewer = reportViewer;
    }

    public override bool IsViewLoaded()
    {
        // Waits up to five seconds for the view to be both displayed and still carrying the blurb
        // class, then repeats the test for the result.
        reportViewer.WaitUntil(() => ReportView.Displayed && ReportView.HasClass(BLURB_SELCTOR),TimeSpan.FromSeconds(5));

        return ReportView.Displayed && ReportView.HasClass(BLURB_SELCTOR);
    }
    /// <summary>
    /// Fetching the Rows from the Wed Page
    /// </summary>
    private IWebElement[] Rows
    {
        get
        {
            // Searches again on every access rather than caching, so callers never hold elements
            // from an earlier render.
            return ReportView.FindElementsSafe(By.CssSelector(".blurb-data-container")).ToArray();
        }
    }
    #region BLURB VIEW ExtraAction

    /// <summary>
    /// Keeps page order, which the sequence comparisons below depend on.
    /// </summary>
    private string[] GetAllRowsValue()
    {
        List<string> rowsValue = new List<string>();
        foreach (var currentRow in Rows)
        {
            rowsValue.Add(currentRow.Text.Trim());
        }
        return rowsValue.ToArray();
    }

    /// <summary>
    /// Match the Rows Value with expected Values
    /// </summary>
    /// <param name="rowValues"></param>
    /// <returns></returns>
    public bool HasExpectedRowsValue(params String[] rowValues)
    {
        // Requires the same count, the same order and exact text after trimming; for example,
        // expected {"A","B"} against page values {"B","A"} gives false.
        return rowValues.SequenceEqual(GetAllRowsValue());
    }
    /// <summary>
    /// Assert Rows Value with Expected Rows Valye
    /// </summary>
    /// <param name="rowValues"></param>
    /// <param name="failMessage"></param>
    /// <param name="timeOut"></param>
    public void AssertExpectedRowValues(String[] rowValues, string failMessage,int timeOut =2)
    {
        WaitUntil(()=>
        {
            // Polled until it matches or timeOut seconds pass; the default is two.
            return GetAllRowsValue().SequenceEqual(rowValues);
        },TimeSpan.FromSeconds(timeOut));
        
        if (!rowValues.SequenceEqual(GetAllRowsValue()))
        {
            // The message lists both sequences comma-separated, for example "msg , Expected : A,
            // B, Actual : A".
            throw new FrameworkAssertion(failMessage +" , Expected : "+ string.Join(", ", rowValues) +", Actual : "+ string.Join(", ", GetAllRowsValue()));
        }
    }
    /// <summary>
    /// Get The Rows Value
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <returns></returns>
    public string GetRowValues(int rowIndex)
    {
        // The index is zero-based into Rows; an index outside the array throws
        // IndexOutOfRangeException.
        return Rows[rowIndex].Text.Trim();
    }
    /// <summary>
    /// Match The row value With Expected Value
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <param name="rowValue"></param>
    /// <returns></returns>
    public bool RowHasValue(int rowIndex, string rowValue,int timeOut=2)
    {
        WaitUntil(()=> GetRowValues(rowIndex).Equals(rowValue),TimeSpan.FromSeconds(timeOut));
        return GetRowValues(rowIndex).Equals(rowValue);
    }

    /// <summary>
    /// This overload always waits a fixed ten seconds at most; the overload below takes the timeout
    /// from the caller.
    /// </summary>
    public bool NumberOfRowsWithWait(int expectedRowCount)
    {
        WaitUntil(() =>
        {
            return NumberOfRows.Equals(expectedRowCount);
        }, TimeSpan.FromSeconds(10));
        return NumberOfRows.Equals(expectedRowCount);
    }

    public int NumberOfColumn
    {
        get 
        {
            // Counts the td cells of the first table row under .reportBlurbViewerData, so it
            // assumes every row has that first row's column count.
            var row = ReportView.FindElementsSafe(By.CssSelector(".reportBlurbViewerData tr")).First();
            return row.FindElementsSafe(By.TagName("td")).Count;
        }
    }
    public int NumberOfRows
    {
        get { return this.Rows.Length; }
    }

    public bool NumberOfRowsWithWait(int expectedRowCount,TimeSpan timeOut)
    {
        WaitUntil(() =>
        {
            return NumberOfRows.Equals(expectedRowCount);
        }, timeOut);
        return NumberOfRows.Equals(expectedRowCount);
    }

    public bool HasRowSelected(string rowId)
    {
        return GetRowByID(rowId).HasClass("selectedGroup");
    }

    public bool HasRowSelectedWithWait(string rowId, TimeSpan timeout)
    {
        bool isRowSelected =true;
        WaitUntil(()=>
        {
            // The condition is met only once the row carries the selectedGroup class, so this
            // waits for selection, not deselection.
            return isRowSelected == HasRowSelected(rowId);
        },timeout);

        return HasRowSelected(rowId);
    }

    #endregion
}
