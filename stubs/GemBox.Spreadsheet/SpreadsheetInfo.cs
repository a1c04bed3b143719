// Stand-in for GemBox.Spreadsheet (not served): the licence key holder; it only keeps the value, nothing reads it.
namespace GemBox.Spreadsheet
{
	public static class SpreadsheetInfo
	{
		public static string LicenseKey { get; private set; }

		public static void SetLicense(string serialKey)
		{
			LicenseKey = serialKey;
		}
	}
}
