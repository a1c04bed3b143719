// Stand-in for ComponentOne's text positions, ranges and edit operations over its document model
namespace C1.Silverlight.RichTextBox.Documents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Documents;

    /// <summary>
    /// A position in the document: a character offset in a run, or a child index in another element.
    /// </summary>
    public class C1TextPointer : IComparable<C1TextPointer>
    {
        public C1TextPointer(C1TextElement element, int offset)
            : this(element, offset, LogicalDirection.Forward)
        {
        }

        public C1TextPointer(C1TextElement element, int offset, LogicalDirection direction)
        {
            this.Element = element;
            this.Offset = offset;
            this.LogicalDirection = direction;
        }

        public C1TextElement Element { get; private set; }

        public int Offset { get; private set; }

        public LogicalDirection LogicalDirection { get; private set; }

        /// <summary>
        /// The position counted in symbols from the document's start (each element takes a start and
        /// an end symbol, each character one).
        /// </summary>
        internal int Symbol
        {
            get
            {
                int position = this.Element.StartSymbol + 1;
                if (this.Element is C1Run)
                    return position + this.Offset;
                for (int i = 0; i < this.Offset && i < this.Element.Children.Count; i++)
                    position += this.Element.Children[i].Size;
                return position;
            }
        }

        /// <summary>
        /// The nearest position inside a run where the caret can stand: this one when it is in a run,
        /// else the end of the run before it or the start of the run after it.
        /// </summary>
        public C1TextPointer ClosestCaret
        {
            get
            {
                if (this.Element is C1Run)
                    return this;
                C1Run[] runs = this.Element.Root.Enumerate().OfType<C1Run>().ToArray();
                int symbol = this.Symbol;
                C1Run before = runs.LastOrDefault(r => r.ContentEnd.Symbol <= symbol);
                if (before != null && before.IsEditable)
                    return before.ContentEnd;
                C1Run after = runs.FirstOrDefault(r => r.ContentStart.Symbol >= symbol);
                return after != null ? after.ContentStart : this;
            }
        }

        /// <summary>
        /// The position in the document's Text (paragraphs separated by a line break).
        /// </summary>
        public int TextOffset
        {
            get
            {
                int symbol = this.Symbol, last = 0;
                foreach (KeyValuePair<C1Run, int> run in TextRuns(this.Element.Root))
                {
                    int start = run.Key.ContentStart.Symbol;
                    if (symbol <= start + run.Key.Text.Length)
                    {
                        if (symbol >= start)
                            return run.Value + symbol - start;
                        // Between runs: at the next run's start when it is in the same paragraph.
                        return TopOf(run.Key) == TopOf(this.Element) ? run.Value : last;
                    }
                    last = run.Value + run.Key.Text.Length;
                }
                return last;
            }
        }

        private static C1TextElement TopOf(C1TextElement element)
        {
            while (element.Parent != null && element.Parent.Parent != null)
                element = element.Parent;
            return element.Parent != null ? element : null;
        }

        public bool IsWordStart
        {
            get
            {
                string text = ((C1Document)this.Element.Root).Text;
                int offset = this.TextOffset;
                return offset < text.Length && char.IsLetterOrDigit(text[offset]) && (offset == 0 || !char.IsLetterOrDigit(text[offset - 1]));
            }
        }

        public bool IsWordEnd
        {
            get
            {
                string text = ((C1Document)this.Element.Root).Text;
                int offset = this.TextOffset;
                return offset > 0 && char.IsLetterOrDigit(text[offset - 1]) && (offset == text.Length || !char.IsLetterOrDigit(text[offset]));
            }
        }

        /// <summary>
        /// The runs of the document, in order, each with the offset in the document's Text where it starts.
        /// </summary>
        internal static IEnumerable<KeyValuePair<C1Run, int>> TextRuns(C1TextElement root)
        {
            int offset = 0;
            for (int i = 0; i < root.Children.Count; i++)
            {
                if (i > 0)
                    offset += 2;
                foreach (C1Run run in root.Children[i].Enumerate().OfType<C1Run>())
                {
                    yield return new KeyValuePair<C1Run, int>(run, offset);
                    offset += run.Text.Length;
                }
            }
        }

        /// <summary>
        /// The position at the offset of the document's Text: in the run that the offset falls in
        /// (at a run's end rather than the next one's start), else the document's end.
        /// </summary>
        internal static C1TextPointer FromTextOffset(C1TextElement root, int offset)
        {
            foreach (KeyValuePair<C1Run, int> run in TextRuns(root))
                if (offset <= run.Value + run.Key.Text.Length)
                    return new C1TextPointer(run.Key, Math.Max(0, offset - run.Value));
            return root.ContentEnd;
        }

        public int CompareTo(C1TextPointer other)
        {
            return this.Symbol.CompareTo(other.Symbol);
        }

        public static bool operator <(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <=(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(C1TextPointer a, C1TextPointer b)
        {
            return a.CompareTo(b) >= 0;
        }
    }

    /// <summary>
    /// The content between two positions of a document.
    /// </summary>
    public class C1TextRange
    {
        /// <summary>
        /// The empty range at the position.
        /// </summary>
        public C1TextRange(C1TextPointer position)
            : this(position, position)
        {
        }

        /// <summary>
        /// The range of length characters from the offset of the document's Text.
        /// </summary>
        public C1TextRange(C1TextElement document, int offset, int length)
            : this(C1TextPointer.FromTextOffset(document.Root, offset), C1TextPointer.FromTextOffset(document.Root, offset + length))
        {
            if (length > 0 && this.Start.Element is C1Run && this.Start.Offset == ((C1Run)this.Start.Element).Text.Length)
            {
                // A range of text starts in the run that holds its first character.
                C1TextPointer next = C1TextPointer.FromTextOffset(document.Root, offset + 1);
                if (next.Element != this.Start.Element && next.Element is C1Run)
                    this.Start = new C1TextPointer(next.Element, next.Offset - 1);
            }
        }

        public C1TextRange(C1TextPointer start, C1TextPointer end)
        {
            if (end < start)
            {
                C1TextPointer swap = start;
                start = end;
                end = swap;
            }
            this.Start = start;
            this.End = end;
        }

        public C1TextPointer Start { get; private set; }

        public C1TextPointer End { get; private set; }

        public bool IsEmpty
        {
            get { return this.Start.Symbol == this.End.Symbol; }
        }

        /// <summary>
        /// The text of the runs in the range.
        /// </summary>
        public string Text
        {
            get
            {
                int start = this.Start.Symbol, end = this.End.Symbol;
                StringBuilder text = new StringBuilder();
                foreach (C1Run run in this.Start.Element.Root.Enumerate().OfType<C1Run>())
                {
                    int runStart = run.ContentStart.Symbol;
                    int from = Math.Max(start, runStart) - runStart, to = Math.Min(end, runStart + run.Text.Length) - runStart;
                    if (to > from)
                        text.Append(run.Text, from, to - from);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// The elements (below the document) whose content shares text with the range.
        /// </summary>
        public IEnumerable<C1TextElement> Elements
        {
            get
            {
                int start = this.Start.Symbol, end = this.End.Symbol;
                return this.Start.Element.Root.Enumerate().Skip(1)
                    .Where(e => Math.Max(e.ContentStart.Symbol, start) < Math.Min(e.ContentEnd.Symbol, end)).ToArray();
            }
        }

        /// <summary>
        /// True when the ranges meet (a range touching the other's end meets it).
        /// </summary>
        public bool Intersects(C1TextRange other)
        {
            return this.Start.Element.Root == other.Start.Element.Root && this.Start <= other.End && other.Start <= this.End;
        }

        /// <summary>
        /// The ranges that an edit of this range changes: the range itself.
        /// </summary>
        public IEnumerable<C1TextRange> EditRanges
        {
            get { yield return this; }
        }

        /// <summary>
        /// Moves the ends into the runs that the range covers, so it starts and ends on text.
        /// </summary>
        public void TrimRuns()
        {
            int start = this.Start.Symbol, end = this.End.Symbol;
            C1Run[] runs = this.Start.Element.Root.Enumerate().OfType<C1Run>()
                .Where(r => r.ContentEnd.Symbol >= start && r.ContentStart.Symbol <= end).ToArray();
            if (runs.Length == 0)
                return;
            if (!(this.Start.Element is C1Run))
                this.Start = runs.First().ContentStart;
            if (!(this.End.Element is C1Run))
                this.End = runs.Last().ContentEnd;
        }
    }

    /// <summary>
    /// Edits of the document at positions and ranges.
    /// </summary>
    public static class EditExtensions
    {
        /// <summary>
        /// Inserts the inline at the position (a run there is split in two around it) and returns the
        /// start of the inline's content.
        /// </summary>
        public static C1TextPointer InsertInline(this C1TextPointer position, C1Inline inline)
        {
            Insert(position, inline);
            return inline.ContentStart;
        }

        private static void Insert(C1TextPointer position, C1Inline inline)
        {
            C1TextElement element = position.Element;
            C1Run run = element as C1Run;
            if (run != null && element.Parent != null)
            {
                C1TextElement parent = element.Parent;
                int index = parent.Children.IndexOf(run);
                if (position.Offset == 0)
                {
                    parent.Children.Insert(index, inline);
                    return;
                }
                if (position.Offset < run.Text.Length)
                {
                    C1Run tail = new C1Run() { Text = run.Text.Substring(position.Offset) };
                    foreach (KeyValuePair<StyleProperty, object> style in run.Style)
                        tail.Style[style.Key] = style.Value;
                    run.Text = run.Text.Substring(0, position.Offset);
                    parent.Children.Insert(index + 1, tail);
                }
                parent.Children.Insert(index + 1, inline);
                return;
            }
            if (element is C1Document)
            {
                // Inlines stand in paragraphs: the one at the position, else a new one.
                C1TextElement paragraph = position.Offset > 0 ? element.Children[position.Offset - 1] : null;
                if (paragraph == null)
                    element.Children.Insert(0, paragraph = new C1Paragraph());
                paragraph.Children.Add(inline);
                return;
            }
            element.Children.Insert(Math.Min(position.Offset, element.Children.Count), inline);
        }

        /// <summary>
        /// Deletes the range's content: inlines wholly inside it are removed, runs it crosses are cut.
        /// Inlines that the cut leaves empty are removed when removeEmptyInlines is set, paragraphs
        /// left empty when removeEmptyParagraphs is set.
        /// </summary>
        public static void Delete(this C1TextRange range, bool removeEmptyInlines, bool removeEmptyParagraphs)
        {
            int start = range.Start.Symbol, end = range.End.Symbol;
            C1TextElement root = range.Start.Element.Root;
            // Children before parents, so a parent sees what its children kept.
            foreach (C1TextElement element in root.Enumerate().Reverse().ToArray())
            {
                if (element.Parent == null)
                    continue;
                int outerStart = element.StartSymbol, outerEnd = outerStart + element.Size;
                if (outerEnd <= start || outerStart >= end)
                    continue;
                bool inside = start <= outerStart && outerEnd <= end;
                C1Run run = element as C1Run;
                if (run != null && !inside)
                {
                    int from = Math.Max(start, outerStart + 1) - outerStart - 1, to = Math.Min(end, outerEnd - 1) - outerStart - 1;
                    if (to > from)
                        run.Text = run.Text.Remove(from, to - from);
                }
                bool empty = run != null ? run.Text.Length == 0 : element.Children.Count == 0 && !(element is C1InlineUIContainer);
                if (element is C1Block)
                {
                    if (empty && removeEmptyParagraphs)
                        element.Parent.Children.Remove(element);
                }
                else if (inside || (empty && removeEmptyInlines))
                    element.Parent.Children.Remove(element);
            }
        }
    }

    /// <summary>
    /// The edit history of a document: edits made inside a group are one step, announced when the
    /// outermost group closes.
    /// </summary>
    public class DocumentHistory
    {
        private int depth;

        /// <summary>
        /// Raised when the outermost group closes.
        /// </summary>
        public event EventHandler GroupClosed;

        public bool IsGrouping
        {
            get { return this.depth > 0; }
        }

        public void BeginGroup()
        {
            this.depth++;
        }

        public void EndGroup()
        {
            if (this.depth == 0)
                return;
            this.depth--;
            if (this.depth == 0 && this.GroupClosed != null)
                this.GroupClosed(this, EventArgs.Empty);
        }
    }

    public class DocumentHistoryGroup : IDisposable
    {
        private readonly DocumentHistory history;

        public DocumentHistoryGroup(DocumentHistory history)
        {
            this.history = history;
            history.BeginGroup();
        }

        public void Dispose()
        {
            this.history.EndGroup();
        }
    }
}
