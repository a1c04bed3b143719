/*
 * Extension methods giving GemBox columns and rows an AutoFitCells call that forwards straight to
 * their own AutoFit, marked for aggressive inlining.
 */
using GemBox.Spreadsheet;
using System.Runtime.CompilerServices;

namespace TorveNor.Utilities
{
    static class ExcelSheetExtenders
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static void AutoFitCells(this ExcelColumn column)
        {
            column.AutoFit();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static void AutoFitCells(this ExcelRow row)
        {
            row.AutoFit();
        }
    }
}
