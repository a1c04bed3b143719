/*
 * Lays out Excel worksheet content with Aspose.Cells and runs report-output flows.
 * ExportExcelCalendarView draws one month as a Sunday-first grid of weeks, where every day uses
 * three columns: day number, events and month abbreviation. It writes values first and styles each
 * week afterwards, using the private style builders. The remaining builders make standalone styles
 * for group, header and matrix cells, and the summary variants start from the base styles. The two
 * flow methods pass report data to a flow looked up by id, run it synchronously, and return the
 * first result as a FileData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Aspose.Cells;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.OutputTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Data;
using Range = Aspose.Cells.Range;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
       
        private static void ExportExcelCalendarView(int rowIndex, int columnIndex, CalendarOutputData[] calendarData, Worksheet worksheet, ExcelOutputTemplate template, DateTime month)
        {
            // The week loop below stops once the running offset reaches this count, so it sets how
            // many week rows appear.
            int daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);
            DayOfWeek monthStartDay = new DateTime(month.Year, month.Month, 1).DayOfWeek;
            DateTime.DaysInMonth(month.Month == 1 ? month.Year - 1 : month.Year, month.Month == 1 ? 12 : month.Month - 1);
            int thisMonthDateRangeStartIndex;
            // The offset is the day, counted from the 1st, on which the grid's first Sunday falls.
            // For example, a month whose 1st is a Wednesday gets -3, so the first row starts three
            // days before the 1st and may show dates from the previous month.
            switch (monthStartDay)
            {
                case DayOfWeek.Monday:
                    thisMonthDateRangeStartIndex = -1;
                    break;
                case DayOfWeek.Tuesday:
                    thisMonthDateRangeStartIndex = -2;
                    break;
                case DayOfWeek.Wednesday:
                    thisMonthDateRangeStartIndex = -3;
                    break;
                case DayOfWeek.Thursday:
                    thisMonthDateRangeStartIndex = -4;
                    break;
                case DayOfWeek.Friday:
                    thisMonthDateRangeStartIndex = -5;
                    break;
                case DayOfWeek.Saturday:
                    thisMonthDateRangeStartIndex = -6;
                    break;
                case DayOfWeek.Sunday:
                default:
                    thisMonthDateRangeStartIndex = 0;
                    break;
            }

            // Month and day names come from the current culture, so the sheet's labels follow the
            // culture of the calling thread.
            System.Globalization.DateTimeFormatInfo dateTimeFormatInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;

            ExcelUtility.SetValue(worksheet.Cells[rowIndex, columnIndex], $"{dateTimeFormatInfo.MonthNames[month.Month - 1]} {month.Year}");
            // The title is merged up to the fixed column 20, which is the last of the 21 grid
            // columns (7 days × 3) when columnIndex is 0.
            Range rangeTitle = ExcelUtility.CreateRangeFromIndices(worksheet.Cells, rowIndex, columnIndex, rowIndex, 20);
            rangeTitle.Merge();
            rangeTitle.SetStyle(BuildCalendarTitleStyle(worksheet.Workbook));

            rowIndex++;
            for (int calDayDexOfWeek = 0; calDayDexOfWeek < 7; calDayDexOfWeek++)
            {
                // Each weekday takes three adjacent columns, so day d starts at columnIndex + 3d.
                int calColumnIndex = columnIndex + calDayDexOfWeek * 3;
                // The header names start on Sunday to match the grid.
                string dayOfWeekName = dateTimeFormatInfo.DayNames[calDayDexOfWeek].ToUpper();
                ExcelUtility.SetValue(worksheet.Cells[rowIndex, calColumnIndex], dayOfWeekName);

                Range dayOfWeekRange = ExcelUtility.CreateRangeFromIndices(worksheet.Cells, rowIndex, calColumnIndex, rowIndex, calColumnIndex + 2);
                dayOfWeekRange.Merge();
                dayOfWeekRange.SetStyle(BuildCalendarTitleStyle(worksheet.Workbook));

                // The narrow outer columns hold the day number and month abbreviation, and the
                // wide middle column holds event text.
                ExcelUtility.SetColumnWidth(worksheet, calColumnIndex, 35);
                ExcelUtility.SetColumnWidth(worksheet, calColumnIndex + 1, 100);
                ExcelUtility.SetColumnWidth(worksheet, calColumnIndex + 2, 35);
            }

            rowIndex++;
            // Each pass draws one week and then moves the offset by 7. For a 31-day month starting
            // on Wednesday the offsets are -3, 4, 11, 18 and 25, which gives five weeks, because
            // 32 ends the loop.
            while (thisMonthDateRangeStartIndex < daysInMonth)
            {
                // Tracks the tallest day in the week so that every day in the week gets the same
                // number of event rows.
                int maxDailyEventCountInAWeek = 0;
                int initialWeekRowIndex = rowIndex;
                for (int dayInWeekIndex = 0; dayInWeekIndex < 7; dayInWeekIndex++)
                {
                    int numberCellColumnIndex = columnIndex + dayInWeekIndex * 3;
                    int monthCellColumnIndex = columnIndex + dayInWeekIndex * 3 + 2;
                    // Adding a negative or past-the-end offset to the 1st gives dates in the
                    // adjacent months. This is why each label cell also shows the month
                    // abbreviation.
                    DateTime dayDateTime = new DateTime(month.Year, month.Month, 1, 0, 0, 0).AddDays(thisMonthDateRangeStartIndex + dayInWeekIndex);
                    // The day window runs from midnight to 23:59:59, and an event matches only if
                    // it starts and ends inside that window. An event that crosses midnight
                    // therefore appears on no day.
                    DateTime dayDateTimeEnd = dayDateTime + new TimeSpan(23, 59, 59);
                    ExcelUtility.SetValue(worksheet.Cells[initialWeekRowIndex, numberCellColumnIndex], dayDateTime.Day);
                    ExcelUtility.SetValue(worksheet.Cells[initialWeekRowIndex, monthCellColumnIndex], dateTimeFormatInfo.AbbreviatedMonthNames[dayDateTime.Month - 1]);

                    List<CalendarOutputData> dailyEvents = new List<CalendarOutputData>();
                    // A null calendarData array is treated as empty, so the grid is still drawn
                    // with no events.
                    foreach (CalendarOutputData eventData in calendarData ?? new CalendarOutputData[0])
                    {
                        if (dayDateTime <= eventData.StartDate && eventData.EndDate <= dayDateTimeEnd)
                        {
                            dailyEvents.Add(eventData);
                        }
                    }
                    int eventsCellColumnIndex = columnIndex + dayInWeekIndex * 3 + 1;
                    for (int dailyEventIndex = 0; dailyEventIndex < dailyEvents.Count; dailyEventIndex++)
                    {
                        // Event k of the day goes k+1 rows below the week's label row, in the
                        // middle column.
                        ExcelUtility.SetValue(worksheet.Cells[initialWeekRowIndex + dailyEventIndex + 1, eventsCellColumnIndex], dailyEvents[dailyEventIndex].Text);
                    }
                    // A day with no events still counts as one row, so every week has at least one
                    // event row beneath its label row.
                    maxDailyEventCountInAWeek = Math.Max(maxDailyEventCountInAWeek, dailyEvents.Count > 0 ? dailyEvents.Count : 1);

                    initialWeekRowIndex = rowIndex;
                }
                // The second pass styles the block after all seven days are filled in, because the
                // block height depends on the week's final maximum.
                for (int dayInWeekIndex = 0; dayInWeekIndex < 7; dayInWeekIndex++)
                {
                    int eventsCellColumnIndex = columnIndex + dayInWeekIndex * 3 + 1;
                    // create date label cell and set style
                    worksheet.Cells.CreateRange(initialWeekRowIndex, columnIndex + dayInWeekIndex * 3, maxDailyEventCountInAWeek + 1, 3).SetStyle(BuildCalendarCellStyle(worksheet.Workbook));
                    int numberCellColumnIndex = columnIndex + dayInWeekIndex * 3;
                    int monthCellColumnIndex = columnIndex + dayInWeekIndex * 3 + 2;
                    // The block style applied just above gives every cell a bottom and right
                    // border. The label row's middle cell has those borders removed, so the label
                    // row reads as one strip.
                    Cell cell = worksheet.Cells[initialWeekRowIndex, columnIndex + dayInWeekIndex * 3 + 1];
                    Style cellStyle = cell.GetStyle();

                    Color borderColor = ColorTranslator.FromHtml("#C2C2C2");
                    cellStyle.SetBorder(BorderType.LeftBorder, CellBorderType.None, borderColor);
                    cellStyle.SetBorder(BorderType.RightBorder, CellBorderType.None, borderColor);
                    cellStyle.SetBorder(BorderType.TopBorder, CellBorderType.None, borderColor);
                    cellStyle.SetBorder(BorderType.BottomBorder, CellBorderType.None, borderColor);
                    cell.SetStyle(cellStyle);

                    // These helpers read the cell's current style and adjust it. They must run
                    // after the block style is set, or SetStyle would overwrite their borders and
                    // fonts.
                    MergeDayLabelStyle(worksheet.Cells[initialWeekRowIndex, numberCellColumnIndex]);
                    MergeMonthLabelStyle(worksheet.Cells[initialWeekRowIndex, monthCellColumnIndex]);

                    // Create event cell and set style
                    for (int dailyEventIndex = 0; dailyEventIndex < maxDailyEventCountInAWeek; dailyEventIndex++)
                    {
                        Cell dailyEventCell = worksheet.Cells[initialWeekRowIndex + dailyEventIndex + 1, eventsCellColumnIndex];
                        // The range starts one column left of the events column, which is the
                        // day-number column. It merges the day's three columns into one row per
                        // event slot.
                        Range rx = worksheet.Cells.CreateRange(dailyEventCell.Row, dailyEventCell.Column - 1, 1, 3);
                        rx.Merge();
                        MergeDataCellStyle(rx);
                        ExcelUtility.SetRowHeight(worksheet, rx.FirstRow, 40);
                    }
                }
                thisMonthDateRangeStartIndex += 7;
                // The next week starts below this week's label row plus its event rows.
                rowIndex += maxDailyEventCountInAWeek + 1;
            }
        }


        /// <summary>
        /// A new style object is created on each call. The fill colour is the same grey used for
        /// the calendar borders.
        /// </summary>
        private static Style BuildCalendarTitleStyle(Workbook workbook)
        {
            Style titleStyle = workbook.CreateStyle();
            titleStyle.Pattern = BackgroundType.Solid;
            titleStyle.ForegroundColor = ColorTranslator.FromHtml("#C2C2C2");
            titleStyle.Font.Size = 11;
            titleStyle.Font.Name = "Arial";
            titleStyle.Font.IsBold = true;
            titleStyle.HorizontalAlignment = TextAlignmentType.Center;
            titleStyle.VerticalAlignment = TextAlignmentType.Center;
            return titleStyle;
        }
        /// <summary>
        /// Starts from the cell's existing style and changes only the font, alignment and borders.
        /// It keeps a thin right border, which closes the day's three-column block on that side.
        /// </summary>
        private static void MergeMonthLabelStyle(Cell cell)
        {
            Style cellStyle = cell.GetStyle();
            cellStyle.Font.Color = ColorTranslator.FromHtml("#242424");
            cellStyle.Font.IsBold = true;
            cellStyle.Font.Size = 10;
            cellStyle.Font.Name = "Arial";
            cellStyle.HorizontalAlignment = TextAlignmentType.Left;

            Color borderColor = ColorTranslator.FromHtml("#C2C2C2");
            cellStyle.SetBorder(BorderType.LeftBorder, CellBorderType.None, borderColor);
            cellStyle.SetBorder(BorderType.RightBorder, CellBorderType.Thin, borderColor);
            cellStyle.SetBorder(BorderType.TopBorder, CellBorderType.None, borderColor);
            cellStyle.SetBorder(BorderType.BottomBorder, CellBorderType.None, borderColor);
            cell.SetStyle(cellStyle);
        }
        /// <summary>
        /// Same approach as the month label, but with a grey font and a thin left border, which
        /// opens the day's block on the left.
        /// </summary>
        private static void MergeDayLabelStyle(Cell cell)
        {
            Style cellStyle = cell.GetStyle();
            cellStyle.Font.Color = ColorTranslator.FromHtml("#6B6B6B");
            cellStyle.Font.IsBold = true;
            cellStyle.Font.Size = 10;
            cellStyle.Font.Name = "Arial";
            cellStyle.HorizontalAlignment = TextAlignmentType.Left;

            Color borderColor = ColorTranslator.FromHtml("#C2C2C2");
            cellStyle.SetBorder(BorderType.LeftBorder, CellBorderType.Thin, borderColor);
            cellStyle.SetBorder(BorderType.RightBorder, CellBorderType.None, borderColor);
            cellStyle.SetBorder(BorderType.TopBorder, CellBorderType.None, borderColor);
            cellStyle.SetBorder(BorderType.BottomBorder, CellBorderType.None, borderColor);
            cell.SetStyle(cellStyle);
        }
        /// <summary>
        /// Gives every cell of a day block a white fill and thin bottom and right borders.
        /// Neighbouring blocks supply the other edges.
        /// </summary>
        private static Style BuildCalendarCellStyle(Workbook workbook)
        {
            Style cellStyle = workbook.CreateStyle();
            cellStyle.Pattern = BackgroundType.Solid;
            cellStyle.ForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            Color borderColor = ColorTranslator.FromHtml("#C2C2C2");
            cellStyle.SetBorder(BorderType.LeftBorder, CellBorderType.None, borderColor);
            cellStyle.SetBorder(BorderType.TopBorder, CellBorderType.None, borderColor);
            cellStyle.SetBorder(BorderType.BottomBorder, CellBorderType.Thin, borderColor);
            cellStyle.SetBorder(BorderType.RightBorder, CellBorderType.Thin, borderColor);
            return cellStyle;
        }
        /// <summary>
        /// ApplyStyle with a StyleFlag copies only the alignment and wrapping settings. The block's
        /// fill and borders set earlier are kept.
        /// </summary>
        private static void MergeDataCellStyle(Range range)
        {
            Style cellStyle = range.Worksheet.Workbook.CreateStyle();
            cellStyle.VerticalAlignment = TextAlignmentType.Top;
            cellStyle.HorizontalAlignment = TextAlignmentType.Left;
            cellStyle.IsTextWrapped = true;
            range.ApplyStyle(cellStyle, new StyleFlag { VerticalAlignment = true, HorizontalAlignment = true, WrapText = true });
        }

        /// <summary>
        /// Returns null if the worksheet, its workbook or the format is missing, so callers must
        /// handle a null style.
        /// </summary>
        private static Style BuildGroupCellStyle(Worksheet excelWorksheet, GroupLevelFormat levelFormat)
        {
           
            if (excelWorksheet == null)
            {
                return null;
            }
            if (excelWorksheet.Workbook == null)
            {
                return null;
            }
            if (levelFormat == null)
            {
                return null;
            }
            Style style = excelWorksheet.Workbook.CreateStyle();
            style.Font.Size = levelFormat.FontSize;
            style.Font.Name = "Arial";
            if (levelFormat.IsBold)
            {
                style.Font.IsBold = true;
            }
            // A colour is applied only when its Use flag is set and the HTML colour string is
            // present. Otherwise the workbook default stays in place.
            if (levelFormat.UseForegroundColor && levelFormat.ForegroundColor != null)
            {
                style.Font.Color = ColorTranslator.FromHtml(levelFormat.ForegroundColor);
            }
            if (levelFormat.UseBackgroundColor && levelFormat.BackgroundColor != null)
            {
                style.Pattern = BackgroundType.Solid;
                style.ForegroundColor = ColorTranslator.FromHtml(levelFormat.BackgroundColor);
            }
            // The separator is drawn with only the second of ExcelUtility.SetBorders' four border
            // flags set, at light weight.
            if (levelFormat.UseSeparatorColor && levelFormat.SeparatorColor != null)
            {
                DesignerColor borderColor = levelFormat.GetSeparatorColor();
                ExcelUtility.SetBorders(style, borderColor, false, true, false, false, LineWeight.Light);
            }

            return style;
        }
        /// <summary>
        /// Builds on the group style, so it returns null in the same cases as BuildGroupCellStyle.
        /// </summary>
        private static Style BuildSummaryGroupCellStyle(Worksheet excelWorksheet, GroupLevelFormat levelFormat)
        {
            Style style = BuildGroupCellStyle(excelWorksheet, levelFormat);
            if (style != null)
            { 
                // Summary colours that are enabled and present replace the font colour and fill
                // taken from the group style.
                if (levelFormat.UseSummaryForegroundColor && levelFormat.SummaryForegroundColor != null)
                {
                    style.Font.Color = ColorTranslator.FromHtml(levelFormat.SummaryForegroundColor);
                }
                if (levelFormat.UseSummaryForegroundColor && levelFormat.SummaryBackgroundColor != null)
                {
                    style.Pattern = BackgroundType.Solid;
                    style.ForegroundColor = ColorTranslator.FromHtml(levelFormat.SummaryBackgroundColor);
                }
            }
            return style;
        }
        /// <summary>
        /// Gives the matrix origin cell a solid blue fill only, with no font or border settings. It
        /// returns null if the worksheet or workbook is missing.
        /// </summary>
        private static Style BuildMatrixOriginStyle(Worksheet excelWorksheet)
        {
            if (excelWorksheet == null)
            {
                return null;
            }
            if (excelWorksheet.Workbook == null)
            {
                return null;
            }
            Style style = excelWorksheet.Workbook.CreateStyle();
            style.Pattern = BackgroundType.Solid;
            style.ForegroundColor = ColorTranslator.FromHtml("#6181AA");
            return style;
        }
        /// <summary>
        /// Bold white Trebuchet MS on a light blue fill, with light borders on all four sides.
        /// </summary>
        private static Style BuildHeaderStyle(Worksheet excelWorksheet)
        {
            if (excelWorksheet == null)
            {
                return null;
            }
            if (excelWorksheet.Workbook == null)
            {
                return null;
            }
            Style style = excelWorksheet.Workbook.CreateStyle();
            style.Font.Size = 10;
            style.Font.Name = "Trebuchet MS";
            style.Font.IsBold = true;
            style.Font.Color = ColorTranslator.FromHtml("#FFFFFF");
            style.Pattern = BackgroundType.Solid;
            style.ForegroundColor = ColorTranslator.FromHtml("#92ADD1");
            ExcelUtility.SetBorders(style, new DesignerColor() { ColorName = "#C8D6E8", Type = ThemeGradientType.SolidColor }, true, true, true, true, LineWeight.Light);
            return style;
        }
        /// <summary>
        /// Identical to BuildHeaderStyle except for its darker fill colour.
        /// </summary>
        private static Style BuildSummaryHeaderStyle(Worksheet excelWorksheet)
        {
            if (excelWorksheet == null)
            {
                return null;
            }
            if (excelWorksheet.Workbook == null)
            {
                return null;
            }
            Style style = excelWorksheet.Workbook.CreateStyle();
            style.Font.Size = 10;
            style.Font.Name = "Trebuchet MS";
            style.Font.IsBold = true;
            style.Font.Color = ColorTranslator.FromHtml("#FFFFFF");
            style.Pattern = BackgroundType.Solid;
            style.ForegroundColor = ColorTranslator.FromHtml("#5A748F");
            ExcelUtility.SetBorders(style, new DesignerColor() { ColorName = "#C8D6E8", Type = ThemeGradientType.SolidColor }, true, true, true, true, LineWeight.Light);
            return style;
        }
        /// <summary>
        /// Black text on a light grey fill, with light borders on all four sides.
        /// </summary>
        private static Style BuildMatrixCellStyle(Worksheet excelWorksheet)
        {
            if (excelWorksheet == null)
            {
                return null;
            }
            if (excelWorksheet.Workbook == null)
            {
                return null;
            }
            Style style = excelWorksheet.Workbook.CreateStyle();
            style.Font.Size = 10;
            style.Font.Name = "Trebuchet MS";
            style.Font.Color = ColorTranslator.FromHtml("#000000");
            style.Pattern = BackgroundType.Solid;
            style.ForegroundColor = ColorTranslator.FromHtml("#F5F5F5");
            ExcelUtility.SetBorders(style, new DesignerColor() { ColorName = "#C9D3E0", Type = ThemeGradientType.SolidColor }, true, true, true, true, LineWeight.Light);
            return style;
        }
        /// <summary>
        /// Takes the plain matrix cell style and changes only the fill to a pale blue.
        /// </summary>
        private static Style BuildSummaryMatrixCellStyle(Worksheet excelWorksheet)
        {
            Style style = BuildMatrixCellStyle(excelWorksheet);
            style.Pattern = BackgroundType.Solid;
            style.ForegroundColor = ColorTranslator.FromHtml("#EBF1FA");
            return style;
        }
        /// <summary>
        /// Builds the output data for the Data, Matrix, Charts and Cells views and runs the
        /// handler's flow with it under the key "ReportData".
        /// </summary>
        internal static FileData ProcessReportContextForOutput(ReportViewContext context, string handlerId)
        {
            ReportView[] views = new[] { ReportView.Data, ReportView.Matrix, ReportView.Charts, ReportView.Cells };
            ReportOutputData reportOutputData = BuildReportOutputData(context, views);
            FlowCompletedInstruction result = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(handlerId), new FlowStateData(
                new KeyValuePairDataStructure() { Key = "ReportData", Value = reportOutputData }
                ));
            // A flow that completes without results is reported as a LoggedException rather than
            // returning null.
            if (result.ResultData == null || result.ResultData.Length == 0)
            { // No data
                throw new LoggedException("No file was produced by report output handler");
            }
            // Only the first result is used. The `as` cast yields null if its OutputValue is not a
            // FileData.
            return result.ResultData.First().OutputValue as FileData;
        }
        /// <summary>
        /// Works like ProcessReportContextForOutput, but takes prepared output data and also passes
        /// the workbook to the flow under the key "ExcelFile".
        /// </summary>
        internal static FileData ProcessExportExcelFlow(string flowId, FileData excelFile, ReportOutputData outputData)
        {
            FlowCompletedInstruction result = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(flowId), new FlowStateData(
                new KeyValuePairDataStructure() { Key = "ReportData", Value = outputData },
                new KeyValuePairDataStructure() { Key = "ExcelFile", Value = excelFile }
                ));
            if (result.ResultData == null || result.ResultData.Length == 0)
            { // No data
                throw new LoggedException("No file was produced by report output handler");
            }
            return result.ResultData.First().OutputValue as FileData;
        }
    }
}
