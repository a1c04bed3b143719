// Stand-in for ComponentOne's range styles and text decorations: styles laid over ranges of a document without changing it
namespace C1.Silverlight.RichTextBox.Documents
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// A style shown over a range of the document (the document's elements keep their own style).
    /// </summary>
    public class C1RangeStyle
    {
        public C1RangeStyle(C1TextRange range, C1TextElementStyle style)
        {
            this.Range = range;
            this.Style = style;
        }

        public C1TextRange Range { get; private set; }

        public C1TextElementStyle Style { get; private set; }
    }

    public class C1RangeStyleCollection : Collection<C1RangeStyle>
    {
        /// <summary>
        /// Raised after a range style was added or removed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The styles whose range meets the range.
        /// </summary>
        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            return this.Where(s => s.Range.Intersects(range)).ToArray();
        }

        protected override void InsertItem(int index, C1RangeStyle item)
        {
            base.InsertItem(index, item);
            this.OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.OnChanged();
        }

        protected override void SetItem(int index, C1RangeStyle item)
        {
            base.SetItem(index, item);
            this.OnChanged();
        }

        private void OnChanged()
        {
            if (this.Changed != null)
                this.Changed(this, EventArgs.Empty);
        }
    }

    public enum C1TextDecorationLocation
    {
        Underline
    }

    public enum C1TextDecorationUnit
    {
        FontRecommended
    }

    /// <summary>
    /// A line drawn along the text: where (Location, LocationOffset), how thick, and the style of the
    /// line (a Style for System.Windows.Shapes.Line: its stroke and dashes).
    /// </summary>
    public class C1TextDecoration
    {
        public C1TextDecorationLocation Location { get; set; }

        public double LocationOffset { get; set; }

        public double Thickness { get; set; }

        public C1TextDecorationUnit ThicknessUnit { get; set; }

        public Style Style { get; set; }
    }

    public class C1TextDecorationCollection : Collection<C1TextDecoration>
    {
        public C1TextDecorationCollection(params C1TextDecoration[] decorations)
        {
            foreach (C1TextDecoration decoration in decorations)
                this.Add(decoration);
        }
    }
}
