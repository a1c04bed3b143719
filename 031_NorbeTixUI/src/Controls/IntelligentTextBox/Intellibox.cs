/*
 * A rich text editor control that checks its plain text against a list of rules and marks each
 * match with a range style. A match gets a dashed underline or an empty style, and the range is
 * tracked either way so that selecting or clicking it can open that rule's action menu. After an
 * edit, a 150 ms storyboard is restarted, and only its completion runs the scan again, so a burst
 * of typing causes one pass. When an action completes, the matched range is replaced with an
 * inline span inside one undo group. Ignored patterns stop their rules from matching, and they are
 * loaded and saved together with the document XML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
    public class Intellibox : C1RichTextBox
    {
        /// <summary>
        /// Bound to the editor's own VerticalOffset in the constructor, so any scroll raises the
        /// change callback, which closes the menu. The menu's position is computed only once, when
        /// it opens.
        /// </summary>
        public static DependencyProperty CustomVerticalOffsetProperty = DependencyProperty.Register("CustomVerticalOffset", typeof(double), typeof(Intellibox), new PropertyMetadata(default(double), OnVerticalOffsetChanged));

        /// <summary>
        /// Defaults to orange. InitializeStyle reads this value to build the first underline style,
        /// and the change callback rebuilds that style on later changes.
        /// </summary>
        public static readonly DependencyProperty UnderlineBrushProperty = DependencyProperty.Register("UnderlineBrush", typeof(Brush), typeof(Intellibox), new PropertyMetadata(new SolidColorBrush{Color = Colors.Orange}, OnUnderlineBrushChanged));
        /// <summary>
        /// The CLR setter below also records that a style was set, but only when the value goes
        /// through that setter.
        /// </summary>
        public static DependencyProperty ContextMenuStyleProperty = DependencyProperty.Register("ContextMenuStyle", typeof(Style), typeof(Intellibox), null);
        
        public static readonly DependencyProperty TextElementStyleProperty = DependencyProperty.Register("TextElementStyle", typeof(Style), typeof(Intellibox), null);
        public static readonly DependencyProperty FieldElementStyleProperty = DependencyProperty.Register("FieldElementStyle", typeof(Style), typeof(Intellibox), null);

        /// <summary>
        /// Rules are exposed through Rules for callers to fill. Each scan walks them in list order,
        /// and for overlapping ranges the earlier rule decides which menu is shown.
        /// </summary>
        List<TextRule> rules;
        /// <summary>
        /// Cleared and refilled on every scan, including matches that end up skipped, such as
        /// word-boundary misses or text already inside an element span.
        /// </summary>
        List<TextRange> matches;
        /// <summary>
        /// Patterns whose rules are skipped entirely during a scan. IgnorePattern keeps this list
        /// free of duplicates.
        /// </summary>
        List<string> ignoredPatterns;
        /// <summary>
        /// Set around programmatic document changes so that the caret moves they cause neither open
        /// nor close menus. ProcessText also checks it before its final selection check.
        /// </summary>
        bool ignoreSelectionChanged;
        bool disableElementInteraction;
        IntelliboxContextMenu contextMenu;
        /// <summary>
        /// Actions offered for plain selected text that lies outside every styled range. Their menu
        /// items carry a null rule.
        /// </summary>
        private List<TextAction> selectedTextActions;

        /// <summary>
        /// Builds three dashed underlines at offsets 1, 2 and 3 with the new brush, then rescans.
        /// The rescan clears all range styles and recreates them with the new underline style. The
        /// rangeStyles check skips calls made before InitializeStyle has run.
        /// </summary>
        private static void OnUnderlineBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Intellibox i = d as Intellibox;
            if (i != null && i.rangeStyles != null)
            {
                Brush brush = e.NewValue as Brush;
                C1TextElementStyle style = new C1TextElementStyle();
                style.Add(C1TextElement.TextDecorationsProperty, new C1TextDecorationCollection(
                  TokenDecoration(brush, 1, 0, new DoubleCollection { 1, 3 }),
                  TokenDecoration(brush, 2, 1, new DoubleCollection { 1 }),
                  TokenDecoration(brush, 3, 2, new DoubleCollection { 1, 3 })));
                i.underlineStyle = style;
                i.ProcessText();
            }
        }

        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Intellibox i = d as Intellibox;
            if (i != null)
            {
                i.CloseMenu();
            }
        }

        public Brush UnderlineBrush
        {
            get { return (Brush)GetValue(UnderlineBrushProperty); }
            set { SetValue(UnderlineBrushProperty, value); }
        }

        public Style ContextMenuStyle
        {
            get { return (Style)GetValue(ContextMenuStyleProperty); }
            set
            {
                SetValue(ContextMenuStyleProperty, value);
                isContextMenuStyleSet = true;
            }
        }

        public Style TextElementStyle
        {
            get { return (Style)GetValue(TextElementStyleProperty); }
            set
            {
                SetValue(TextElementStyleProperty, value);
            }
        }
        public Style FieldElementStyle
        {
            get { return (Style)GetValue(FieldElementStyleProperty); }
            set
            {
                SetValue(FieldElementStyleProperty, value);
            }
        }
        

        public bool IsMenuShown
        {
            get
            {
                // False both when no menu exists and when the current menu reports that it is not
                // shown.
                return contextMenu != null && contextMenu.IsShown;
            }
        }

        public bool IsContextMenuStyleSet { get { return isContextMenuStyleSet; } }
        private C1RangeStyleCollection rangeStyles;
        private C1TextElementStyle underlineStyle;
        private C1TextElementStyle textStyle;
        /// <summary>
        /// An empty storyboard used only as a 150 ms timer. Its Completed event runs ProcessText.
        /// </summary>
        private Storyboard processStoryboard;
        private bool isContextMenuStyleSet;

        /// <summary>
        /// InitializeStyle must run here because it creates rangeStyles, which the scan, the
        /// selection lookup and the brush callback all rely on.
        /// </summary>
        public Intellibox()
            : base()
        {
            rules = new List<TextRule>();
            matches = new List<TextRange>();
            ignoredPatterns = new List<string>();
            selectedTextActions = new List<TextAction>();

            Loaded += OnLoaded;
            TextChanged += OnTextChanged;
            SelectionChanged += OnSelectionChanged;
            DocumentChanged += OnDocumentChanged;
            ElementMouseLeftButtonUp += OnElementMouseLeftButtonUp;

            // A binding sourced on this control turns scrolling into a property change, so the
            // control can react to it.
            SetBinding(CustomVerticalOffsetProperty, new Binding("VerticalOffset") { Source = this });
            InitializeStyle();
            processStoryboard = new Storyboard{Duration = new Duration(TimeSpan.FromMilliseconds(150))};
            processStoryboard.Completed += (EventHandler) ((object sender, EventArgs e) => ProcessText());
            KeyDown += Intellibox_KeyDown;
        }

        /// <summary>
        /// Selection handling is suppressed while the content is swapped. Old styles, matches and
        /// ignored patterns are cleared, so nothing from the previous document survives into the
        /// next scan.
        /// </summary>
        public void LoadDocument(XDocument document)
        {
            ignoreSelectionChanged = true;
            rangeStyles.Clear();
            matches.Clear();
            ignoredPatterns.Clear();
            ignoredPatterns.AddRange(IntelliboxConversion.LoadIgnoredPatterns(document));
            this.Document = IntelliboxConversion.ToC1TextElement(document.Root);
            ignoreSelectionChanged = false;
        }

        public XElement GetDocument()
        {
            // Ignored patterns are inserted as the first child, ahead of the converted content.
            // This keeps them with the saved document so LoadDocument can restore them.
            XElement doc = IntelliboxConversion.ToXElement(Document);
            doc.AddFirst(IntelliboxConversion.SaveIgnoredPatterns(this));
            return doc;
        }

        public void IgnorePattern(string pattern)
        {
            // Adding a pattern that is already present does nothing. Otherwise the rescan removes
            // the underlines of the rule with that pattern.
            if (!ignoredPatterns.Contains(pattern))
            {
                ignoredPatterns.Add(pattern);
                ProcessText();
            }
        }

        public List<TextRule> Rules
        {
            get { return rules; }
        }

        public IEnumerable<string> IgnoredPatterns
        {
            get { return ignoredPatterns; }
        }

        public List<TextAction> SelectedTextActions
        {
            get { return selectedTextActions; }
        }

        public bool DisableElementInteraction
        {
            get { return disableElementInteraction; }
            set { disableElementInteraction = value; }
        }

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            ProcessText();
        }

        /// <summary>
        /// Starting from the clicked element, walks up the parents until one is an ElementSpan;
        /// afterwards element refers to that span. If no ancestor is an ElementSpan, the walk stops
        /// at the root and nothing happens.
        /// </summary>
        private void OnElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point position = ViewManager.GetPointFromMouseEvent(this, e);
            C1TextElement element = ViewManager.GetElementFromPoint(position);
            bool found = false;
            while (element.Parent != null && !found)
            {
                if (element.Parent is ElementSpan) found = true;
                element = element.Parent;
            }
            if (found && !DisableElementInteraction)
            {
                string elementId = ((ElementSpan)element).Id;
                // The span's Id is compared with each rule's Pattern, the same value that was
                // given as the element id when the span was built.
                TextRule rule = rules.FirstOrDefault(item => item.Pattern == elementId);
                if (rule != null)
                {
                    // The range covers the span's content, so a chosen action replaces the whole
                    // inserted element.
                    C1TextRange range = new C1TextRange(element.ContentStart.ClosestCaret, element.ContentEnd.ClosestCaret);
                    ShowMenu(rule, range);
                }
            }
        }

        /// <summary>
        /// A selection touching any styled range leads to the rule lookup. Any other non-empty
        /// selection offers selectedTextActions, and an empty one just closes the menu.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (ignoreSelectionChanged) return;
            if (disableElementInteraction) return;

            C1TextRange selectionRange = GetRangeForSelection();
            if (selectionRange != null)
            {
                CheckCurentSelection();
            }
            else
            {
                CloseMenu();
                if (SelectedText.Length > 0)
                {
                    List<ContextMenuItem> items = new List<ContextMenuItem>();
                    foreach (TextAction action in selectedTextActions)
                        items.Add(new ContextMenuItem
                                   {
                                       Label = action.Name,
                                       Tag = new Tuple<TextRule, TextAction>(null, action)
                                   });
                    if (items.Count > 0)
                        ShowMenu(new C1TextRange(Selection.Start, Selection.End), items);
                }
            }
        }

        /// <summary>
        /// Reached only when the selection intersects a styled range. The menu is kept if it is
        /// already showing for that same range, so moving the caret within a match does not make
        /// the menu flicker.
        /// </summary>
        private void CheckCurentSelection()
        {
            C1TextRange range = GetRangeForSelection();
            if (range == null)
            {
                CloseMenu();
                return;
            }
            if (contextMenu != null && range == contextMenu.Range) return;

            CloseMenu();
            TextRule rule = null;
            TextRange match = null;
            foreach (TextRule r in rules)
            {
                // A rule owns the range when one of its matches starts at the range's text offset
                // and has the same length. For example, a range at offset 10 with text length 4
                // needs a match with Start 10 and Length 4.
                match = r.Matches.FirstOrDefault(item => item.Start == range.Start.TextOffset && item.Length == range.Text.Length);
                if (match != null)
                {
                    rule = r;
                    break;
                }
            }
            if (rule != null)
            {
                ShowMenu(rule, range);
            }
        }

        /// <summary>
        /// Returns the first styled range, in collection order, that the selection intersects, or
        /// null when none does.
        /// </summary>
        private C1TextRange GetRangeForSelection()
        {
            foreach (C1RangeStyle rangeStyle in rangeStyles)
            {
                if (Selection.Intersects(rangeStyle.Range))
                    return rangeStyle.Range;
            }
            return null;
        }

        private void ShowMenu(TextRule rule, C1TextRange range)
        {
            // A null rule, or a rule with no actions, shows no menu and leaves any current menu
            // open.
            if (rule != null)
            {
                List<ContextMenuItem> items = new List<ContextMenuItem>();
                foreach (TextAction action in rule.Actions)
                {
                    items.Add(new ContextMenuItem { Label = action.Name, Tag = new Tuple<TextRule, TextAction>(rule, action) });
                }
                if (items.Count > 0)
                {
                    ShowMenu(range, items);
                }
            }
        }

        private void ShowMenu(C1TextRange range, IEnumerable<ContextMenuItem> menuItems)
        {
            // The previous menu is closed first, so at most one menu exists and its ItemSelected
            // handler is the only one still relevant.
            CloseMenu();
            Point position = GetMenuCoordinates(range);

            contextMenu = new IntelliboxContextMenu(menuItems);
            contextMenu.Style = ContextMenuStyle;
            contextMenu.Range = range;
            contextMenu.Editor = this;
            contextMenu.ItemSelected += OnMenuItemSelected;

            contextMenu.Show(position);
        }

        /// <summary>
        /// Unlike the selection handler, this does not check that any text is selected. With an
        /// empty selection, the actions receive an empty range.
        /// </summary>
        public void ShowSelectionActionsMenu()
        {
            List<ContextMenuItem> items = new List<ContextMenuItem>();
            foreach (TextAction action in selectedTextActions)
            {
                items.Add(new ContextMenuItem { Label = action.Name, Tag = new Tuple<TextRule, TextAction>(null, action) });
            }
            if (items.Any())
                ShowMenu(new C1TextRange(Selection.Start, Selection.End), items);
        }
        
        public void CloseMenu()
        {
            if (contextMenu != null)
                contextMenu.Close();
            contextMenu = null;
        }

        /// <summary>
        /// The element id is the rule's pattern, or the selected text itself when the item came
        /// from the selection actions, whose rule is null. The range is the one stored when the
        /// menu opened.
        /// </summary>
        private void OnMenuItemSelected(object sender, IntelliboxMenuItemEventArgs e)
        {
            IntelliboxContextMenu menu = sender as IntelliboxContextMenu;
            ContextMenuItem item = e.ContextMenuItem;
            if (menu == null) return;
            if (item == null) return;

            C1TextRange range = menu.Range;
            Tuple<TextRule, TextAction> actionInfo = item.Tag as Tuple<TextRule, TextAction>;
            if (range != null && actionInfo != null)
            {
                TextRule rule = actionInfo.Item1;
                TextAction action = actionInfo.Item2;
                string elementId = rule != null ? rule.Pattern : range.Text;
                if (action != null)
                {
                    ActionRunContext runContext = new ActionRunContext(elementId, action);
                    runContext.Complete += (s, args) =>
                        {
                            CloseMenu();
                            if (!args.Canceled)
                            {
                                // A ready-made Field span takes priority. Otherwise IsText builds
                                // a text span, and anything else builds a field span whose first
                                // text is the pattern.
                                if (args.Field != null)
                                    ReplaceRangeWithElement(range, args.Field);
                                else
                                {
                                    if (args.IsText) ReplaceRangeWithText(runContext.Pattern, range, args.TextReplacement);
                                    else ReplaceRangeWithField(runContext.Pattern, range, runContext.Pattern, args.TextReplacement);
                                }
                            }
                        };
                    action.Run(runContext);
                }
            }
        }
        
        /// <summary>
        /// For a range on one line, the menu opens at the range's start X, just below the line. For
        /// a range across several lines, it uses the left padding and the bottom of the last line.
        /// The X test compares bottoms and the Y test compares tops.
        /// </summary>
        private Point GetMenuCoordinates(C1TextRange range)
        {
            Rect start = GetRectFromPosition(range.Start);
            Rect end = GetRectFromPosition(range.End);
            double x = start.Bottom == end.Bottom ? start.X : Padding.Left;
            double y = start.Top == end.Top ? start.Bottom : end.Bottom;
            return new Point(x, y);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ProcessText();
        }

        private void OnTextChanged(object sender, C1TextChangedEventArgs e)
        {
            // Stopping, rewinding and restarting pushes completion back to 150 ms after the latest
            // change, so ProcessText runs once after typing pauses.
            processStoryboard.Stop();
            processStoryboard.Seek(TimeSpan.Zero);
            processStoryboard.Begin();
        }
        
        private void Intellibox_KeyDown(object sender, KeyEventArgs e)
        {
            // The open menu sees keys first. If it marks the event handled, the editor's own key
            // handling is not called.
            if (contextMenu != null && contextMenu.IsShown)
                contextMenu.HandleKeyDown(this, e);
            if (!e.Handled)
                OnKeyDown(e);
        }

        private void InitializeStyle()
        {
            // For displaying IntelliText.
            C1TextDecorationCollection textDecorations1 = new C1TextDecorationCollection(
              TokenDecoration(UnderlineBrush, 1, 0, new DoubleCollection { 1, 3 }),
              TokenDecoration(UnderlineBrush, 2, 1, new DoubleCollection { 1 }),
              TokenDecoration(UnderlineBrush, 3, 2, new DoubleCollection { 1, 3 }));
            underlineStyle = new C1TextElementStyle();
            underlineStyle.Add(C1TextElement.TextDecorationsProperty, textDecorations1);

            // Left empty on purpose: rules without underline still get a range style, so their
            // matches can be found by GetRangeForSelection without any visual change.
            textStyle = new C1TextElementStyle();

            rangeStyles = new C1RangeStyleCollection();
            // The range styles are applied only because this collection is registered as a style
            // override on the editor.
            StyleOverrides.Add(rangeStyles);
        }

        private static C1TextDecoration TokenDecoration(Brush brush, double offset, double dashOffset, DoubleCollection dashes)
        {
            // Each decoration is a thin underline, half the font-recommended thickness, drawn
            // below the baseline at the given offset. Its dash pattern and dash start come from a
            // Line style.
            C1TextDecoration dec = new C1TextDecoration();
            dec.Location = C1TextDecorationLocation.Underline;
            dec.Thickness = .5;
            dec.ThicknessUnit = C1TextDecorationUnit.FontRecommended;
            dec.LocationOffset = offset;
            Style style = new Style();
            style.TargetType = typeof(Line);
            Setter stroke = new Setter();
            stroke.Property = Line.StrokeProperty;
            stroke.Value = brush;
            style.Setters.Add(stroke);
            Setter sda = new Setter();
            sda.Property = Line.StrokeDashArrayProperty;
            sda.Value = dashes;
            style.Setters.Add(sda);
            Setter sdo = new Setter();
            sdo.Property = Line.StrokeDashOffsetProperty;
            sdo.Value = dashOffset;
            style.Setters.Add(sdo);
            dec.Style = style;
            return dec;
        }

        public void ReplaceRangeWithText(string elementId, C1TextRange range, params string[] elementText)
        {
            // A null or empty range returns without building anything. Each string is added to the
            // text element with the same false flag.
            if (range == null || range.IsEmpty) return; 
            var element = ElementSpan.BuildTextElement(elementId); 
            foreach (var text in elementText)
                element.AddText(text, false);
            ReplaceRangeWithElement(range, element);
        }

        /// <param name="elementText">first element is the pattern, the others rest remain</param>
        public void ReplaceRangeWithField(string elementId, C1TextRange range, params string[] elementText)
        {
            if (range == null || range.IsEmpty) return;
            // The first string is added with the flag false and every later string with it true. A
            // single-string call therefore adds only unflagged text.
            var element = ElementSpan.BuildFieldElement(elementId);
            for (int i=0; i<elementText.Length; i++)
            {
                if (i==0)
                    element.AddText(elementText[i], false);
                else
                    element.AddText(elementText[i], true);
            }
            ReplaceRangeWithElement(range, element);
        }

        private void ReplaceRangeWithElement(C1TextRange range, C1Span span)
        {
            // The caret moves and the deletion would otherwise fire selection handling and menus.
            // The history group turns insert plus delete into one undo step.
            ignoreSelectionChanged = true;
            using (DocumentHistoryGroup group = new DocumentHistoryGroup(DocumentHistory))
            {
                // We need to delete after inserting because the system is replacing the erased bit for some reason

                Selection = new C1TextRange(range.End);
                C1TextPointer p = Selection.Start.InsertInline(span);
                // The caret is moved past the inserted span so it does not stay inside the new
                // element.
                Selection = new C1TextRange(p.Element.ContentEnd);
                range.Delete(true, false);
            }
            ignoreSelectionChanged = false;
        }

        /// <summary>
        /// Matches are computed on the plain Text and then mapped back into the document by offset
        /// and length. Styles are rebuilt from scratch every pass.
        /// </summary>
        private void ProcessText()
        {
            rangeStyles.Clear();
            matches.Clear();

            foreach (TextRule rule in rules)
            {
                if (ignoredPatterns.Contains(rule.Pattern))
                    continue;
                foreach (TextRange match in rule.GetMatches(Text))
                {
                    matches.Add(match);
                    C1TextRange range = new C1TextRange(Document, match.Start, match.Length);
                    bool isElement = false;
                    // A match that already contains an ElementSpan has been replaced before, so it
                    // is skipped. This stops auto-complete from replacing the same text again.
                    foreach (C1TextElement el in range.Elements)
                    {
                        if (el is ElementSpan)
                        {
                            isElement = true;
                            break;
                        }
                    }
                    if (isElement) continue;
                    // With MatchWords, both ends must fall on word boundaries. For example, a
                    // match of "cat" inside "bobcat" starts mid-word and is skipped.
                    if (rule.MatchWords && (!range.Start.IsWordStart || !range.End.IsWordEnd)) continue;
                    else if (rule.AutoComplete)
                    {
                        // Auto-complete runs the rule's first default action and replaces the
                        // match, without adding any style. A rule with no default action does
                        // nothing with the match.
                        TextAction autoAction = rule.Actions.FirstOrDefault(item => item.IsDefault);
                        if (autoAction != null)
                        {
                            ActionRunContext runContext = new ActionRunContext(rule.Pattern, autoAction);
                            runContext.Complete += (sender, e) =>
                                {
                                    if (!e.Canceled)
                                    {
                                        // Token rules become text elements. Other rules become
                                        // field elements that start with the pattern text.
                                        if (rule.IsToken)
                                        {
                                            ReplaceRangeWithText(runContext.Pattern, range, e.TextReplacement);
                                        }
                                        else
                                        {
                                            ReplaceRangeWithField(runContext.Pattern, range, runContext.Pattern, e.TextReplacement);
                                        }
                                    }
                                };
                            autoAction.Run(runContext);
                        }
                    }
                    else
                    {
                        // check existing spans so we don't add a new span if it already exists:
                        if (default(C1RangeStyle) == rangeStyles.GetStyles(range).FirstOrDefault())
                            rangeStyles.Add(new C1RangeStyle(range, rule.Underline ? underlineStyle : textStyle));
                    }
                }
            }

            // After a rescan, this reopens or closes the menu to fit the current selection, unless
            // a programmatic change is in progress.
            if (!ignoreSelectionChanged)
                CheckCurentSelection();
        }

        internal void ClearIsContextMenuStyleSet()
        {
            // Lets related code reset the flag that the ContextMenuStyle setter raises.
            isContextMenuStyleSet = false;
        }
    }
}
