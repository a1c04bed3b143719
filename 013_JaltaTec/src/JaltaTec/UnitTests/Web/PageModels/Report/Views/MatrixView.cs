/*
 * Wraps a report's matrix view for Selenium tests. It waits for the view element to carry the
 * matrix class, then hands every cell, dimension, expand/collapse and size operation to a
 * CommonMatrixView helper. The helper is created lazily from this view and its ReportView element
 * on first use and is reused afterwards, so all calls go through the same instance.
 */
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;


namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class MatrixView : BaseReportView
    {
        /// <summary>
        /// Serves both as the selector passed to the base class and as the CSS class that
        /// IsViewLoaded requires on the element.
        /// </summary>
        private const string MATRIX_SELECTOR = "matrixView";
        /// <summary>
        /// Stays null until the CommonMatrixView property is first read.
        /// </summary>
        CommonMatrixView commonMatrixView = null;
        public MatrixView(ReportViewer reportViewer)
            : base(reportViewer, MATRIX_SELECTOR)
        {
        }
        public override bool IsViewLoaded()
        {
            // Waits up to 20 seconds, then returns the condition as it stands after the wait.
            WaitUntil(() => ReportView.Displayed && ReportView.HasClass(MATRIX_SELECTOR), TimeSpan.FromSeconds(20));
            return ReportView.Displayed && ReportView.HasClass(MATRIX_SELECTOR);
        }

        public CommonMatrixView CommonMatrixView
        {
            get
            {
                // Built once. It receives this view together with the ReportView element that is
                // current at creation time.
                if (commonMatrixView == null)
                    commonMatrixView = new CommonMatrixView(this, this.ReportView);
                return commonMatrixView;
            }
        }

        /// <summary>
        /// The arguments are column first, then row, which is the reverse of the method name's
        /// order, and they are forwarded in that order.
        /// </summary>
        public void ClickCellByRowAndColumnName(string column, string row)
        {
            CommonMatrixView.ClickCellByRowAndColumnName(column, row);
        }

        public bool IsDataMatching(String dataToMatch)
        {
            return CommonMatrixView.IsDataMatching(dataToMatch);
        }

        public string MatchRowOrColumnSizeMode(string rowOrcolumn, string mode)
        {
            return CommonMatrixView.MatchRowOrColumnSizeMode(rowOrcolumn, mode);
        }

        public bool HasIntersectionDataShowing => CommonMatrixView.HasIntersectionDataShowing;

        public bool HasIntersectionTemplateTextMatching(string text)
        {
            return CommonMatrixView.HasIntersectionTemplateTextMatching(text);
        }

        public bool HasIntersectionTemplateSummaryMatching(string text)
        {
            return CommonMatrixView.HasIntersectionTemplateSummaryMatching(text);
        }

        public int GetIntersectingColumnsCount()
        {
            return CommonMatrixView.GetIntersectingColumnsCount();
        }


        /// <summary>
        /// Both dimension checks take the expected values as an array plus a level that defaults to
        /// 0. The helper does the comparison.
        /// </summary>
        public bool HasHorizontalDimensionValuesMatched(string[] dimensionName, int level = 0)
        {
            return CommonMatrixView.HasHorizontalDimensionValuesMatched(dimensionName, level);
        }
        public bool HasVerticalDimensionValuesMatched(string[] dimensionName, int level = 0)
        {
            return CommonMatrixView.HasVerticalDimensionValuesMatched(dimensionName, level);
        }

        /// <summary>
        /// When leftCellValue is omitted, it is forwarded as null.
        /// </summary>
        public void ClickOnCellSwitchIconFromHorizontalDimension(int parentLevel, string parentValue, string leftCellValue=null)
        {
            CommonMatrixView.ClickOnCellSwitchIconFromHorizontalDimension(parentLevel, parentValue,leftCellValue);
        }

        public void ClickOnExpandCollapseIconFromVerticalCell(int level, string value)
        {
            CommonMatrixView.ClickOnExpandCollapseIconFromVerticalCell(level, value);
        }

        public void ClickOnExpandCollapseIconFromHorizontalCell(int level, string value)
        {
            CommonMatrixView.ClickOnExpandCollapseIconFromHorizontalCell(level,value);
        }

        /// <summary>
        /// The indices are forwarded unchanged, so the helper defines their base and meaning.
        /// </summary>
        public string GetCellValue(int rowId, int columnId)
        {
            return CommonMatrixView.GetCellValue(rowId,columnId);
        }

        public void ClickOnDataCell(int rowindex, int coloumnindex)
        {
            CommonMatrixView.ClickOnDataCell(rowindex,coloumnindex);
        }

        /// <summary>
        /// The horizontal check asks about a sibling and the vertical one asks about a child. Both
        /// forward the same four arguments, including a string level.
        /// </summary>
        public bool HasSiblingOfHorizontalDimensionVisible(int parentLevel, string parentValue, string value, string level)
        {
            return CommonMatrixView.HasSiblingOfHorizontalDimensionVisible(parentLevel,parentValue,value,level);
        }
        public bool HasChildOfVerticalDimensionVisible(int parentLevel, string parentValue, string value, string level)
        {
            return CommonMatrixView.HasChildOfVerticalDimensionVisible(parentLevel, parentValue,value,level);
        }

        public Size GetSizeOfVerticalValueCell(int level, string value)
        {
            return CommonMatrixView.GetSizeOfVerticalValueCell(level,value);
        }
        public Size GetSizeOfHorizontalValueCell(int level, string value)
        {
            return CommonMatrixView.GetSizeOfHorizontalValueCell(level,value);
        }
        public Size GetSizeOfDataCell(int rowIndex, int coloumnIndex)
        {
            return CommonMatrixView.GetSizeOfDataCell(rowIndex,coloumnIndex);
        }
        /// <summary>
        /// The expected height comes before the width. The helper performs the assertion itself.
        /// </summary>
        public void AssertCellSize(int rowIndex, int coloumnIndex, int expectedHeight, int expectedWidth)
        {
            CommonMatrixView.AssertCellSize(rowIndex, coloumnIndex, expectedHeight,expectedWidth);
        }
    }
}
