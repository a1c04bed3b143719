// Stand-in for ComponentOne's HtmlFilter: parses HTML into a C1HtmlDocument (through HtmlAgilityPack)
namespace C1.Silverlight.RichTextBox.Documents
{
    using System.Linq;
    using HtmlAgilityPack;

    public class HtmlFilter
    {
        /// <summary>
        /// The document of the HTML text. Its root is the html element; a fragment without one gets an html
        /// root around its top-level nodes. Names are lower case, entities are decoded, comments dropped.
        /// </summary>
        public C1HtmlDocument ConvertToHtmlDocument(string html)
        {
            HtmlDocument parsed = new HtmlDocument();
            parsed.LoadHtml(html ?? string.Empty);
            HtmlNode[] top = parsed.DocumentNode.ChildNodes.Where(n => n.NodeType != HtmlNodeType.Comment
                && !(n.NodeType == HtmlNodeType.Text && string.IsNullOrWhiteSpace(n.InnerText))).ToArray();
            C1HtmlElement root;
            if (top.Length == 1 && top[0].NodeType == HtmlNodeType.Element && top[0].Name == "html")
                root = (C1HtmlElement)Convert(top[0]);
            else
            {
                root = new C1HtmlElement("html");
                foreach (HtmlNode node in parsed.DocumentNode.ChildNodes)
                    root.AddChild(Convert(node));
            }
            return new C1HtmlDocument(root);
        }

        private static C1HtmlNode Convert(HtmlNode node)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Text:
                    return new C1HtmlText(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text));
                case HtmlNodeType.Element:
                    C1HtmlElement element = new C1HtmlElement(node.Name.ToLowerInvariant());
                    foreach (HtmlAttribute attribute in node.Attributes)
                        element.Attributes[attribute.Name.ToLowerInvariant()] = HtmlEntity.DeEntitize(attribute.Value);
                    foreach (HtmlNode child in node.ChildNodes)
                        element.AddChild(Convert(child));
                    return element;
                default:
                    return null;
            }
        }
    }
}
