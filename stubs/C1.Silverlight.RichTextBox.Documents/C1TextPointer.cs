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
                if (before != null && !(before.Parent is C1Span && !((C1Span)before.Parent).IsEditable))
                    return before.ContentEnd;
                C1Run after = runs.FirstOrDefault(r => r.ContentStart.Symbol >= symbol);
                return after != null ? after.ContentStart : this;
            }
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
