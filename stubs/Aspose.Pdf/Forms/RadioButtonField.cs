// Stand-in for Aspose.Pdf (not served): a group of radio buttons; its value is the export name of the
// chosen button.
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;

namespace Aspose.Pdf.Forms
{
	public class RadioButtonField : Field
	{
		private readonly PdfRadioButtonField radio;

		internal RadioButtonField(Document document, PdfRadioButtonField radio) : base(document, radio)
		{
			this.radio = radio;
		}

		/// <summary>
		/// The 1-based numbers of the chosen buttons.
		/// </summary>
		public int[] SelectedItems
		{
			get { return radio.SelectedIndex >= 0 ? new[] { radio.SelectedIndex + 1 } : new int[0]; }
		}

		public override string Value
		{
			get
			{
				int index = radio.SelectedIndex;
				List<string> options = Options();
				return index >= 0 && index < options.Count ? options[index] : string.Empty;
			}
			set
			{
				int index = Options().FindIndex(o => string.Equals(o, value, StringComparison.Ordinal));
				if (index < 0)
					throw new ArgumentException("The radio buttons have no option named '" + value + "'.");
				radio.SelectedIndex = index;
			}
		}

		/// <summary>
		/// The export name of each button: the name of its "on" appearance.
		/// </summary>
		private List<string> Options()
		{
			var options = new List<string>();
			PdfArray kids = radio.Elements.GetArray("/Kids");
			for (int i = 0; kids != null && i < kids.Elements.Count; i++)
			{
				PdfDictionary kid = kids.Elements.GetDictionary(i);
				PdfDictionary normal = kid?.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
				string name = normal?.Elements.Keys.Select(k => k.TrimStart('/')).FirstOrDefault(k => k != "Off");
				options.Add(name ?? string.Empty);
			}
			return options;
		}
	}
}
