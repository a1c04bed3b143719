/*
 * Converts between an XML tree and a C1 rich-text element tree in both directions, and saves or
 * loads a list of ignored pattern strings as XML. ToC1TextElement and ToXElement each turn one
 * node into its counterpart through a private Build overload, then recurse into the children.
 * Build maps the names Document, Paragraph, Text and Element to C1Document, C1Paragraph, C1Run and
 * ElementSpan. A node whose name or type is not in that map yields null, and its whole subtree is
 * dropped. The Element mapping carries its id and isText attributes across, so an element written
 * by ToXElement can be read back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;
using System.Xml;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
    public static class IntelliboxConversion
    {
        private const string IntelliBoxNamespace = "";

        public static C1TextElement ToC1TextElement(this XElement element)
        {
            C1TextElement result = Build(element);
            if (result != null)
            {
                // XElement.Value joins the text of every descendant, so a Text node's run gets all
                // text under it, and its child elements are then converted as well.
                if (result is C1Run) ((C1Run)result).Text = element.Value;

                foreach (XElement child in element.Elements())
                {
                    // A child that Build cannot map returns null and is skipped. Its own children
                    // are not looked at.
                    C1TextElement childResult = ToC1TextElement(child);
                    if (childResult != null) result.Children.Add(childResult);
                }
            }

            return result;
        }

        public static XElement ToXElement(this C1TextElement element)
        {
            XElement result = Build(element, IntelliBoxNamespace);
            if (result != null)
            {
                if (element is C1Run)
                {
                    result.Value = ((C1Run)element).Text;
                }
                else if (element is ElementSpan)
                {
                    // The span's Id and IsText go into attributes. XmlConvert writes "true" or
                    // "false", which Convert.ToBoolean in Build reads back.
                    result.SetAttributeValue(XName.Get("id", IntelliBoxNamespace), ((C1TextElement)((ElementSpan)element)).Id);
                    result.SetAttributeValue(XName.Get("isText", IntelliBoxNamespace), XmlConvert.ToString(((ElementSpan)element).IsText));
                }

                foreach (C1TextElement child in element.Children)
                {
                    XElement childResult = ToXElement(child);
                    if (childResult != null) result.Add(childResult);
                }
            }

            return result;
        }

        internal static XElement SaveIgnoredPatterns(this Intellibox editor)
        {
            // Writes one Pattern child per entry, in the order IgnoredPatterns enumerates.
            // LoadIgnoredPatterns reads that shape back.
            XElement result = new XElement(XName.Get("IgnoredPatterns", IntelliBoxNamespace));

            foreach (string pattern in editor.IgnoredPatterns)
            {
                XElement element = new XElement(XName.Get("Pattern", IntelliBoxNamespace));
                element.Value = pattern;
                result.Add(element);
            }

            return result;
        }

        internal static IEnumerable<string> LoadIgnoredPatterns(this XDocument document)
        {
            List<string> result = new List<string>();

            // The IgnoredPatterns element is looked for only as a direct child of the root. If it
            // is absent, an empty list comes back.
            XElement ignoredPatterns = document.Root.Element(XName.Get("IgnoredPatterns", IntelliBoxNamespace));
            if (ignoredPatterns != null)
            {
                foreach (XElement element in ignoredPatterns.Elements(XName.Get("Pattern", IntelliBoxNamespace)))
                {
                    result.Add(element.Value);
                }
            }

            return result;
        }

        private static C1TextElement Build(XElement element)
        {
            if (element.Name == "Document") return new C1Document();
            if (element.Name == "Paragraph") return new C1Paragraph();
            if (element.Name == "Text") return new C1Run();

            if (element.Name == "Element")
            {
                // If the id or isText attribute is missing, this throws. Convert.ToBoolean also
                // throws on any text other than a case-insensitive true or false.
                string id = element.Attribute(XName.Get("id", IntelliBoxNamespace)).Value;
                bool isText = Convert.ToBoolean(element.Attribute(XName.Get("isText", IntelliBoxNamespace)).Value);

                if (isText) return ElementSpan.BuildTextElement(id);
                else return ElementSpan.BuildFieldElement(id);
            }

            return null;
        }

        /// <summary>
        /// The type tests run in order, and the first one that matches wins. Any other
        /// C1TextElement type gives null.
        /// </summary>
        private static XElement Build(C1TextElement element, string namespaceName)
        {
            XElement result = null;

            if (element is C1Document)
            {
                result = new XElement(XName.Get("Document", namespaceName));
            }
            else if (element is C1Paragraph)
            {
                result = new XElement(XName.Get("Paragraph", namespaceName));
            }
            else if (element is ElementSpan)
            {
                result = new XElement(XName.Get("Element", namespaceName));
            }
            else if (element is C1Run)
            {
                result = new XElement(XName.Get("Text", namespaceName));                
            }
           
            return result;
        }
    }
}
