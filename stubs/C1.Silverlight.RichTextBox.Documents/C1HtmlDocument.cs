// Stand-in for ComponentOne's HTML document model: a document, its elements and text nodes
namespace C1.Silverlight.RichTextBox.Documents
{
    using System.Collections.Generic;

    public class C1HtmlDocument
    {
        public C1HtmlDocument(C1HtmlElement root)
        {
            this.Root = root;
            root.OwnerDocument = this;
        }

        public C1HtmlElement Root { get; private set; }
    }

    public abstract class C1HtmlNode
    {
        internal C1HtmlDocument OwnerDocument;

        public C1HtmlElement Parent { get; internal set; }

        /// <summary>
        /// The document whose root holds this node.
        /// </summary>
        public C1HtmlDocument Document
        {
            get { return this.Parent != null ? this.Parent.Document : this.OwnerDocument; }
        }
    }

    public class C1HtmlElement : C1HtmlNode
    {
        private readonly List<C1HtmlNode> children = new List<C1HtmlNode>();

        public C1HtmlElement(string name)
        {
            this.Name = name;
            this.Attributes = new Dictionary<string, string>();
        }

        public string Name { get; private set; }

        public IDictionary<string, string> Attributes { get; private set; }

        public IList<C1HtmlNode> Children
        {
            get { return this.children; }
        }

        internal void AddChild(C1HtmlNode node)
        {
            if (node == null)
                return;
            node.Parent = this;
            this.children.Add(node);
        }

        public void Add(C1HtmlNode node)
        {
            this.AddChild(node);
        }

        public bool Remove(C1HtmlNode node)
        {
            if (!this.children.Remove(node))
                return false;
            node.Parent = null;
            return true;
        }
    }

    public class C1HtmlText : C1HtmlNode
    {
        public C1HtmlText(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}
