// Stand-in for Aspose.Pdf (not served): what an encrypted document lets its reader do.
namespace Aspose.Pdf.Facades
{
	/// <summary>
	/// Only AllowAll builds one, a new instance each call with all seven flags true.
	/// </summary>
	public class DocumentPrivilege
	{
		private DocumentPrivilege(bool allowed)
		{
			AllowPrint = allowed;
			AllowDegradedPrinting = allowed;
			AllowModifyContents = allowed;
			AllowCopy = allowed;
			AllowModifyAnnotations = allowed;
			AllowFillIn = allowed;
			AllowAssembly = allowed;
		}

		public static DocumentPrivilege AllowAll
		{
			get { return new DocumentPrivilege(true); }
		}

		public bool AllowPrint { get; set; }
		public bool AllowDegradedPrinting { get; set; }
		public bool AllowModifyContents { get; set; }
		public bool AllowCopy { get; set; }
		public bool AllowModifyAnnotations { get; set; }
		public bool AllowFillIn { get; set; }
		public bool AllowAssembly { get; set; }
	}
}
