// Stand-in for ComponentOne's rich text document model: a tree of text elements (document, paragraphs, spans, runs)
namespace C1.Silverlight.RichTextBox.Documents
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// An element of the document tree. Its style holds the properties set on it; a property read
    /// falls back to the parent's value. Every change is reported to the root document.
    /// </summary>
    public abstract class C1TextElement
    {
        public static readonly StyleProperty FontSizeProperty = new StyleProperty("font-size", 12.0);
        public static readonly StyleProperty LineHeightProperty = new StyleProperty("line-height", 1.0);
        public static readonly StyleProperty FontWeightProperty = new StyleProperty("font-weight", FontWeights.Normal);
        public static readonly StyleProperty FontStyleProperty = new StyleProperty("font-style", FontStyles.Normal);
        public static readonly StyleProperty FontFamilyProperty = new StyleProperty("font-family", null);
        public static readonly StyleProperty ForegroundProperty = new StyleProperty("color", null);
        public static readonly StyleProperty BackgroundProperty = new StyleProperty("background-color", null);
        public static readonly StyleProperty TextDecorationsProperty = new StyleProperty("text-decoration", null);
        public static readonly StyleProperty TextAlignmentProperty = new StyleProperty("text-align", TextAlignment.Left);
        public static readonly StyleProperty BorderBrushProperty = new StyleProperty("border-color", null);
        // Properties without a CSS name are not written to HTML.
        public static readonly StyleProperty IsEditableProperty = new StyleProperty(null, true);
        public static readonly StyleProperty CursorProperty = new StyleProperty(null, null);
        public static readonly StyleProperty CornerRadiusProperty = new StyleProperty(null, new CornerRadius());
        public static readonly StyleProperty BorderThicknessProperty = new StyleProperty(null, new Thickness());
        public static readonly StyleProperty VerticalAlignmentProperty = new StyleProperty(null, C1VerticalAlignment.Baseline);

        protected C1TextElement()
        {
            this.Children = new C1TextElementCollection(this);
            this.Style = new C1TextElementStyle(this);
        }

        public C1TextElement Parent { get; internal set; }

        public bool IsRoot
        {
            get { return this.Parent == null; }
        }

        public C1TextElement Root
        {
            get { return this.Parent == null ? this : this.Parent.Root; }
        }

        public C1TextElementCollection Children { get; private set; }

        public C1TextElementStyle Style { get; private set; }

        public string Id { get; set; }

        public Cursor Cursor
        {
            get { return (Cursor)this.GetStyleValue(CursorProperty); }
            set { this.Style[CursorProperty] = value; }
        }

        /// <summary>
        /// False when the element's content is edited as a whole: it is deleted or replaced, not typed into.
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)this.GetStyleValue(IsEditableProperty); }
            set { this.Style[IsEditableProperty] = value; }
        }

        public System.Windows.Media.Brush Foreground
        {
            get { return (System.Windows.Media.Brush)this.GetStyleValue(ForegroundProperty); }
            set { this.Style[ForegroundProperty] = value; }
        }

        public double FontSize
        {
            get { return (double)this.GetStyleValue(FontSizeProperty); }
        }

        public double LineHeight
        {
            get { return (double)this.GetStyleValue(LineHeightProperty); }
        }

        /// <summary>
        /// The value set on this element or the nearest ancestor, else the property's default.
        /// </summary>
        public object GetStyleValue(StyleProperty property)
        {
            for (C1TextElement element = this; element != null; element = element.Parent)
            {
                object value;
                if (element.Style.TryGetValue(property, out value))
                    return value;
            }
            return property.DefaultValue;
        }

        /// <summary>
        /// The symbols that the element takes: its start and end tags and its content.
        /// </summary>
        internal virtual int ContentLength
        {
            get { return this.Children.Sum(c => c.Size); }
        }

        internal int Size
        {
            get { return this.ContentLength + 2; }
        }

        /// <summary>
        /// The position of the element's start tag in the document.
        /// </summary>
        internal int StartSymbol
        {
            get
            {
                if (this.Parent == null)
                    return 0;
                int position = this.Parent.StartSymbol + 1;
                foreach (C1TextElement sibling in this.Parent.Children)
                {
                    if (sibling == this)
                        break;
                    position += sibling.Size;
                }
                return position;
            }
        }

        public C1TextPointer ContentStart
        {
            get { return new C1TextPointer(this, 0); }
        }

        public C1TextPointer ContentEnd
        {
            get { return new C1TextPointer(this, this is C1Run ? ((C1Run)this).Text.Length : this.Children.Count); }
        }

        public C1TextRange ContentRange
        {
            get { return new C1TextRange(this.ContentStart, this.ContentEnd); }
        }

        /// <summary>
        /// The element and all its descendants, parents first.
        /// </summary>
        public IEnumerable<C1TextElement> Enumerate()
        {
            yield return this;
            foreach (C1TextElement child in this.Children.ToArray())
                foreach (C1TextElement element in child.Enumerate())
                    yield return element;
        }

        internal void OnChanged()
        {
            C1Document document = this.Root as C1Document;
            if (document != null)
                document.RaiseChanged();
        }
    }

    public enum C1VerticalAlignment
    {
        Baseline,
        Center
    }

    /// <summary>
    /// A style property (named as in CSS) with its default value.
    /// </summary>
    public sealed class StyleProperty
    {
        public StyleProperty(string name, object defaultValue)
        {
            this.Name = name;
            this.DefaultValue = defaultValue;
        }

        public string Name { get; private set; }

        public object DefaultValue { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// The style properties set on one element.
    /// </summary>
    public class C1TextElementStyle : Dictionary<StyleProperty, object>
    {
        private readonly C1TextElement owner;

        /// <summary>
        /// A style of no element (as a range style applies it).
        /// </summary>
        public C1TextElementStyle()
        {
        }

        internal C1TextElementStyle(C1TextElement owner)
        {
            this.owner = owner;
        }

        private void OnChanged()
        {
            if (this.owner != null)
                this.owner.OnChanged();
        }

        public new object this[StyleProperty property]
        {
            get { return base[property]; }
            set
            {
                base[property] = value;
                this.OnChanged();
            }
        }

        public new void Add(StyleProperty property, object value)
        {
            base.Add(property, value);
            this.OnChanged();
        }
    }

    /// <summary>
    /// The children of an element: adding one takes it from its former parent.
    /// </summary>
    public class C1TextElementCollection : Collection<C1TextElement>
    {
        private readonly C1TextElement owner;

        internal C1TextElementCollection(C1TextElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, C1TextElement item)
        {
            if (item.Parent != null)
            {
                int old = item.Parent.Children.IndexOf(item);
                if (item.Parent == this.owner && old < index)
                    index--;
                item.Parent.Children.Remove(item);
            }
            item.Parent = this.owner;
            base.InsertItem(index, item);
            this.owner.OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            this.owner.OnChanged();
        }

        protected override void ClearItems()
        {
            foreach (C1TextElement item in this)
                item.Parent = null;
            base.ClearItems();
            this.owner.OnChanged();
        }

        protected override void SetItem(int index, C1TextElement item)
        {
            this.RemoveItem(index);
            this.InsertItem(index, item);
        }
    }

    /// <summary>
    /// The inlines of a span: its children, as inlines.
    /// </summary>
    public class C1InlineCollection : IEnumerable<C1Inline>
    {
        private readonly C1TextElement owner;

        internal C1InlineCollection(C1TextElement owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return this.owner.Children.Count; }
        }

        public void Add(C1Inline inline)
        {
            this.owner.Children.Add(inline);
        }

        /// <summary>
        /// A WPF run joins as a run of its text.
        /// </summary>
        public void Add(System.Windows.Documents.Run run)
        {
            this.owner.Children.Add(new C1Run() { Text = run.Text });
        }

        public IEnumerator<C1Inline> GetEnumerator()
        {
            return this.owner.Children.OfType<C1Inline>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// The root of a document; it holds paragraphs.
    /// </summary>
    public class C1Document : C1TextElement
    {
        /// <summary>
        /// Raised after any element of the document changed.
        /// </summary>
        public event EventHandler Changed;

        internal void RaiseChanged()
        {
            if (this.Changed != null)
                this.Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The text of the runs; paragraphs are separated by a line break.
        /// </summary>
        public string Text
        {
            get { return string.Join("\r\n", this.Children.Select(p => string.Concat(p.Enumerate().OfType<C1Run>().Select(r => r.Text)))); }
        }
    }

    public abstract class C1Block : C1TextElement
    {
    }

    public class C1Paragraph : C1Block
    {
        public C1Paragraph()
        {
            this.Inlines = new C1InlineCollection(this);
        }

        public C1InlineCollection Inlines { get; private set; }
    }

    public abstract class C1Inline : C1TextElement
    {
    }

    public class C1Run : C1Inline
    {
        private string text = string.Empty;

        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value ?? string.Empty;
                this.OnChanged();
            }
        }

        internal override int ContentLength
        {
            get { return this.text.Length; }
        }
    }

    public class C1Span : C1Inline
    {
        public C1Span()
        {
            this.Inlines = new C1InlineCollection(this);
        }

        public C1InlineCollection Inlines { get; private set; }
    }

    public class C1Hyperlink : C1Span
    {
        public Uri NavigateUri { get; set; }

        public string TargetName { get; set; }
    }

    /// <summary>
    /// An inline that shows a UI element.
    /// </summary>
    public class C1InlineUIContainer : C1Inline
    {
        public UIElement Content { get; set; }
    }
}
