// Stand-in for Aspose.Words (not served): copies elements of one document into another, with the parts
// (images, headers, footers, links) they refer to and the styles they use that the target lacks.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
	/// <summary>
	/// Clones elements from one document into another and points every relationship attribute at a
	/// copied part, hyperlink or external relationship, copying each id once per call. An id that
	/// resolves to nothing keeps its old value. Styles are copied only under KeepSourceFormatting,
	/// and only those whose id the target lacks, so a clashing target style wins. Aspose.Words also
	/// copies missing styles under UseDestinationStyles, which this stub leaves alone.
	/// </summary>
	internal static class NodeImporter
	{
		private const string RelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

		public static List<OpenXmlElement> Import(Document source, Document target, IEnumerable<OpenXmlElement> elements, ImportFormatMode mode)
		{
			MainDocumentPart from = source.Word.MainDocumentPart;
			MainDocumentPart to = target.Word.MainDocumentPart;
			Dictionary<string, string> ids = new Dictionary<string, string>();
			List<OpenXmlElement> copies = new List<OpenXmlElement>();
			foreach (OpenXmlElement element in elements)
			{
				OpenXmlElement copy = element.CloneNode(true);
				foreach (OpenXmlElement node in new[] { copy }.Concat(copy.Descendants()))
				{
					foreach (OpenXmlAttribute attribute in node.GetAttributes().Where(entry => entry.NamespaceUri == RelationshipNamespace).ToList())
					{
						if (!ids.TryGetValue(attribute.Value, out string id))
						{
							id = CopyRelationship(from, to, attribute.Value);
							ids[attribute.Value] = id;
						}
						if (id != null)
							node.SetAttribute(new OpenXmlAttribute(attribute.Prefix, attribute.LocalName, attribute.NamespaceUri, id));
					}
				}
				copies.Add(copy);
			}
			if (mode == ImportFormatMode.KeepSourceFormatting)
				CopyStyles(from, to, copies);
			return copies;
		}

		private static string CopyRelationship(MainDocumentPart from, MainDocumentPart to, string id)
		{
			IdPartPair pair = from.Parts.FirstOrDefault(entry => entry.RelationshipId == id);
			if (pair.OpenXmlPart != null)
				return to.GetIdOfPart(to.AddPart(pair.OpenXmlPart));
			HyperlinkRelationship hyperlink = from.HyperlinkRelationships.FirstOrDefault(entry => entry.Id == id);
			if (hyperlink != null)
				return to.AddHyperlinkRelationship(hyperlink.Uri, hyperlink.IsExternal).Id;
			ExternalRelationship external = from.ExternalRelationships.FirstOrDefault(entry => entry.Id == id);
			if (external != null)
				return to.AddExternalRelationship(external.RelationshipType, external.Uri).Id;
			return null;
		}

		// The styles the copied elements name (and the styles those are based on) that the target does not hold.
		private static void CopyStyles(MainDocumentPart from, MainDocumentPart to, List<OpenXmlElement> copies)
		{
			W.Styles sourceStyles = from.StyleDefinitionsPart?.Styles;
			if (sourceStyles == null)
				return;
			StyleDefinitionsPart targetPart = to.StyleDefinitionsPart ?? to.AddNewPart<StyleDefinitionsPart>();
			if (targetPart.Styles == null)
				targetPart.Styles = new W.Styles();
			HashSet<string> held = new HashSet<string>(targetPart.Styles.Elements<W.Style>().Select(entry => entry.StyleId?.Value));
			Queue<string> wanted = new Queue<string>(copies.SelectMany(entry => entry.Descendants())
				.Select(entry => entry is W.ParagraphStyleId paragraph ? paragraph.Val?.Value : entry is W.RunStyle run ? run.Val?.Value : entry is W.TableStyle table ? table.Val?.Value : null)
				.Where(entry => entry != null));
			while (wanted.Count > 0)
			{
				string styleId = wanted.Dequeue();
				if (held.Contains(styleId))
					continue;
				W.Style style = sourceStyles.Elements<W.Style>().FirstOrDefault(entry => entry.StyleId?.Value == styleId);
				if (style == null)
					continue;
				held.Add(styleId);
				targetPart.Styles.AppendChild((W.Style)style.CloneNode(true));
				if (style.BasedOn?.Val?.Value != null)
					wanted.Enqueue(style.BasedOn.Val.Value);
			}
		}
	}
}
