// Stand-in for Aspose.Pdf (not served): a form field and its value as text.
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;

namespace Aspose.Pdf.Forms
{
	public class Field
	{
		internal Field(Document document, PdfAcroField field)
		{
			Document = document;
			AcroField = field;
		}

		internal Document Document { get; private set; }

		internal PdfAcroField AcroField { get; private set; }

		/// <summary>
		/// The name with the names of its parent fields, joined by dots.
		/// </summary>
		public string FullName
		{
			get
			{
				string name = AcroField.Elements.GetString("/T");
				PdfDictionary parent = AcroField.Elements.GetDictionary("/Parent");
				while (parent != null)
				{
					string parentName = parent.Elements.GetString("/T");
					if (!string.IsNullOrEmpty(parentName))
						name = parentName + "." + name;
					parent = parent.Elements.GetDictionary("/Parent");
				}
				return name;
			}
		}

		public virtual string Value
		{
			get
			{
				if (AcroField is PdfTextField text)
					return text.Text;
				PdfItem value = AcroField.Elements["/V"];
				if (value is PdfString pdfString)
					return pdfString.Value;
				if (value is PdfName pdfName)
					return pdfName.Value.TrimStart('/');
				return value?.ToString() ?? string.Empty;
			}
			set
			{
				if (AcroField is PdfTextField text)
					text.Text = value ?? string.Empty;
				else
					AcroField.Elements.SetString("/V", value ?? string.Empty);
				// Viewers draw the new value from it rather than from the old appearance.
				Document.Form.NeedAppearances();
			}
		}
	}
}
