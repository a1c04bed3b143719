using System;
using Aspose.Cells;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Turns the text of a Word document into a workbook: each paragraph becomes a row of the
    /// first worksheet, and text separated by tabs goes into the next columns.
    /// </summary>
    public class ConverterDoc2Xls
    {
        public Workbook Convert(Aspose.Words.Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            Workbook workbook = new Workbook();
            Cells cells = workbook.Worksheets[0].Cells;

            // Paragraphs end with '\r'; a line break inside a paragraph stays in its cell.
            string[] paragraphs = document.Range.Text.Split('\r');
            int count = paragraphs.Length;
            while (count > 0 && string.IsNullOrEmpty(paragraphs[count - 1]))
                count--;

            for (int row = 0; row < count; row++)
            {
                string[] columns = paragraphs[row].Replace(Aspose.Words.ControlChar.LineBreak, "\n").Split('\t');
                for (int column = 0; column < columns.Length; column++)
                {
                    if (columns[column].Length > 0)
                        cells[row, column].Value = columns[column];
                }
            }
            return workbook;
        }
    }
}
