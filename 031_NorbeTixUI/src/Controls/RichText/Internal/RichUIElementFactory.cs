/*
 * Builds the custom inline elements that the rich text editor embeds: data fields, links and
 * images. The CreateLink, CreateImage and CreateDataField methods build elements from plain
 * values. The two Create overloads build them from a parsed element by matching its tag name:
 * "input" gives a data field, "a" a link and "img" an image. Any other name, or a null element,
 * yields null.
 */
using System.Windows;
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Controls.RichText.Internal;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal static class RichUIElementFactory
    {
        internal static UIElement CreateLink(string label, string uri)
        {
            return new LinkElement()
            {
                Label = label,
                NavigateUri = uri,
            };
        }

        internal static UIElement CreateImage(string uri, double width, double height)
        {
            return new ImageElement(uri, width, height);
        }

        internal static UIElement CreateDataField(string key)
        {
            return new DataFieldElement(key);
        }

        internal const string ElementNameDataField = "input";
        internal const string ElementNameLink = "a";
        internal const string ElementNameImage = "img";
        internal const string ElementNameFieldExtension = "xfield";

        /// <summary>
        /// Tag names are compared exactly as written, so a name in another case, such as "IMG",
        /// returns null.
        /// </summary>
        internal static UIElement Create(C1HtmlElement element)
        {
            if (element != null)
            {
                if (element.Name == ElementNameDataField)
                {
                    return new DataFieldElement(element);
                }
                else if (element.Name == ElementNameLink)
                {
                    return new LinkElement(element);
                }
                else if (element.Name == ElementNameImage)
                {
                    return new ImageElement(element);
                }
            }
            return null;
        }

        /// <summary>
        /// Comparing an XName with a string constant turns the constant into a name with no
        /// namespace, so only unqualified tags match.
        /// </summary>
        internal static UIElement Create(XElement element)
        {
            if (element != null)
            {
                if (element.Name == ElementNameDataField)
                {
                    return new DataFieldElement(element);
                }
                else if (element.Name == ElementNameLink)
                {
                    return new LinkElement(element);
                }
                else if (element.Name == ElementNameImage)
                {
                    return new ImageElement(element);
                }
            }
            return null;
        }
    }
}
