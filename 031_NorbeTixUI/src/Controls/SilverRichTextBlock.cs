/*
 * Shows a string of markup in a templated RichTextBlock and cuts it to fit the space offered. Each
 * property change only invalidates measure. MeasureOverride then caps the text at TextMaxChars,
 * renders it plus PaddingString, measures the inner block along the axis it grows on, and keeps
 * trimming and re-rendering until it fits or cannot be cut further. Rendering goes through a fresh
 * render context handed to CustomRenderer, or to an internal renderer that parses the text with
 * HtmlFilter and refills the block's document. After each measure, IsTrimmed is announced through
 * INotifyPropertyChanged and the tooltip holding the full text is updated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Controls.RichText.Internal;
using System.ComponentModel;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    public class SilverRichTextBlock : Control, INotifyPropertyChanged
    {
        #region DependencyProperties

        /// <summary>
        /// Raw markup to show. A change only invalidates measure, because cutting and rendering
        /// happen in MeasureOverride.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SilverRichTextBlock), new PropertyMetadata(null, OnTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverRichTextBlock)d).OnTextChanged(e);
        }

        protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Character cap applied before fitting. Zero or less, the default, means no cap.
        /// </summary>
        public static readonly DependencyProperty TextMaxCharsProperty =
            DependencyProperty.Register("TextMaxChars", typeof(int), typeof(SilverRichTextBlock), new PropertyMetadata(0, OnTextMaxCharsChanged));

        public int TextMaxChars
        {
            get { return (int)GetValue(TextMaxCharsProperty); }
            set { SetValue(TextMaxCharsProperty, value); }
        }

        private static void OnTextMaxCharsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverRichTextBlock)d).OnTextMaxCharsChanged(e);
        }

        protected virtual void OnTextMaxCharsChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Appended after any cut, three dots by default. It is not counted against TextMaxChars
        /// and is never trimmed itself.
        /// </summary>
        public static readonly DependencyProperty PaddingStringProperty =
            DependencyProperty.Register("PaddingString", typeof(string), typeof(SilverRichTextBlock), new PropertyMetadata("...", OnPaddingStringChanged));

        public string PaddingString
        {
            get { return (string)GetValue(PaddingStringProperty); }
            set { SetValue(PaddingStringProperty, value); }
        }

        private static void OnPaddingStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverRichTextBlock)d).OnPaddingStringChanged(e);
        }

        protected virtual void OnPaddingStringChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// A change invalidates measure. MeasureOverride itself reads the trimming mode from the
        /// inner block's TextTrimming.
        /// </summary>
        public static readonly DependencyProperty TrimmingTypeProperty =
            DependencyProperty.Register("TrimmingType", typeof(TrimmingType), typeof(SilverRichTextBlock), new PropertyMetadata(TrimmingType.Char, OnTrimmingTypeChanged));

        public TrimmingType TrimmingType
        {
            get { return (TrimmingType)GetValue(TrimmingTypeProperty); }
            set { SetValue(TrimmingTypeProperty, value); }
        }

        private static void OnTrimmingTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverRichTextBlock)d).OnTrimmingTypeChanged(e);
        }

        protected virtual void OnTrimmingTypeChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Auto shows a tooltip only when the text was cut, Always shows one in every case, and
        /// None removes it. A change is applied at once rather than at the next measure.
        /// </summary>
        public static readonly DependencyProperty TooltipModeProperty =
            DependencyProperty.Register("TooltipMode", typeof(TooltipMode), typeof(SilverRichTextBlock), new PropertyMetadata(TooltipMode.Auto, OnTooltipModeChanged));

        private static void OnTooltipModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverRichTextBlock)d).UpdateTooltipMode((TooltipMode)e.NewValue);
        }

        public TooltipMode TooltipMode
        {
            get { return (TooltipMode)GetValue(TooltipModeProperty); }
            set { SetValue(TooltipModeProperty, value); }
        }

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(SilverRichTextBlock), new PropertyMetadata(TextWrapping.NoWrap));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        #endregion DependencyProperties

        /// <summary>
        /// Template part named PART_RichTextBlock. It stays null until OnApplyTemplate finds it,
        /// and the methods here check it before use.
        /// </summary>
        private RichTextBlock rtb;
        private bool isTrimmed;
        public SilverRichTextBlock()
        {
            ThemeManager.SetStyleKey(this, "SilverRichTextBlock");
        }

        /// <summary>
        /// Set only by MeasureOverride, so it reflects the last measure pass rather than the
        /// current Text.
        /// </summary>
        public bool IsTrimmed
        {
            get { return isTrimmed; }
        }

        private Func<SilverRichTextBlockRenderContext, bool> _CustomRenderer;
        /// <summary>
        /// When set, replaces the internal HTML renderer. It receives a new context holding the
        /// block and the text to draw, and returning true raises a change notice for IsTrimmed.
        /// </summary>
        public Func<SilverRichTextBlockRenderContext, bool> CustomRenderer
        {
            get { return _CustomRenderer; } 
            set { _CustomRenderer = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing or wrongly typed part leaves rtb null, and the control then measures like
            // a plain Control.
            rtb = GetTemplateChild("PART_RichTextBlock") as RichTextBlock;
            RenderRichText(Text);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (rtb == null) return base.MeasureOverride(availableSize);
            bool wrap = rtb.TextWrapping == TextWrapping.Wrap;
            // Only the axis the text grows along is left unbounded. With Wrap the width is kept
            // and the height is free; otherwise the width is free. The loop below compares that
            // free axis with the space offered.
            Size infiniteSize = wrap ? new Size(availableSize.Width, double.PositiveInfinity) : new Size(double.PositiveInfinity, availableSize.Height);

            string text = Text ?? String.Empty;
            isTrimmed = false;
            // Example: a 10-char Text with TextMaxChars 5 takes the first 6 chars. One TrimText
            // step then drops the last char, or with WordEllipsis cuts at the last space, leaving
            // at most 5 chars before the padding is added.
            if (TextMaxChars > 0 && text.Length > TextMaxChars)
            {
                text = TrimText(text.Substring(0, TextMaxChars + 1), rtb.TextTrimming);
                isTrimmed = true;
            }

            RenderRichText(isTrimmed ? text + this.PaddingString : text);
            
            rtb.Measure(infiniteSize);
            Size desired = rtb.DesiredSize;

            // Each pass cuts one more step and renders again with padding. The count check stops
            // the loop once TrimText returns the string unchanged, which happens for an empty
            // string. Because every other pass shortens the text, the loop always ends.
            while ((wrap ? desired.Height : desired.Width) > (wrap ? availableSize.Height : availableSize.Width))
            {
                int count = text.Length;
                text = TrimText(text, rtb.TextTrimming);
                if (text.Length == count) break;
                // isTrimmed is reset at the start of each measure and set again when text is cut.
                isTrimmed = true;
                RenderRichText(text + this.PaddingString);
                rtb.Measure(infiniteSize);
                desired = rtb.DesiredSize;
            }

            // Bindings to IsTrimmed and TooltipMode are notified after every measure, and the
            // tooltip is then brought in line with the new trimmed state.
            this.OnPropertyChanged("IsTrimmed");
            this.OnPropertyChanged("TooltipMode");
            this.UpdateTooltipMode(this.TooltipMode);

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Removes one step from the end. With WordEllipsis it drops everything from the last space
        /// on; otherwise, or when there is no space or it sits at index 0, it drops one char.
        /// Example: "red fox" gives "red", then "re", "r" and "". Lengths count the raw string
        /// handed to the HTML filter, tags included.
        /// </summary>
        protected virtual string TrimText(string text, TextTrimming trimmingType)
        {
            if (text.Length == 0) return text;
            if (trimmingType == TextTrimming.WordEllipsis)
            {
                int idx = text.LastIndexOf(' ');
                if (idx > 0) return text.Substring(0, idx);
            }
            return text.Substring(0, text.Length - 1);
        }

        /// <summary>
        /// For modes other than None, a new tooltip is built only when rtb has none yet; one
        /// already attached is kept as it is. The tooltip follows the mouse and shows the full
        /// Text, not the cut one.
        /// </summary>
        private void UpdateTooltipMode(TooltipMode tooltipMode)
        {
            if (rtb == null) return;
            if (tooltipMode == TooltipMode.None)
            {
                ToolTipService.SetToolTip(rtb, null);
            }
            else
            {
                bool setTooltip = false;
                ToolTip oldTooltip = ToolTipService.GetToolTip(rtb) as ToolTip;
                if (oldTooltip == null)
                {
                    if (tooltipMode == TooltipMode.Auto && this.IsTrimmed) setTooltip = true;
                    else if (tooltipMode == TooltipMode.Always) setTooltip = true;
                }
                if (setTooltip)
                {
                    ToolTip tooltip = new ToolTip();
                    ThemeManager.SetStyleKey(tooltip, "ToolTip");
                    tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                    tooltip.PlacementTarget = this;
                    tooltip.Content = this.Text;
                    ToolTipService.SetToolTip(rtb, tooltip);
                }
            }
        }

        /// <summary>
        /// Clears the inner block first. It then hands a new context carrying the given text to the
        /// custom renderer, or to InternalRichTextRender when none is set. A true result raises a
        /// change notice for IsTrimmed.
        /// </summary>
        private void RenderRichText(string text)
        {
            if (rtb != null) rtb.Document.Blocks.Clear();

            SilverRichTextBlockRenderContext renderContext = this.DefaultRenderContext;
            renderContext.TextToRender = text ?? String.Empty;
            Func<SilverRichTextBlockRenderContext, bool> renderer = this.CustomRenderer ?? InternalRichTextRender;
            if (renderer != null)
            {
                if (renderer(renderContext)) this.OnPropertyChanged("IsTrimmed");
            }
        }

        /// <summary>
        /// Parses the text with HtmlFilter into a C1HtmlDocument and rebuilds the target block's
        /// content from it. When there is no block it only returns true.
        /// </summary>
        private bool InternalRichTextRender(SilverRichTextBlockRenderContext renderContext)
        {
            if (renderContext == null) renderContext = this.DefaultRenderContext;
            if (renderContext.RichTextBlock != null)
            {
                HtmlFilter htmlFilter = new HtmlFilter();
                C1HtmlDocument doc = htmlFilter.ConvertToHtmlDocument(renderContext.TextToRender);
                renderContext.RichTextBlock.Document.Blocks.Clear();
                renderContext.RichTextBlock.Document.Blocks.FillFromHtmlDocument(doc, true);
            }

            return true;
        }

        /// <summary>
        /// Built anew on each read, so a renderer can change the context without affecting Text or
        /// later renders.
        /// </summary>
        private SilverRichTextBlockRenderContext DefaultRenderContext
        {
            get
            {
                return new SilverRichTextBlockRenderContext()
                {
                    RichTextBlock = rtb,
                    TextToRender = this.Text ?? String.Empty
                };
            }
        }

        #region INotifyPropertyChanged stuffs

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged stuffs
    }

    /// <summary>
    /// Carries what one render call needs: the target block and the text, already cut and padded by
    /// the caller.
    /// </summary>
    public class SilverRichTextBlockRenderContext
    {
        public string TextToRender { get; set; }
        public string PlainText { get; set; }
        public RichTextBlock RichTextBlock { get; set; }
    }
}
