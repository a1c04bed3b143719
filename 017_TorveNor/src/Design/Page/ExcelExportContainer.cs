/*
 * Wraps a spreadsheet workbook for export; the constructor rejects null, so File is non-null once
 * constructed.
 */
using GemBox.Spreadsheet;
using System;

namespace TorveNor.Design.Page
{
    public sealed class ExcelExportContainer
    {
        public ExcelFile File { get; private set; }

        public ExcelExportContainer(ExcelFile file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            File = file;
        }

    }
}
