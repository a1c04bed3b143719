// Stand-in for Aspose.Pdf (not served): the interactive form (AcroForm) of a document.
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using Aspose.Pdf.Forms;

namespace Aspose.Pdf
{
	public class Form
	{
		private readonly Document document;

		internal Form(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// The fields that hold values (those without child fields), by their full names.
		/// </summary>
		public Field[] Fields
		{
			get
			{
				var fields = new List<Field>();
				// A document without a form has no /AcroForm entry.
				if (document.PdfDocument.Internals.Catalog.Elements.GetDictionary("/AcroForm") != null)
				{
					PdfAcroForm acroForm = document.PdfDocument.AcroForm;
					for (int i = 0; i < acroForm.Fields.Count; i++)
						Collect(acroForm.Fields[i], fields);
				}
				return fields.ToArray();
			}
		}

		private void Collect(PdfAcroField field, List<Field> fields)
		{
			// Radio buttons keep their options as kids; they are one field.
			if (field.HasKids && !(field is PdfRadioButtonField))
			{
				for (int i = 0; i < field.Fields.Count; i++)
					Collect(field.Fields[i], fields);
				return;
			}
			if (field is PdfCheckBoxField checkBox)
				fields.Add(new CheckboxField(document, checkBox));
			else if (field is PdfRadioButtonField radio)
				fields.Add(new RadioButtonField(document, radio));
			else
				fields.Add(new Field(document, field));
		}

		internal void NeedAppearances()
		{
			document.PdfDocument.AcroForm.Elements["/NeedAppearances"] = new PdfBoolean(true);
		}
	}
}
