// Stand-in for ComponentOne's rich text inlines, as WPF spans (System.Windows.Documents) that a FlowDocument shows
namespace C1.Silverlight.RichTextBox.Documents
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;

    /// <summary>
    /// An inline of the rich text document: a WPF span, so it goes into any inline collection.
    /// </summary>
    public abstract class C1Inline : Span
    {
    }

    public class C1Run : C1Inline
    {
        public string Text
        {
            get { return string.Concat(this.Inlines.OfType<Run>().Select(r => r.Text)); }
            set
            {
                this.Inlines.Clear();
                this.Inlines.Add(new Run(value ?? string.Empty));
            }
        }
    }

    public class C1Span : C1Inline
    {
    }

    public class C1Hyperlink : C1Span
    {
        public Uri NavigateUri { get; set; }

        public string TargetName { get; set; }

        public bool IsEditable { get; set; } = true;
    }

    /// <summary>
    /// An inline that shows a UI element.
    /// </summary>
    public class C1InlineUIContainer : C1Inline
    {
        public UIElement Content
        {
            get
            {
                InlineUIContainer container = this.Inlines.OfType<InlineUIContainer>().FirstOrDefault();
                return container != null ? container.Child : null;
            }
            set
            {
                this.Inlines.Clear();
                this.Inlines.Add(new InlineUIContainer(value));
            }
        }
    }
}
