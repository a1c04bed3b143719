/*
 * Turns a platform entity into an HTML anchor string and reads such a string back. ConvertToLink
 * writes the entity's id and type as peId and peType attributes and its name as the link text, all
 * HTML-encoded. If the handler URL parses, it also adds an href with an id/type query that opens
 * in a new window. MapAttributesFromLink parses the anchor as XML, which decodes those entities,
 * and copies the name, id and type back onto an entity.
 */
using System;
using System.Xml.Linq;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Data
{
	public static class PlatformEntityUtility
	{
		#region consts
		private const string AnchorTagString = "a";
		public const string PeIdTagString = "peId";
		public const string PeTypeTagString = "peType";
		#endregion

		#region helper methods
		public static string ConvertToLink(IPlatformEntityInfo platformEntity, string handlerUrl)
		{
			if (platformEntity == null) return string.Empty;
			UriBuilder uri = null;
			string linkAttributesString = null;
			if (handlerUrl != null)
			{
				try
				{
					uri = new UriBuilder(handlerUrl);
				}
				catch (UriFormatException)
				{
					//bypass the creation of a link and just format the result based on the other attributes
				}
			}
			if (uri != null)
			{
                // Each value is wrapped in double quotes inside the query. The HtmlEncode on the
                // next line turns those quotes into &quot; within the href attribute.
                uri.Query = string.Format(@"id=""{0}""&type=""{1}""", platformEntity.Id, platformEntity.Type);
				linkAttributesString = String.Format(" href=\"{0}\" target=\"_blank\"", HtmlEncode(uri.ToString()));
			}
			// With no usable handler, the entity with Id 42, Type Doc and Name A&B gives <a
			// peId="42" peType="Doc">A&amp;B</a>.
			return String.Format("<{0}{1} {2}=\"{3}\" {4}=\"{5}\">{6}</{0}>",
								 AnchorTagString, linkAttributesString ?? String.Empty,
								 PeIdTagString, HtmlEncode(platformEntity.Id),
								 PeTypeTagString, HtmlEncode(platformEntity.Type),
								 HtmlEncode(platformEntity.Name));
		}

		private static string HtmlEncode(string value)
		{
			if (string.IsNullOrEmpty(value)) return string.Empty;
			// "&" is replaced first; if it came later, the ampersands of the other entities would
			// be encoded a second time.
			return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
			            .Replace("\"", "&quot;").Replace("'", "&#39;");
		}

		public static void MapAttributesFromLink(string linkText, IPlatformEntityInfo platformEntity)
		{
			if (platformEntity == null) return; //nothing to map
			if (linkText == null) return; //nothing to map
            try
            {
                // Any failure to parse is swallowed, and the entity is left unchanged. The link
                // text becomes the Name, and only the peId and peType attributes are read, so href
                // and target are ignored.
                var element = XElement.Parse(linkText);
                platformEntity.Name = element.Value;
                var defaultNamespace = element.GetDefaultNamespace();
                foreach (XAttribute attrib in element.Attributes())
                {
                    if (attrib.Name == XName.Get(PeIdTagString,defaultNamespace.NamespaceName)) platformEntity.Id = attrib.Value;
                    if (attrib.Name == XName.Get(PeTypeTagString, defaultNamespace.NamespaceName)) platformEntity.Type = attrib.Value;
                }
            }
            catch
            {
                //do nothing
            }
		}
		#endregion
	}
}
