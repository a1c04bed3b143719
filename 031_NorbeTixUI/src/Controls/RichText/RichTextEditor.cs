/*
 * Defines the editor control: a ContentControl wrapping a C1RichTextBox and its toolbar, with its
 * own spell checker loaded from an embedded dictionary. Formatted content moves as HTML through
 * XmlText, whose setter sends markup through SetHtml to shorten eight-digit hex colours before the
 * box parses it. Changing EditMode switches between showing that HTML source as plain text and
 * parsing the text back into formatted content. Changing ToolbarDisplayMode reapplies a themed
 * toolbar template. InitializeComponent must run before rte is used, because it assigns rte.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorveNor;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using C1.Silverlight.SpellChecker;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class RichTextEditor : ContentControl
    {
        private static Log log = new Log("RichTextEditor");

        #region DependencyPropertys definition
        /// <summary>
        /// Changes go to OnEditModeChanged, which converts the current content into the new mode.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(EditMode), typeof(RichTextEditor), new PropertyMetadata(OnEditModeChanged));
        public static readonly DependencyProperty ToolbarDisplayModeProperty = DependencyProperty.Register("EditorToolbar", typeof(ToolbarDisplayMode), typeof(RichTextEditor), new PropertyMetadata(OnToolbarDisplayModeChanged));
        #endregion

        #region DependencyPropertys

        public EditMode EditMode
        {
            get
            {
                return (EditMode) GetValue(EditModeProperty);
            }
            set
            {
                SetValue(EditModeProperty, value);
            }
        }

        private static void OnEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichTextEditor editor = d as RichTextEditor;
            if (editor != null && e.OldValue != e.NewValue)
                editor.Refresh();
        }

        public ToolbarDisplayMode ToolbarDisplayMode
        {
            get
            {
                return (ToolbarDisplayMode)GetValue(ToolbarDisplayModeProperty);
            }
            set
            {
                SetValue(ToolbarDisplayModeProperty, value);
            }
        }

        /// <summary>
        /// Rebuilds the toolbar only for a RichTextEditor instance whose value changed.
        /// </summary>
        private static void OnToolbarDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichTextEditor editor = d as RichTextEditor;
            if (editor != null 
                && e.OldValue != e.NewValue)
            {
                editor.UpdateToolbarStyle();
            }
        }
        #endregion
     
        #region Events

        public event EventHandler TextChanged;

        #endregion

        #region Properties

        private C1SpellChecker spellCheckerInstance;

        public C1SpellChecker SpellChecker
        {
            get { return spellCheckerInstance; }
        }

        #endregion


        public RichTextEditor()
        {
            // create a C1SpellChecker rather than using the one from the C1RichTextBox to avoid having a spell logo displaying at the bottom of the control
            spellCheckerInstance = new C1SpellChecker();
            // A failed dictionary load is only logged, so construction still continues.
            try
            {
                spellCheckerInstance.MainDictionary.Load(typeof(RichTextEditor).Assembly.GetManifestResourceStream(
                    "NorbeTix.UI.Controls.RichText.C1Spell_en-US.dct"));
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "Unable to load spell checker dictionary.");
            }

            // Assigns rte and richToolbar, which the next lines depend on.
            this.InitializeComponent();

            rte.SpellChecker = spellCheckerInstance;
            rte.TextChanged += OnTextChanged;
            rte.RequestNavigate += OnRequestNavigate;
        }

        /// <summary>
        /// True only while Refresh parses text back into HTML; the finally block resets it even if
        /// SetHtml throws.
        /// </summary>
        private bool isParsing;
        public bool IsParsing
        {
            get => isParsing;
            protected set => isParsing = value;
        }

        protected virtual void SetHtml(string html)
        {
            if (!string.IsNullOrEmpty(html))
            {
                // Each match of "#" plus eight hex digits keeps only its last six digits:
                // "#FF336699" gives Substring(3) "336699", so the result is "#336699".
                html = Regex.Replace(html, "#([A-Fa-f0-9]{8})", match => "#" + match.Value.Substring(3));
            }

            rte.Html = html;
        }

        /// <summary>
        /// Reading returns the box's HTML with minimal encoding, the same output as
        /// GetPortableText.
        /// </summary>
        public string XmlText
        {
            get { return rte.GetHtml(HtmlEncoding.Minimum); }
            set { SetHtml(value); }
        }

        public string GetPortableText()
        {
            return rte.GetHtml(HtmlEncoding.Minimum);
        }

        private void Refresh()
        {
            // Text mode writes the HTML markup into rte.Text, so the user edits the source. Html
            // mode parses that text as HTML, so switching Text and then Html brings the edited
            // source back as formatting.
            if (EditMode == EditMode.Text)
            {
                rte.Text = XmlText;
            }
            else if (EditMode == EditMode.Html)
            {
                try
                {
                    IsParsing = true;
                    SetHtml(rte.Text);
                }
                finally { IsParsing = false; }
            }
        }

        private void UpdateToolbarStyle()
        {
            // The toolbar is hidden and its template cleared first, so the None mode leaves no
            // toolbar.
            richToolbar.Visibility = Visibility.Collapsed;
            richToolbar.Template = null;
            if (ToolbarDisplayMode != ToolbarDisplayMode.None)
            {
                // Simple selects the small toolbar template; any other mode except None selects
                // the full one.
                var theme = ToolbarDisplayMode == ToolbarDisplayMode.Simple
                                ? @"SmallRichTextBoxToolbar"
                                : @"FullRichTextBoxToolbar";
                UI.Themes.ThemeManager.SetTemplateKey(richToolbar, theme);
                // Even with a template applied, the toolbar shows only while AllowFormatting is
                // true.
                richToolbar.Visibility = allowFormatting ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void UpdateFontFamily(FontFamily defaultFontFamily)
        {
            rte.FontFamily = defaultFontFamily;
        }

        public void UpdateFontSize(double fontSize)
        {
            rte.FontSize = fontSize;
        }

        public string[] GetEditorFonts()
        {
            List<string> fonts = new List<string>();
            // Collects the Source name of each font family the toolbar offers.
            foreach (var f in richToolbar.FontFamilies)
                fonts.Add(f.Source);
            return fonts.ToArray();
        }
        
        public double[] GetEditorFontSizes()
        {
            List<double> fonts = new List<double>();
            // Copies the toolbar's size list into an array.
            foreach (double f in richToolbar.FontSizes)
                fonts.Add(f);
            return fonts.ToArray();
        }
    }
}
