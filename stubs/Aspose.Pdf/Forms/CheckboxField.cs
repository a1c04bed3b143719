// Stand-in for Aspose.Pdf (not served): a check box field.
using PdfSharp.Pdf.AcroForms;

namespace Aspose.Pdf.Forms
{
	public class CheckboxField : Field
	{
		private readonly PdfCheckBoxField checkBox;

		internal CheckboxField(Document document, PdfCheckBoxField checkBox) : base(document, checkBox)
		{
			this.checkBox = checkBox;
		}

		public bool Checked
		{
			get { return checkBox.Checked; }
			set { checkBox.Checked = value; }
		}
	}
}
