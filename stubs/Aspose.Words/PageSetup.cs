// Stand-in for Aspose.Words (not served): the header and footer layout settings of a section.
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	public class PageSetup
	{
		private readonly Document document;
		private readonly W.SectionProperties properties;

		internal PageSetup(Document document, W.SectionProperties properties)
		{
			this.document = document;
			this.properties = properties;
		}

		// In points; the section's page size is kept in twentieths of a point, Letter where it names none.
		public double PageWidth
		{
			get { return (properties.GetFirstChild<W.PageSize>()?.Width?.Value ?? 12240u) / 20.0; }
		}

		public double PageHeight
		{
			get { return (properties.GetFirstChild<W.PageSize>()?.Height?.Value ?? 15840u) / 20.0; }
		}

		public bool DifferentFirstPageHeaderFooter
		{
			get
			{
				W.TitlePage titlePage = properties.GetFirstChild<W.TitlePage>();
				return titlePage != null && (titlePage.Val == null || titlePage.Val.Value);
			}
			set
			{
				properties.RemoveAllChildren<W.TitlePage>();
				if (value)
					properties.AppendChild(new W.TitlePage());
			}
		}

		// Word keeps this one setting for the whole document, in its settings part.
		public bool OddAndEvenPagesHeaderFooter
		{
			get
			{
				W.EvenAndOddHeaders evenAndOdd = document.Word.MainDocumentPart.DocumentSettingsPart?.Settings?.GetFirstChild<W.EvenAndOddHeaders>();
				return evenAndOdd != null && (evenAndOdd.Val == null || evenAndOdd.Val.Value);
			}
			set
			{
				MainDocumentPart main = document.Word.MainDocumentPart;
				DocumentSettingsPart settingsPart = main.DocumentSettingsPart ?? main.AddNewPart<DocumentSettingsPart>();
				if (settingsPart.Settings == null)
					settingsPart.Settings = new W.Settings();
				settingsPart.Settings.RemoveAllChildren<W.EvenAndOddHeaders>();
				if (value)
					settingsPart.Settings.AppendChild(new W.EvenAndOddHeaders());
			}
		}
	}
}
