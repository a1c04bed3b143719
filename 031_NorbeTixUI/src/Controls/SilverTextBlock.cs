/*
 * Shows a string in an inner TextBlock and shortens it during layout so it fits the space offered,
 * adding a padding suffix after any cut and optionally showing the full text in a tooltip. Every
 * property that affects layout calls InvalidateMeasure, so MeasureOverride runs the cut again. It
 * first caps the text at TextMaxChars, then trims one step at a time with TrimText until the
 * measured size fits or trimming stops shortening the text. After each measure it raises
 * PropertyChanged for IsTrimmed and TooltipMode and refreshes the tooltip, and in Auto mode
 * IsTrimmed decides whether a tooltip is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using NorbeTix.UI.Themes;
using System.Windows.Automation.Peers;

namespace NorbeTix.UI.Controls
{
    public class SilverTextBlock : ContentControl, INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// Text holds the full, untrimmed source string, while the inner textBlock holds what is
        /// displayed, which may be shorter and end in PaddingString.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof(string),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    null, // no default value,
                    OnTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnTextChanged(e);
        }

        protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// The cap applies only when the value is above 0, so the default 0 and any negative value
        /// turn it off.
        /// </summary>
        public static readonly DependencyProperty TextMaxCharsProperty =
            DependencyProperty.Register("TextMaxChars",
                typeof(int),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    0, // no default value,
                    OnTextMaxCharsChanged));

        public int TextMaxChars
        {
            get { return (int)GetValue(TextMaxCharsProperty); }
            set { SetValue(TextMaxCharsProperty, value); }
        }

        static void OnTextMaxCharsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnTextMaxCharsChanged(e);
        }

        protected virtual void OnTextMaxCharsChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// The suffix is appended only when text was cut. It is part of the measured string, so a
        /// longer suffix leaves room for fewer characters.
        /// </summary>
        public static readonly DependencyProperty PaddingStringProperty =
            DependencyProperty.Register("PaddingString",
                typeof(string),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    "...", // default value,
                    OnPaddingStringChanged));

        public string PaddingString
        {
            get { return (string)GetValue(PaddingStringProperty); }
            set { SetValue(PaddingStringProperty, value); }
        }

        static void OnPaddingStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnPaddingStringChanged(e);
        }

        protected virtual void OnPaddingStringChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        public static readonly DependencyProperty TrimmingTypeProperty =
            DependencyProperty.Register("TrimmingType",
                typeof(TrimmingType),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    TrimmingType.Char, // default value,
                    OnTrimmingTypeChanged));

        public TrimmingType TrimmingType
        {
            get { return (TrimmingType)GetValue(TrimmingTypeProperty); }
            set { SetValue(TrimmingTypeProperty, value); }
        }

        static void OnTrimmingTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnTrimmingTypeChanged(e);
        }

        protected virtual void OnTrimmingTypeChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        public static readonly DependencyProperty StyleKeyProperty =
            DependencyProperty.Register("StyleKey",
                typeof(string),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    null, // default value,
                    OnStyleKeyChanged));

        public string StyleKey
        {
            get { return (string)GetValue(StyleKeyProperty); }
            set { SetValue(StyleKeyProperty, value); }
        }

        static void OnStyleKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnStyleKeyChanged(e);
        }

        /// <summary>
        /// Hands the new key to ThemeManager for the inner TextBlock, not for this control, and
        /// then remeasures.
        /// </summary>
        protected virtual void OnStyleKeyChanged(DependencyPropertyChangedEventArgs e)
        {
            ThemeManager.SetStyleKey(textBlock, (string)e.NewValue);
            InvalidateMeasure();
        }

        public static readonly DependencyProperty IsBoldProperty =
            DependencyProperty.Register("IsBold",
                typeof(bool),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    false, // default value,
                    OnIsBoldChanged));

        public bool IsBold
        {
            get { return (bool)GetValue(IsBoldProperty); }
            set { SetValue(IsBoldProperty, value); }
        }

        static void OnIsBoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnIsBoldChanged(e);
        }

        /// <summary>
        /// Sets the weight directly on the inner TextBlock. Until IsBold is first set, the inner
        /// block keeps its own default weight.
        /// </summary>
        protected virtual void OnIsBoldChanged(DependencyPropertyChangedEventArgs e)
        {
            textBlock.FontWeight = (bool)e.NewValue ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            InvalidateMeasure();
        }

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping",
                typeof(TextWrapping),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    TextWrapping.NoWrap, // default value,
                    OnTextWrappingChanged));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        static void OnTextWrappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).OnTextWrappingChanged(e);
        }

        /// <summary>
        /// Nothing to do here, because the binding made in the constructor already carries the
        /// value to the inner TextBlock.
        /// </summary>
        protected virtual void OnTextWrappingChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty TooltipModeProperty =
            DependencyProperty.Register("TooltipMode",
                typeof(TooltipMode),
                typeof(SilverTextBlock),
                new PropertyMetadata(
                    TooltipMode.Auto, // default value,
                    OnTooltipModeChanged));

        /// <summary>
        /// Refreshes the tooltip at once instead of waiting for the next measure pass.
        /// </summary>
        static void OnTooltipModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SilverTextBlock)d).UpdateTooltipMode((TooltipMode)e.NewValue);
        }

        public TooltipMode TooltipMode
        {
            get { return (TooltipMode)GetValue(TooltipModeProperty); }
            set { SetValue(TooltipModeProperty, value); }
        }

        /// <summary>
        /// True when the displayed text differs from Text. For example, Text "Hello world"
        /// displayed as "Hello..." gives true. A null or whitespace-only Text always gives false.
        /// </summary>
        public bool IsTrimmed
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Text))
                    return false;
                else
                    return !(0 == Text.CompareTo(textBlock.Text));
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Created in the constructor and used as Content. MeasureOverride writes the trimmed
        /// string into it.
        /// </summary>
        private TextBlock textBlock;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates new instance of SilverTextBlock
        /// </summary>
        public SilverTextBlock()
        {
            textBlock = new TextBlock();
            // The binding makes this control's TextWrapping drive the inner block, and
            // MeasureOverride reads the wrapping back from the inner block.
            textBlock.SetBinding(TextBlock.TextWrappingProperty, new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("TextWrapping")
                });

            Content = textBlock;
        }

        #endregion

        #region Overridden Methods

        protected override Size MeasureOverride(Size availableSize)
        {
            // When wrapping, width is the limit and height is left unbounded. Otherwise width is
            // unbounded, so the single-line natural width is measured and compared with the
            // available width.
            var wrap = textBlock.TextWrapping == TextWrapping.Wrap;
            var size = wrap ? new Size(availableSize.Width, double.PositiveInfinity) : 
                        new Size(double.PositiveInfinity, availableSize.Height);

            var text = Text ?? string.Empty;

            // Example: with TextMaxChars 5 and Text "Hello world", Substring gives "Hello " (6
            // chars). Char mode drops the last char to give "Hello". Word mode cuts at the space
            // at index 5, also giving "Hello". Either way "Hello..." is displayed.
            if (TextMaxChars > 0 && text.Length > TextMaxChars)
            {
                // Slice of everything but TextMaxChars.  Grab 1 more char so we can trim a whole word if possible.
                text = TrimText(text.Substring(0, TextMaxChars + 1));
                textBlock.Text = text + PaddingString;
            }
            else
            {
                textBlock.Text = text;
            }

            var measureSize = base.MeasureOverride(size);

            // Each pass removes one character or one trailing word. The padding is then
            // re-appended and the text measured again, so a long string that is far too wide may
            // need many measure passes.
            while (wrap ? measureSize.Height > availableSize.Height : measureSize.Width > availableSize.Width)
            {
                var curLen = text.Length;
                text = TrimText(text);
                // TrimText returns empty text unchanged, so this break ends the loop even if the
                // padding alone still overflows.
                if (text.Length == curLen) { break; } // not changing, no reason to look more

                textBlock.Text = text + PaddingString;

                measureSize = base.MeasureOverride(size);
            }

            // Raised on every measure, whether or not anything changed, so bindings to IsTrimmed
            // and TooltipMode stay current.
            OnPropertyChanged("IsTrimmed");
            OnPropertyChanged("TooltipMode");
            UpdateTooltipMode(TooltipMode);

            // The fitting passes used an unbounded axis, so the content is measured once more
            // against the real offered size and that result is reported.
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Returns the text one step shorter. In Word mode it cuts at the last space unless that
        /// space is at index 0 or there is none, so "a b c" becomes "a b". In Char mode, or when
        /// Word mode finds no usable space, it drops one character, so "abc" becomes "ab". Empty
        /// input is returned as is, which stops the measure loop.
        /// </summary>
        protected virtual string TrimText(string text)
        {
            if (text.Length == 0) return text;

            if (TrimmingType == TrimmingType.Word)
            {
                var index = text.LastIndexOf(' ');
                if (index > 0) //Editing if word doesnt end on edge
                    return text.Substring(0, index);//Trimming to last trailing space
            }
            return text.Substring(0, text.Length - 1);//Trimming by a single char
        }

        /// <summary>
        /// None removes the tooltip. Auto shows it only while IsTrimmed is true. Always shows it
        /// regardless of trimming.
        /// </summary>
        private void UpdateTooltipMode(TooltipMode tooltipMode)
        {
            if (tooltipMode == TooltipMode.None)
            {
                ToolTipService.SetToolTip(textBlock, null);
                return;
            }

            var showTooltip = false;

            // A tooltip is only made when none is set yet; an existing one is kept and its
            // content is refreshed.
            var toolTip = ToolTipService.GetToolTip(textBlock) as ToolTip;

            if (tooltipMode == TooltipMode.Auto && IsTrimmed)
            {
                showTooltip = true;
            }
            else if (tooltipMode == TooltipMode.Always)
            {
                showTooltip = true;
            }

            if (!showTooltip)
            {
                ToolTipService.SetToolTip(textBlock, null);
            }
            else if (toolTip != null)
            {
                toolTip.Content = Text;
            }
            else
            {
                // The tooltip is placed at the mouse with this control as target, but it is
                // attached to the inner TextBlock, which is also where this method looks it up.
                toolTip = new ToolTip();
                ThemeManager.SetStyleKey(toolTip, "ToolTip");
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                toolTip.PlacementTarget = this;
                toolTip.Content = Text;
                ToolTipService.SetToolTip(textBlock, toolTip);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Needed because IsTrimmed is a computed CLR property with no dependency-property change
        /// notifications of its own.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #region Support classes
    /// <summary>
    /// Char removes one character per trimming step, and Word removes back to the last space.
    /// </summary>
    public enum TrimmingType
    {
        Char,
        Word
    }
    #endregion
}
