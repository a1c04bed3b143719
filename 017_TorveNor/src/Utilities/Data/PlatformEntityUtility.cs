/*
 * Turns an entity's id, type and name into an HTML anchor string and reads such a string back into
 * an entity. ConvertToLink writes id and type as peId and peType attributes and the name as the
 * link text. It adds an href to handlerUrl only when that URL parses. MapAttributesFromLink parses
 * the markup as XML and copies the same attributes and text back.
 */
using System;
using System.Security;
using System.Xml.Linq;
using TorveNor.ServiceLayer;
#pragma warning disable IDE1006

namespace TorveNor.Utilities.Data
{
    public static class PlatformEntityUtility
    {
        private const String AnchorTagString = "a";

        public const String PeIdTagString = "peId";
        public const String PeTypeTagString = "peType";

        /// <summary>
        /// Example: Id "42", Type "Form", Name "A &amp; B" and a null handlerUrl give &lt;a
        /// peId="42" peType="Form"&gt;A &amp;amp; B&lt;/a&gt;; a null entity gives an empty string.
        /// </summary>
        public static String ConvertToLink(IPlatformEntityInfo platformEntity, String handlerUrl)
        {
            if (platformEntity == null)
            {
                return string.Empty;
            }

            UriBuilder builder = null;
            string hrefPart = null;
            if (handlerUrl != null)
            {
                try
                {
                    builder = new UriBuilder(handlerUrl);
                }
                catch (UriFormatException)
                {
                }
            }

            // A handlerUrl that UriBuilder rejects is ignored, and the link simply has no href.
            if (builder != null)
            {
                // Each query value is wrapped in quotes, as in id="42"&type="Form", and the whole
                // URL is escaped before it goes into the href attribute.
                builder.Query = String.Format(@"id=""{0}""&type=""{1}""", platformEntity.Id, platformEntity.Type);
                hrefPart = string.Format(" href=\"{0}\" target=\"_blank\"", SecurityElement.Escape(builder.ToString()));
            }

            return String.Format(@"<{0}{1} {2}=""{3}"" {4}=""{5}"">{6}</{0}>", 
                AnchorTagString, 
                hrefPart != null ? hrefPart : string.Empty, 
                PeIdTagString, SecurityElement.Escape(platformEntity.Id), 
                PeTypeTagString, SecurityElement.Escape(platformEntity.Type), 
                SecurityElement.Escape(platformEntity.Name));
        }

        public static void MapAttributesFromLink(string linkText, IPlatformEntityInfo platformEntity)
        {
            if (platformEntity == null)
            {
                return;
            }

            if (linkText == null)
            {
                return;
            }

            // Any parse error is swallowed and leaves the entity unchanged, so markup that is not
            // well-formed XML does nothing, including HTML entities that XML does not define.
            try
            {
                XElement element = XElement.Parse(linkText);
                // Value joins all descendant text, so nested tags inside the link add their text
                // to Name.
                platformEntity.Name = element.Value;

                var ns = element.GetDefaultNamespace();
                foreach (var attr in element.Attributes())
                {
                    // Attributes are matched in the element's default namespace, which is empty
                    // for markup from ConvertToLink; the element's own name is never checked.
                    if (attr.Name == XName.Get(PeIdTagString, ns.NamespaceName))
                    {
                        platformEntity.Id = attr.Value;
                    }

                    if (attr.Name == XName.Get(PeTypeTagString, ns.NamespaceName))
                    {
                        platformEntity.Type = attr.Value;
                    }
                }
            }
            catch
            { }
        }

    }
}
