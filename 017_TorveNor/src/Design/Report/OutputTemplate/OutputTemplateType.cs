namespace TorveNor.Design.Report.OutputTemplate
{
    /// <summary>
    /// Specifies how the template should be rendered:
    /// 
    /// RawData - No formatting applied at all. Text is just output as is. Whitespace is preserved.
    /// Excel - The output should generate an Excel Spreadsheet (xlsx)
    /// Word - The output should generate a Word Processing document that matches the original transform's template (docx)
    /// </summary>
    public enum OutputTemplateType
    {
        /// <summary>
        /// No formatting information, simply text and whitespace
        /// </summary>
        RawData,
        /// <summary>
        /// Generates an Excel Spreadsheet
        /// </summary>
        Excel,
        /// <summary>
        /// Generates a Word Processing Document
        /// </summary>
        Word
    }
}
