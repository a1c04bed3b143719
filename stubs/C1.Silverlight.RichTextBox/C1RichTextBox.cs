// Stand-in for ComponentOne's C1RichTextBox: a WPF RichTextBox that shows and edits a C1Document, read from and written to HTML
namespace C1.Silverlight.RichTextBox
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Navigation;
    using C1.Silverlight.RichTextBox.Documents;
    using C1.Silverlight.SpellChecker;

    /// <summary>
    /// The document model (Document) is what the box's members read and edit; the box shows it in its
    /// WPF FlowDocument, built anew after each change (once per history group), and text typed into
    /// the FlowDocument is read back into the model.
    /// </summary>
    public class C1RichTextBox : System.Windows.Controls.RichTextBox
    {
        private C1Document document;
        private C1TextRange selection;
        private TextWrapping textWrapping = TextWrapping.Wrap;
        private bool rendering;
        private bool pendingChange;
        // The WPF element shown for each model element, from the last rendering.
        private readonly Dictionary<C1TextElement, TextElement> views = new Dictionary<C1TextElement, TextElement>();
        // A run shown in parts (where range styles start or end): its parts and where each starts in its text.
        private readonly Dictionary<C1Run, List<KeyValuePair<Run, int>>> parts = new Dictionary<C1Run, List<KeyValuePair<Run, int>>>();

        public C1RichTextBox()
        {
            this.HtmlFilter = new HtmlFilter();
            this.DocumentHistory = new DocumentHistory();
            this.DocumentHistory.GroupClosed += (sender, e) => this.FlushChange();
            this.ViewManager = new C1RichTextViewManager(this);
            this.Document = new C1Document();
            base.TextChanged += this.OnViewTextChanged;
            base.SelectionChanged += this.OnViewSelectionChanged;
            DataObject.AddPastingHandler(this, this.OnViewPasting);
            this.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(this.OnViewRequestNavigate));
            this.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnViewMouseLeftButtonUp), true);
            this.StyleOverrides = new ObservableCollection<C1RangeStyleCollection>();
            this.StyleOverrides.CollectionChanged += this.OnStyleOverridesChanged;
        }

        /// <summary>
        /// Raised after a new document was set.
        /// </summary>
        public event EventHandler DocumentChanged;

        /// <summary>
        /// Raised when the left mouse button is released over an element of the document.
        /// </summary>
        public event MouseButtonEventHandler ElementMouseLeftButtonUp;

        /// <summary>
        /// Styles shown over ranges of the document, on top of its elements' own style.
        /// </summary>
        public ObservableCollection<C1RangeStyleCollection> StyleOverrides { get; private set; }

        public string SelectedText
        {
            get { return this.selection.Text; }
        }

        /// <summary>
        /// Raised after the document changed, by an edit in the box or through the model.
        /// </summary>
        public new event EventHandler<C1TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Raised before a paste; a handler that sets Handled cancels it.
        /// </summary>
        public event EventHandler<ClipboardEventArgs> ClipboardPasting;

        /// <summary>
        /// Raised when a hyperlink of the document is followed.
        /// </summary>
        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;

        public HtmlFilter HtmlFilter { get; private set; }

        public DocumentHistory DocumentHistory { get; private set; }

        public C1RichTextViewManager ViewManager { get; private set; }

        public C1SpellChecker SpellChecker { get; set; }

        /// <summary>
        /// The document; an element other than a document that is set here becomes the content of a new one.
        /// </summary>
        public new C1TextElement Document
        {
            get { return this.document; }
            set
            {
                if (this.document != null)
                    this.document.Changed -= this.OnDocumentChanged;
                this.document = value as C1Document;
                if (this.document == null)
                {
                    this.document = new C1Document();
                    if (value != null)
                        this.document.Children.Add(value);
                }
                this.document.Changed += this.OnDocumentChanged;
                this.selection = new C1TextRange(this.document.ContentEnd, this.document.ContentEnd);
                this.OnDocumentChanged(this.document, EventArgs.Empty);
                if (this.DocumentChanged != null)
                    this.DocumentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The document as HTML (see HtmlFilter.ConvertToDocument and ConvertFromDocument).
        /// </summary>
        public string Html
        {
            get { return this.GetHtml(HtmlEncoding.Minimum); }
            set { this.Document = this.HtmlFilter.ConvertToDocument(value); }
        }

        public string GetHtml(HtmlEncoding encoding)
        {
            return HtmlFilter.Write(this.HtmlFilter.ConvertFromDocument(this.document), encoding);
        }

        /// <summary>
        /// The document's plain text; setting it makes a paragraph of each line.
        /// </summary>
        public new string Text
        {
            get { return this.document.Text; }
            set
            {
                C1Document text = new C1Document();
                foreach (string line in (value ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
                {
                    C1Paragraph paragraph = new C1Paragraph();
                    paragraph.Inlines.Add(new C1Run() { Text = line });
                    text.Children.Add(paragraph);
                }
                this.Document = text;
            }
        }

        public TextWrapping TextWrapping
        {
            get { return this.textWrapping; }
            set
            {
                this.textWrapping = value;
                // A FlowDocument wraps at its page width: without wrapping, lines run as wide as they are.
                base.Document.PageWidth = value == TextWrapping.NoWrap ? 100000 : double.NaN;
            }
        }

        /// <summary>
        /// The selected range of the document; setting it selects the range in the box too.
        /// </summary>
        public new C1TextRange Selection
        {
            get { return this.selection; }
            set
            {
                this.selection = value;
                this.ShowSelection();
            }
        }

        /// <summary>
        /// The document position nearest to the point (in the box's coordinates).
        /// </summary>
        public C1TextPointer GetPositionFromPoint(Point point)
        {
            return this.ToModel(base.GetPositionFromPoint(point, true)) ?? this.document.ContentEnd;
        }

        /// <summary>
        /// The caret rectangle at the position, in the box's coordinates.
        /// </summary>
        public Rect GetRectFromPosition(C1TextPointer position)
        {
            TextPointer view = this.ToView(position);
            return view != null ? view.GetCharacterRect(position.LogicalDirection) : Rect.Empty;
        }

        #region Model and view

        private void OnStyleOverridesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (C1RangeStyleCollection styles in e.OldItems ?? new C1RangeStyleCollection[0])
                styles.Changed -= this.OnRangeStylesChanged;
            foreach (C1RangeStyleCollection styles in e.NewItems ?? new C1RangeStyleCollection[0])
                styles.Changed += this.OnRangeStylesChanged;
            this.OnRangeStylesChanged(sender, e);
        }

        private void OnRangeStylesChanged(object sender, EventArgs e)
        {
            // Range styles change the view only; inside a history group it is shown when the group closes.
            if (this.rendering)
                return;
            if (this.DocumentHistory.IsGrouping)
                this.pendingChange = true;
            else
                this.Render();
        }

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            if (this.rendering)
                return;
            this.pendingChange = true;
            if (!this.DocumentHistory.IsGrouping)
                this.FlushChange();
        }

        private void FlushChange()
        {
            if (!this.pendingChange)
                return;
            this.pendingChange = false;
            this.Render();
            if (this.TextChanged != null)
                this.TextChanged(this, new C1TextChangedEventArgs());
        }

        private void Render()
        {
            this.rendering = true;
            try
            {
                this.views.Clear();
                this.parts.Clear();
                base.Document.Blocks.Clear();
                Paragraph loose = null;
                foreach (C1TextElement child in this.document.Children)
                {
                    if (child is C1Block)
                    {
                        loose = null;
                        Paragraph paragraph = new Paragraph();
                        this.Show(child, paragraph);
                        base.Document.Blocks.Add(paragraph);
                        foreach (C1TextElement inline in child.Children)
                            paragraph.Inlines.AddRange(this.RenderInline(inline));
                    }
                    else
                    {
                        // Inlines at the root stand in a paragraph of their own.
                        if (loose == null)
                            base.Document.Blocks.Add(loose = new Paragraph());
                        loose.Inlines.AddRange(this.RenderInline(child));
                    }
                }
            }
            finally
            {
                this.rendering = false;
            }
            this.ShowSelection();
        }

        private void ShowSelection()
        {
            // A selection whose elements left the document is not shown.
            TextPointer start = this.ToView(this.selection.Start), end = this.ToView(this.selection.End);
            if (start == null || end == null)
                return;
            this.rendering = true;
            try
            {
                base.Selection.Select(start, end);
            }
            finally
            {
                this.rendering = false;
            }
        }

        private void OnViewSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.rendering)
                return;
            C1TextPointer start = this.ToModel(base.Selection.Start), end = this.ToModel(base.Selection.End);
            if (start != null && end != null)
                this.selection = new C1TextRange(start, end);
        }

        private IEnumerable<Inline> RenderInline(C1TextElement element)
        {
            C1Run run = element as C1Run;
            if (run != null)
                return this.RenderRun(run);
            Inline view;
            C1InlineUIContainer container = element as C1InlineUIContainer;
            if (container != null)
            {
                // A UI element has one parent: it leaves the container of the last rendering.
                InlineUIContainer old = container.Content != null ? LogicalTreeHelper.GetParent(container.Content) as InlineUIContainer : null;
                if (old != null)
                    old.Child = null;
                view = new InlineUIContainer(container.Content);
            }
            else
            {
                C1Hyperlink link = element as C1Hyperlink;
                Span span = link != null ? new Hyperlink() { NavigateUri = link.NavigateUri, TargetName = link.TargetName } : new Span();
                foreach (C1TextElement child in element.Children)
                    span.Inlines.AddRange(this.RenderInline(child));
                view = span;
            }
            this.Show(element, view);
            return new[] { view };
        }

        /// <summary>
        /// The run's text in parts, cut where the range styles over it start and end; each part takes
        /// the styles over it.
        /// </summary>
        private IEnumerable<Inline> RenderRun(C1Run run)
        {
            int start = run.ContentStart.Symbol, length = run.Text.Length;
            List<C1RangeStyle> styles = new List<C1RangeStyle>();
            SortedSet<int> cuts = new SortedSet<int>() { 0, length };
            foreach (C1RangeStyle style in this.StyleOverrides.SelectMany(c => c))
            {
                if (style.Range.Start.Element.Root != this.document)
                    continue;
                int from = Math.Max(style.Range.Start.Symbol - start, 0), to = Math.Min(style.Range.End.Symbol - start, length);
                if (to <= from)
                    continue;
                styles.Add(style);
                cuts.Add(from);
                cuts.Add(to);
            }
            List<KeyValuePair<Run, int>> runParts = new List<KeyValuePair<Run, int>>();
            int[] points = cuts.ToArray();
            for (int i = 0; i == 0 || i < points.Length - 1; i++)
            {
                int from = points[i], to = points.Length > 1 ? points[i + 1] : 0;
                Run part = new Run(run.Text.Substring(from, to - from));
                this.Show(run, part);
                foreach (C1RangeStyle style in styles)
                    if (style.Range.Start.Symbol - start <= from && to <= style.Range.End.Symbol - start)
                        ApplyStyle(part, style.Style, run.FontSize);
                runParts.Add(new KeyValuePair<Run, int>(part, from));
            }
            this.views[run] = runParts[0].Key;
            this.parts[run] = runParts;
            return runParts.Select(p => (Inline)p.Key).ToArray();
        }

        /// <summary>
        /// Links the view to its element and sets the element's own style on it.
        /// </summary>
        private void Show(C1TextElement element, TextElement view)
        {
            this.Link(view, element);
            ApplyStyle(view, element.Style, element.FontSize);
        }

        private static void ApplyStyle(TextElement view, IEnumerable<KeyValuePair<StyleProperty, object>> styles, double fontSize)
        {
            foreach (KeyValuePair<StyleProperty, object> style in styles)
            {
                if (style.Key == C1TextElement.FontSizeProperty)
                    view.FontSize = (double)style.Value;
                else if (style.Key == C1TextElement.FontWeightProperty)
                    view.FontWeight = (FontWeight)style.Value;
                else if (style.Key == C1TextElement.FontStyleProperty)
                    view.FontStyle = (FontStyle)style.Value;
                else if (style.Key == C1TextElement.FontFamilyProperty)
                    view.FontFamily = (FontFamily)style.Value;
                else if (style.Key == C1TextElement.ForegroundProperty)
                    view.Foreground = (Brush)style.Value;
                else if (style.Key == C1TextElement.BackgroundProperty)
                    view.Background = (Brush)style.Value;
                else if (style.Key == C1TextElement.CursorProperty)
                    view.Cursor = (Cursor)style.Value;
                else if (style.Key == C1TextElement.TextDecorationsProperty && view is Inline)
                    ((Inline)view).TextDecorations = ToTextDecorations((C1TextDecorationCollection)style.Value);
                else if (style.Key == C1TextElement.VerticalAlignmentProperty && view is Inline)
                    ((Inline)view).BaselineAlignment = (C1VerticalAlignment)style.Value == C1VerticalAlignment.Center ? BaselineAlignment.Center : BaselineAlignment.Baseline;
                else if (style.Key == C1TextElement.TextAlignmentProperty && view is Block)
                    ((Block)view).TextAlignment = (TextAlignment)style.Value;
                else if (style.Key == C1TextElement.LineHeightProperty && view is Block)
                    ((Block)view).LineHeight = (double)style.Value * fontSize;
            }
        }

        /// <summary>
        /// WPF's decorations for the decorations: their pen takes the stroke and dashes of the line style.
        /// </summary>
        private static TextDecorationCollection ToTextDecorations(C1TextDecorationCollection decorations)
        {
            TextDecorationCollection result = new TextDecorationCollection();
            foreach (C1TextDecoration decoration in decorations ?? new C1TextDecorationCollection())
            {
                TextDecoration line = new TextDecoration() { Location = TextDecorationLocation.Underline, PenOffset = decoration.LocationOffset,
                    PenOffsetUnit = TextDecorationUnit.FontRecommended, PenThicknessUnit = TextDecorationUnit.FontRecommended };
                if (decoration.Style != null)
                {
                    Pen pen = new Pen() { Thickness = decoration.Thickness };
                    DoubleCollection dashes = null;
                    double dashOffset = 0;
                    foreach (Setter setter in decoration.Style.Setters.OfType<Setter>())
                    {
                        if (setter.Property == Shape.StrokeProperty)
                            pen.Brush = (Brush)setter.Value;
                        else if (setter.Property == Shape.StrokeDashArrayProperty)
                            dashes = (DoubleCollection)setter.Value;
                        else if (setter.Property == Shape.StrokeDashOffsetProperty)
                            dashOffset = Convert.ToDouble(setter.Value);
                    }
                    if (dashes != null)
                        pen.DashStyle = new DashStyle(dashes, dashOffset);
                    line.Pen = pen;
                }
                result.Add(line);
            }
            return result;
        }

        /// <summary>
        /// Reads text typed into the box back into the model: runs take their view's text, and
        /// views the box made (a new paragraph, run or span) become new elements.
        /// </summary>
        private void OnViewTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.rendering)
                return;
            this.rendering = true;
            try
            {
                List<C1TextElement> blocks = new List<C1TextElement>();
                foreach (Block block in base.Document.Blocks)
                {
                    Paragraph paragraph = block as Paragraph;
                    if (paragraph == null)
                        continue;
                    C1TextElement element = paragraph.Tag as C1TextElement ?? new C1Paragraph();
                    this.Link(paragraph, element);
                    this.ReadInlines(element, paragraph.Inlines);
                    blocks.Add(element);
                }
                this.document.Children.Clear();
                foreach (C1TextElement block in blocks)
                    this.document.Children.Add(block);
            }
            finally
            {
                this.rendering = false;
            }
            if (this.TextChanged != null)
                this.TextChanged(this, new C1TextChangedEventArgs());
        }

        private void ReadInlines(C1TextElement element, InlineCollection inlines)
        {
            List<C1TextElement> children = new List<C1TextElement>();
            foreach (Inline inline in inlines)
            {
                C1TextElement child = inline.Tag as C1TextElement;
                Run run = inline as Run;
                Span span = inline as Span;
                if (run != null)
                {
                    C1Run model = child as C1Run ?? new C1Run();
                    // The parts of one run follow each other: they join again.
                    if (children.Count > 0 && children[children.Count - 1] == model)
                    {
                        run.Tag = model;
                        this.parts[model].Add(new KeyValuePair<Run, int>(run, model.Text.Length));
                        model.Text += run.Text;
                        continue;
                    }
                    model.Text = run.Text;
                    this.Link(run, model);
                    this.parts[model] = new List<KeyValuePair<Run, int>>() { new KeyValuePair<Run, int>(run, 0) };
                    child = model;
                }
                else if (inline is LineBreak)
                    child = new C1Run() { Text = "\n" };
                else if (span != null)
                {
                    child = child ?? new C1Span();
                    this.Link(span, child);
                    this.ReadInlines(child, span.Inlines);
                }
                else if (child == null)
                    continue;
                children.Add(child);
            }
            element.Children.Clear();
            foreach (C1TextElement child in children)
                element.Children.Add(child);
        }

        private void Link(TextElement view, C1TextElement element)
        {
            view.Tag = element;
            this.views[element] = view;
        }

        /// <summary>
        /// The end of the element's view (of its last part for a run shown in parts).
        /// </summary>
        private TextPointer ViewEnd(C1TextElement element)
        {
            List<KeyValuePair<Run, int>> runParts;
            if (element is C1Run && this.parts.TryGetValue((C1Run)element, out runParts))
                return runParts[runParts.Count - 1].Key.ElementEnd;
            return this.views[element].ElementEnd;
        }

        internal C1TextPointer ToModel(TextPointer position)
        {
            if (position == null)
                return null;
            TextElement parent = position.Parent as TextElement;
            C1TextElement element = parent != null ? parent.Tag as C1TextElement : null;
            if (element == null)
                return parent == null && position.Parent is FlowDocument
                    ? new C1TextPointer(this.document, base.Document.Blocks.Count(b => b.ElementEnd.CompareTo(position) <= 0), position.LogicalDirection)
                    : null;
            if (element is C1Run)
            {
                List<KeyValuePair<Run, int>> runParts;
                int partStart = this.parts.TryGetValue((C1Run)element, out runParts) ? runParts.FirstOrDefault(p => p.Key == parent).Value : 0;
                return new C1TextPointer(element, partStart + new TextRange(parent.ContentStart, position).Text.Length, position.LogicalDirection);
            }
            int index = element.Children.TakeWhile(c => this.views.ContainsKey(c) && this.ViewEnd(c).CompareTo(position) <= 0).Count();
            return new C1TextPointer(element, index, position.LogicalDirection);
        }

        internal TextPointer ToView(C1TextPointer position)
        {
            TextElement view;
            if (position.Element == this.document)
            {
                Block[] blocks = base.Document.Blocks.ToArray();
                return position.Offset < blocks.Length ? blocks[position.Offset].ElementStart : base.Document.ContentEnd;
            }
            if (!this.views.TryGetValue(position.Element, out view))
                return null;
            List<KeyValuePair<Run, int>> runParts;
            if (position.Element is C1Run && this.parts.TryGetValue((C1Run)position.Element, out runParts))
            {
                KeyValuePair<Run, int> part = runParts.Last(p => p.Value <= position.Offset);
                return part.Key.ContentStart.GetPositionAtOffset(position.Offset - part.Value, position.LogicalDirection);
            }
            TextElement child;
            if (position.Offset < position.Element.Children.Count && this.views.TryGetValue(position.Element.Children[position.Offset], out child))
                return child.ElementStart;
            return view.ContentEnd;
        }

        internal C1TextElement ElementOf(TextPointer position)
        {
            for (DependencyObject parent = position != null ? position.Parent : null; parent is TextElement; parent = ((TextElement)parent).Parent)
            {
                C1TextElement element = ((TextElement)parent).Tag as C1TextElement;
                if (element != null)
                    return element;
            }
            return null;
        }

        private void OnViewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ElementMouseLeftButtonUp != null && this.ViewManager.GetElementFromPoint(e.GetPosition(this)) != null)
                this.ElementMouseLeftButtonUp(this, e);
        }

        private void OnViewPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (this.ClipboardPasting == null)
                return;
            ClipboardEventArgs args = new ClipboardEventArgs();
            this.ClipboardPasting(this, args);
            if (args.Handled)
                e.CancelCommand();
        }

        private void OnViewRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink view = e.OriginalSource as Hyperlink;
            C1Hyperlink link = view != null ? view.Tag as C1Hyperlink : null;
            if (link != null && this.RequestNavigate != null)
                this.RequestNavigate(this, new RequestNavigateEventArgs(link));
        }

        #endregion
    }

    public class C1TextChangedEventArgs : EventArgs
    {
    }

    public class RequestNavigateEventArgs : EventArgs
    {
        public RequestNavigateEventArgs(C1Hyperlink hyperlink)
        {
            this.Hyperlink = hyperlink;
        }

        public C1Hyperlink Hyperlink { get; private set; }
    }

    /// <summary>
    /// Maps between the box's coordinates and the document's elements and positions.
    /// </summary>
    public class C1RichTextViewManager
    {
        private readonly C1RichTextBox box;

        internal C1RichTextViewManager(C1RichTextBox box)
        {
            this.box = box;
        }

        public Point GetPointFromMouseEvent(UIElement relativeTo, MouseEventArgs e)
        {
            return e.GetPosition(relativeTo);
        }

        /// <summary>
        /// The innermost element shown at the point, or null.
        /// </summary>
        public C1TextElement GetElementFromPoint(Point point)
        {
            return this.box.ElementOf(((System.Windows.Controls.RichTextBox)this.box).GetPositionFromPoint(point, true));
        }

        /// <summary>
        /// The caret rectangle at the position, in document coordinates (the box's, plus its scroll offsets).
        /// </summary>
        public Rect GetRectFromPosition(C1TextPointer position)
        {
            TextPointer view = this.box.ToView(position);
            if (view == null)
                return Rect.Empty;
            Rect rect = view.GetCharacterRect(position.LogicalDirection);
            rect.Offset(this.box.HorizontalOffset, this.box.VerticalOffset);
            return rect;
        }
    }
}
