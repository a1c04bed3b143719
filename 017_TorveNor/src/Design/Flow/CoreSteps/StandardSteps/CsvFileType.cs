namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// AutoSelect picks the file type at run time instead of fixing it in the settings.
	/// </summary>
	public enum CsvFileType
	{
		Csv,
		Excel_xls,
		Excel_xlsx,
		AutoSelect,
		// CSV text typed in rather than a file
		Empty
	}

    public enum DocumentType
    { 
        Word, 
        Pdf, 
        Excel,
    }
}
