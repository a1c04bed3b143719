/*
 * Turns a platform entity's id, type and name into an HTML anchor string, and reads them back out
 * of such markup. ConvertToLink writes the id and type as peId and peType attributes and the name
 * as the element text. MapAttributesFromLink parses that markup as XML to restore the three
 * values.
 */
using System;
using System.Security;
using TorveNor.ServiceLayer;
using System.Xml.Linq;

namespace TorveNor.Utilities.Data
{
    public static class PlatformEntityUtility
    {
        private const string AnchorTagString = "a";
        public const string PeIdTagString = "peId";
        public const string PeTypeTagString = "peType";

        /// <summary>
        /// A null entity gives an empty string. The href is added only when handlerUrl parses; a
        /// malformed URL is ignored, and the anchor is still produced without it. With id 7 and
        /// type Form, the query becomes id="7"&amp;type="Form", quotes included.
        /// </summary>
        public static string ConvertToLink(IPlatformEntityInfo platformEntity, string handlerUrl)
        {
            if (platformEntity == null) return string.Empty;

            UriBuilder uri = null;
            string uriLink = null;

            if (handlerUrl != null)
            {
                try
                {
                    uri = new UriBuilder(handlerUrl);
                }
                catch (UriFormatException )
                {
                }
            }



            if (uri != null)
            {
                string queryString = string.Format("id=\"{0}\"&type=\"{1}\"", platformEntity.Id, platformEntity.Type);
                uri.Query = queryString;

                // The whole URL is escaped so that the quotes in its query do not close the href
                // attribute.
                uriLink = string.Format(" href=\"{0}\" target=\"_blank\"", SecurityElement.Escape(uri.ToString()));
            }


            // Id, Type and Name are escaped, so a value holding a quote or angle bracket still gives
            // markup that MapAttributesFromLink can parse back.
            return string.Format("<{0}{1} {2}=\"{3}\" {4}=\"{5}\">{6}</{0}>"
                                  , AnchorTagString
                                  , uriLink??string.Empty
                                  , PeIdTagString
                                  , SecurityElement.Escape(platformEntity.Id)
                                  , PeTypeTagString
                                  , SecurityElement.Escape(platformEntity.Type)
                                  , SecurityElement.Escape(platformEntity.Name));

        }

        /// <summary>
        /// Does nothing for null input. Markup that fails to parse is ignored and the entity stays
        /// as it was. Otherwise Name takes the element's text, and Id and Type are set only when
        /// the matching attributes exist.
        /// </summary>
        public static void MapAttributesFromLink(string linkText, IPlatformEntityInfo platformEntity)
        {
            if (platformEntity == null) return;
            if (linkText == null) return;

            try
            {
                XElement link = XElement.Parse(linkText);

                platformEntity.Name = link.Value;

                XNamespace xn = link.GetDefaultNamespace();

                foreach (XAttribute att in link.Attributes())
                {
                    if (att.Name == XName.Get(PeIdTagString, xn.NamespaceName)) platformEntity.Id = att.Value;
                    if (att.Name == XName.Get(PeTypeTagString, xn.NamespaceName)) platformEntity.Type = att.Value;
                }
            }
            catch 
            {
            }
        }
    }
}
