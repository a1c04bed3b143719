/*
 * Implements a drop-down selector over any ItemsSource. It shows the selected item's text either
 * in a read-only text block or, in incremental-search mode, in an editable text box with a
 * suggestion popup. The selection lives in the SelectedItem and SelectedIndex dependency
 * properties, whose change callbacks keep them in step by matching items on the display text from
 * GetItemText. Typing flows from OnTextBoxTextChanged into UpdateSelectedItem and
 * UpdateSuggestions, while the control's own text writes go through UpdateText and the
 * ignoreTextChanged counter so they are not taken as typing. The list dialog is created on first
 * open by ToggleDropDown, and OnApplyTemplate must bind the template parts before most text and
 * suggestion operations have any effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    public class SilverComboBox : SilverDropDown
    {
        /// <summary>
        /// Read only when the dialog is first created in ToggleDropDown, so later changes do not
        /// restyle an existing dialog.
        /// </summary>
        public static readonly DependencyProperty DialogStyleProperty =
            DependencyProperty.Register("DialogStyle", typeof(Style), typeof(SilverComboBox), null);

        /// <summary>
        /// Changing this recomputes SelectedIndex by display text, refreshes the shown text and
        /// raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SilverComboBox),
                new PropertyMetadata(null, OnSelectedItemChanged));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SilverComboBox),
                new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Defaults to -1, meaning no selection; the callback resolves the index to an item by
        /// walking ItemsSource.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SilverComboBox),
                new PropertyMetadata(-1, OnSelectedIndexChanged));

        /// <summary>
        /// When null, GetItemText falls back to the item's ToString; otherwise the named member is
        /// read from each item.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(SilverComboBox), null);

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(SilverComboBox),
                new PropertyMetadata(false, OnIsBusyChanged));

        /// <summary>
        /// Defaults to true and is pushed live into the suggestion box once that box exists.
        /// </summary>
        public static readonly DependencyProperty AutoFilterSuggestionsProperty =
            DependencyProperty.Register("AutoFilterSuggestions", typeof(bool), typeof(SilverComboBox),
                new PropertyMetadata(true, OnAutoFilterSuggestionsChanged));

        /// <summary>
        /// Has no change callback; its value is copied into the suggestion box only when
        /// OnApplyTemplate wires that box.
        /// </summary>
        public static readonly DependencyProperty HightlightPartialMatchesProperty =
            DependencyProperty.Register("HightlightPartialMatches", typeof(bool), typeof(SilverComboBox),
                new PropertyMetadata(true));

        /// <summary>
        /// When true, text that matches no item keeps the current selection, and emptying the text
        /// box does not clear SelectedItem.
        /// </summary>
        public static readonly DependencyProperty IgnoreNullsProperty =
            DependencyProperty.Register("IgnoreNulls", typeof(bool), typeof(SilverComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty FocusedShadowColorProperty =
            DependencyProperty.Register("FocusedShadowColor", typeof(Color), typeof(SilverComboBox),
                new PropertyMetadata(Colors.Transparent));



        /// <summary>
        /// Optional template part; RootElement falls back to the control itself when it is absent.
        /// </summary>
        private FrameworkElement rootElement;
        private TextBlock textBlock;
        /// <summary>
        /// Stays null until the first ToggleDropDown open, so ContentElement is null before then.
        /// </summary>
        private SilverComboDialog dialog;
        private ToggleButton dropDownButton;
        private Button resetButton;
        private Grid indicatorHost;
        private SilverSpinner busyIndicator;
        private TextBox textBox;
        private SilverSuggestionBox searchSuggestion;
        /// <summary>
        /// Set by the suggestion box's SelectionAction and consumed then cleared by
        /// SuggestionBoxClicked.
        /// </summary>
        private SuggestionEntity selectedSuggestion;
        /// <summary>
        /// Counts text-box changes caused by the control itself that OnTextBoxTextChanged must
        /// skip; every increment is guarded by a zero check, so it only holds 0 or 1.
        /// </summary>
        private int ignoreTextChanged;
        private bool enableIncrementalSearch;
        /// <summary>
        /// True only while OnApplyTemplate runs; it stops UpdateText from moving the caret and
        /// SetupSuggestionDataItems from opening suggestions.
        /// </summary>
        private bool isInitializing;
        
        /// <summary>
        /// This event corresponds to any kind of a text change in the control's textblock.
        /// </summary>
        public event EventHandler SilverComboTextBoxTextChangeEvent;

        /// <summary>
        /// Occurs when selection changes on the control.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        public SilverComboBox()
        {
            ThemeManager.SetStyleKey(this, "SilverComboBox");
            // Affects only the text matching in UpdateSelectedItem; OnSelectedItemChanged always
            // compares display texts with case-sensitive Equals.
            CaseSensitiveSearch = true;
        }

        /// <summary>
        /// Gets or sets the style of the dialog.
        /// </summary>
        /// <value>The style of the dialog.</value>
        public Style DialogStyle
        {
            get { return (Style) GetValue(DialogStyleProperty); }
            set { SetValue(DialogStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;
            if (silverComboBox == null)
                return;

            // Stays -1 when the new value is null, ItemsSource is null, or no item has the same
            // display text.
            int selectedIndex = -1;

            if (e.NewValue != null)
            {
                string selectedItemText = silverComboBox.GetItemText(e.NewValue);

                if (silverComboBox.ItemsSource != null)
                {
                    int index = -1;
                    foreach (object item in silverComboBox.ItemsSource)
                    {
                        index++;

                        // Matches by display text, not by reference, and the first match wins:
                        // with items "A", "B", "A", selecting the third item yields index 0.
                        if (silverComboBox.GetItemText(item).Equals(selectedItemText))
                        {
                            selectedIndex = index;
                            break;
                        }
                    }
                }
            }

            // Skips the text refresh while handlers are suspended, but the index and
            // SelectionChanged are still updated below.
            if (!silverComboBox.AreHandlersSuspended())
                silverComboBox.UpdateDisplayedText();

            // Written through SetValueNoCallback rather than the SelectedIndex setter.
            silverComboBox.SetValueNoCallback(SelectedIndexProperty, selectedIndex);
            silverComboBox.RaiseSelectedItemsChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;
            if (silverComboBox == null)
                return;

            silverComboBox.UpdateItemsSource();
        }

        /// <summary>
        /// Gets or sets the index of the selected.
        /// </summary>
        /// <value>The index of the selected.</value>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;
            if (silverComboBox == null)
                return;

            // Without a source the index cannot be resolved, so SelectedItem is left untouched.
            if (silverComboBox.ItemsSource == null)
                return;

            object value = null;

            // Negative or out-of-range indexes leave value null, so for example index 5 on a
            // three-item source clears the selection.
            if ((int) e.NewValue > -1)
            {
                int index = 0;
                foreach (object item in silverComboBox.ItemsSource)
                {
                    if (index == (int) e.NewValue)
                    {
                        value = item;
                        break;
                    }

                    index++;
                }
            }

            // Goes through the public setter, so OnSelectedItemChanged runs and writes back its
            // own text-based index; setting 2 on "A", "B", "A" ends with SelectedIndex 0.
            silverComboBox.SelectedItem = value;
        }

        /// <summary>
        /// Gets or sets the display member path.
        /// </summary>
        /// <value>The display member path.</value>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;
            if (silverComboBox == null)
                return;

            if (e.OldValue != e.NewValue)
                silverComboBox.UpdateActivityIndicator();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance automatically filters suggestions.
        /// </summary>
        /// <value><c>true</c> if this instance has filter suggestions; otherwise, <c>false</c>.</value>
        public bool AutoFilterSuggestions
        {
            get { return (bool)GetValue(AutoFilterSuggestionsProperty); }
            set { SetValue(AutoFilterSuggestionsProperty, value); }
        }

        /// <summary>
        /// Forwards the new value only if OnApplyTemplate has already created the suggestion box;
        /// otherwise the value is copied when it is created.
        /// </summary>
        private static void OnAutoFilterSuggestionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;
            if (silverComboBox != null && silverComboBox.searchSuggestion != null)
                silverComboBox.searchSuggestion.FilterSuggestions = (bool) e.NewValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has highlight partial matches.
        /// </summary>
        /// <value><c>true</c> if this instance has highlight partial matches; otherwise, <c>false</c>.</value>
        public bool HightlightPartialMatches
        {
            get { return (bool)GetValue(HightlightPartialMatchesProperty); }
            set { SetValue(HightlightPartialMatchesProperty, value); }
        }

        private static void OnHightlightPartialMatchesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverComboBox silverComboBox = d as SilverComboBox;
            if (silverComboBox != null && silverComboBox.searchSuggestion != null)
                silverComboBox.searchSuggestion.HightlightPartialMatches = (bool) e.NewValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should ignore NOTHING from auto update.
        /// </summary>
        /// <value><c>true</c> if auto update is ignored; otherwise, <c>false</c>.</value>
        public bool IgnoreNulls
        {
            get { return (bool)GetValue(IgnoreNullsProperty); }
            set { SetValue(IgnoreNullsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has enable incremental search.
        /// </summary>
        /// <value><c>true</c> if this instance has enable incremental search; otherwise, <c>false</c>.</value>
        public bool EnableIncrementalSearch
        {
            get { return enableIncrementalSearch; }
            set
            {
                // The style key only changes when this is set to true; setting false leaves the
                // current key. The template parts read in OnApplyTemplate depend on this flag.
                enableIncrementalSearch = value;
                UpdateStyle(value);
            }
        }

        public LabelAttributes FontSettingProperties { get; set; }

        /// <summary>
        /// Initializes the content.
        /// </summary>
        protected override void InitializeContent()
        {
            // Overrides the placement fields inherited from SilverDropDown after base setup: left
            // and top offsets are left as NaN, the popup sits one unit below with no right offset,
            // is aligned top-right, and matches the control's width.
            base.InitializeContent();
            offsetLeft = offsetTop = double.NaN;
            offsetRight = 0;
            offsetBottom = 1;
            verticalAlignment = VerticalAlignment.Top;
            horizontalAlignment = HorizontalAlignment.Right;
            makeSameWidth = true;
        }

        /// <summary>
        /// Gets the content of the drop down.
        /// </summary>
        /// <value>The content of the drop down.</value>
        protected override FrameworkElement ContentElement
        {
            // Null until the dialog is first created by ToggleDropDown.
            get { return dialog; }
        }

        /// <summary>
        /// Gets the root element.
        /// This is used to determine the size of the dropdown
        /// </summary>
        /// <value>The root element.</value>
        protected override FrameworkElement RootElement
        {
            // Falls back to the control itself when the template has no PART_RootElement.
            get { return rootElement ?? this; }
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="T:System.Windows.Controls.ComboBox" /> control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Reset to false at the end of this method, after the displayed text and suggestion
            // data have been set up.
            isInitializing = true;

            rootElement = GetTemplateChild("PART_RootElement") as FrameworkElement;

            // Detaches handlers from the previous template's parts before binding the new ones, so
            // a re-applied template does not subscribe twice.
            if (dropDownButton != null)
                dropDownButton.Click -= OnDropDownButtonClick;
            dropDownButton = GetTemplateChild("PART_DropDownButton") as ToggleButton;
            if (dropDownButton != null)
                dropDownButton.Click += OnDropDownButtonClick;

            // In incremental mode the text box and suggestion box are wired; otherwise only the
            // read-only text block is looked up.
            if (EnableIncrementalSearch)
            {
                if (searchSuggestion != null)
                {
                    searchSuggestion.SelectionAction = null;
                    searchSuggestion.Clicked = null;
                }

                if (textBox != null)
                {
                    textBox.TextChanged -= OnTextBoxTextChanged;
                    textBox.KeyUp -= OnSearchTextBoxKeyUp;
                }

                textBox = GetTemplateChild("PART_TextBox") as TextBox;

                if (textBox != null)
                {
                    textBox.TextChanged += OnTextBoxTextChanged;
                    textBox.KeyUp += OnSearchTextBoxKeyUp;

                    // A new suggestion box with ten results at most is created only when
                    // PART_TextBox exists; without it, any earlier box is kept and re-wired below.
                    searchSuggestion = new SilverSuggestionBox();
                    searchSuggestion.DetailedMode = false;
                    searchSuggestion.LimitResults = 10;
                    searchSuggestion.SetAttachedSearchControl(textBox, true, 0d);
                }
                if (searchSuggestion != null)
                {
                    searchSuggestion.SelectionAction = SuggestionBoxSelectionHandler;
                    searchSuggestion.Clicked = SuggestionBoxClicked;
                    searchSuggestion.AutoClose = true;
                    searchSuggestion.FilterSuggestions = AutoFilterSuggestions;
                    searchSuggestion.HightlightPartialMatches = HightlightPartialMatches;
                }
            }
            else
            {
                // GetText and UpdateText prefer this text block when it is found.
                textBlock = GetTemplateChild("PART_TextBlock") as TextBlock;
            }

            if (resetButton != null)
                resetButton.Click -= OnResetButtonClick;
            resetButton = GetTemplateChild("PART_ResetButton") as Button;
            if (resetButton != null)
                resetButton.Click += OnResetButtonClick;

            // Drops the spinner from the old indicator host so a fresh one is created for the new
            // template.
            if (indicatorHost != null)
            {
                indicatorHost.Children.Clear();
                busyIndicator = null;
            }

            indicatorHost = GetTemplateChild("PART_IndicatorHost") as Grid;
            if (indicatorHost != null)
            {
                busyIndicator = new SilverSpinner();
                ThemeManager.SetStyleKey(busyIndicator, "DesignerSilverSpinner");
                indicatorHost.Children.Add(busyIndicator);
            }

            // Marks the text change that UpdateDisplayedText is about to cause as one to skip, so
            // it is not handled as typing that would re-resolve the selection.
            if (SelectedItem != null)
            {
                if (ignoreTextChanged == 0)
                    ignoreTextChanged++;
            }

            UpdateDisplayedText();
            // Passes true so the suggestion list is filled without opening it during template
            // setup.
            SetupSuggestionDataItems(true);

            if(FontSettingProperties != null)
                UpdateFont();

            isInitializing = false;
            
        }

        /// <summary>
        /// Applies FontSettingProperties to the text box only; it reads the settings without a null
        /// check, so OnApplyTemplate checks them before calling.
        /// </summary>
        public void UpdateFont()
        {
            if (textBox != null)
            {
                textBox.FontFamily = new FontFamily(FontSettingProperties.FontFamily);
                textBox.FontSize = FontSettingProperties.FontSize;
                textBox.FontStyle = FontSettingProperties.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                textBox.FontWeight = FontSettingProperties.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                textBox.Foreground = ColorUtilities.GetBrush(FontSettingProperties.LabelColor);
            }
        }

        /// <summary>
        /// Gets the selected item text.
        /// </summary>
        /// <returns></returns>
        public string GetSelectedItemText()
        {
            return GetItemText(SelectedItem);
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <returns></returns>
        public string GetText()
        {
            // The text block wins over the text box; with neither part bound this returns an empty
            // string.
            if (textBlock != null)
                return textBlock.Text;

            if (textBox != null)
                return textBox.Text;

            return string.Empty;
        }

        /// <summary>
        /// Clears the text.
        /// </summary>
        public void ClearText()
        {
            // The text box is cleared through its normal Text setter, so OnTextBoxTextChanged runs
            // and, unless IgnoreNulls is set or a change is being skipped, clears SelectedItem.
            if (textBlock != null)
                textBlock.Text = string.Empty;
            else if(textBox != null)
                textBox.Text = string.Empty;
        }

        private string GetItemText(object item)
        {
            string text = string.Empty;
            
            if (item != null)
            {
                // GetValue on an object is an extension method; Convert.ToString turns a null
                // member value into an empty string, so null items and null members both yield "".
                text = DisplayMemberPath != null ? Convert.ToString(item.GetValue(DisplayMemberPath)) : item.ToString();
            }

            return text;
        }

        private void UpdateStyle(bool isEnableIncrementalSearch)
        {
            if (isEnableIncrementalSearch)
                ThemeManager.SetStyleKey(this, "EditableSilverComboBox");
        }

        /// <summary>
        /// Called when a key is pressed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // F4 and Down open the list only in incremental mode, and only while the suggestion
            // popup is closed, so they do not compete with its navigation.
            if (searchSuggestion != null && !searchSuggestion.AreSuggestionsVisible)
            {
                if (e.Key == Key.F4)
                {
                    ToggleDropDown();
                    e.Handled = true;
                }
                // Down only opens the list; F4 toggles it either way.
                if (e.Key == Key.Down && !shown)
                {
                    ToggleDropDown();
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Tab)
            {
                if (searchSuggestion != null && searchSuggestion.AreSuggestionsVisible)
                    searchSuggestion.HideSuggestions();
            }

            // Whether suggestions were visible is captured at key-down and acted on in OnKeyUp.
            if (e.Key == Key.Escape)
            {
                shouldCloseSuggestions = searchSuggestion != null && searchSuggestion.AreSuggestionsVisible;
            }
        }
        /// <summary>
        /// Set only when the suggestion box exists and is visible, so OnKeyUp can call
        /// HideSuggestions on it.
        /// </summary>
        private bool shouldCloseSuggestions;

        /// <summary>
        /// Called when a key is released.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // A single Escape release can both hide the suggestions and close the open drop-down.
            if (e.Key == Key.Escape)
            {
                if (shouldCloseSuggestions)
                {
                    searchSuggestion.HideSuggestions();
                    shouldCloseSuggestions = false;
                    e.Handled = true;
                }
                if (shown)
                {
                    CloseDropDown();
                    e.Handled = true;
                }
            }
        }

        private void SuggestionBoxSelectionHandler(SuggestionEntity entity)
        {
            selectedSuggestion = entity;
        }

        /// <summary>
        /// Commits the highlighted suggestion. If its display text equals the current selection's
        /// text, only the shown text is restored; otherwise the selection changes.
        /// </summary>
        private void SuggestionBoxClicked()
        {
            if (textBox != null)
            {
                if (selectedSuggestion != null)
                {
                    string oldText = GetSelectedItemText();
                    string newText = GetItemText(selectedSuggestion.Tag);

                    if (oldText.Equals(newText))
                    {
                        UpdateDisplayedText();
                    }
                    else
                    {
                        // SelectionChanged here carries the old and new display texts, not the
                        // items themselves.
                        this.SetValueNoCallback(SelectedItemProperty, selectedSuggestion.Tag);
                        UpdateDisplayedText();

                        RaiseSelectedItemsChanged(oldText, newText);
                    }

                    // Clearing the pending suggestion means a second Enter or click without a new
                    // highlight changes nothing.
                    selectedSuggestion = null;
                    textBox.Focus();
                }
            }

            // Assumes searchSuggestion exists; both callers reach this only through the suggestion
            // box or after checking it is visible.
            searchSuggestion.HideSuggestions();
        }

        public bool KeepSelectedOnSourceChanged { get; set; }
        public bool CaseSensitiveSearch { get; set; }

        /// <summary>
        /// Resolves the typed text to an item and writes both SelectedItem and SelectedIndex. It
        /// returns true only when it stored a null selection, which UpdateItemsSource treats as the
        /// cue to reset the control.
        /// </summary>
        private bool UpdateSelectedItem(bool resetIfSame = true, bool sourceChanged = false)
        {
            // Only the text box mode re-resolves the selection; the read-only block never triggers
            // this.
            if(textBox == null)
                return false;

            // With KeepSelectedOnSourceChanged set, a new ItemsSource keeps the existing selection
            // even if it is no longer in the source.
            if (KeepSelectedOnSourceChanged && sourceChanged)
                return false;

            int index = -1;
            object item = null;

            string text = GetText();

            if (!string.IsNullOrEmpty(text))
            {
                if (ItemsSource != null)
                {
                    int currentIndex = -1;

                    // The whole display text must match, not a prefix: "app" matches "App" only
                    // when CaseSensitiveSearch is false.
                    var comparer = (CaseSensitiveSearch ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
                    foreach (object availableItem in ItemsSource)
                    {
                        currentIndex++;

                        if (0 == comparer.Compare(text, GetItemText(availableItem)))
                        {
                            item = availableItem;
                            index = currentIndex;
                            break;
                        }
                    }
                }
            }

            // With IgnoreNulls, unmatched text leaves the previous selection in place instead of
            // clearing it.
            if (item == null && IgnoreNulls)
                return false;

            // When resetIfSame is false and the new match has the same display text as the current
            // selection, nothing is written; a null selection and no match compare as "" against
            // "" and stop here too.
            if (!resetIfSame && 0 == (CaseSensitiveSearch ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase).Compare(GetItemText(SelectedItem), GetItemText(item)))
                return false;

            // Both values are written through SetValueNoCallback, so the two property callbacks
            // above are bypassed.
            this.SetValueNoCallback(SelectedItemProperty, item);
            this.SetValueNoCallback(SelectedIndexProperty, index);

            // Example: the selection was "Apple" and a new source lacks it, so item is null and
            // texts differ; null is stored and true is returned.
            if (item == null)
                return true;

            return false;
        }

        /// <summary>
        /// Rebuilds the suggestion entries from ItemsSource, tagging each with its item so a click
        /// can select it; items whose display text is empty are left out and cannot be suggested.
        /// </summary>
        private void SetupSuggestionDataItems(bool isInitializing = false)
        {
            if(searchSuggestion == null)
                return;

            searchSuggestion.DataItems.Clear();

            // A null ItemsSource is replaced by an empty array, which just empties the
            // suggestions.
            foreach (object item in ItemsSource ?? new IEnumerable[0])
            {
                string entityName = GetItemText(item);

                if (!string.IsNullOrEmpty(entityName))
                    searchSuggestion.DataItems.Add(new SuggestionEntity { EntityName = entityName, Tag = item });
            }

            DependencyObject focusedDO = System.Windows.Input.Keyboard.FocusedElement as DependencyObject;

            // Suggestions are refreshed only outside template setup and only when nothing has
            // keyboard focus or focus is inside this control.
            if (!isInitializing && (focusedDO == null || focusedDO.IsChildOf(this)))
            {
                UpdateSuggestions();
            }
        }

        /// <summary>
        /// Decides whether the popup should be open. With no selection it always shows; otherwise
        /// it depends on whether the text still equals the selected item's text and how many
        /// entries CountMatches reports.
        /// </summary>
        private void UpdateSuggestions()
        {
            if (SelectedItem == null)
            {
                searchSuggestion.ShowSuggestions();
                return;
            }

            int matchCount = searchSuggestion.CountMatches();

            // When the text is exactly the selection, the popup stays open only if other entries
            // also match; with "Apple" selected and "Apple" plus "Apple Pie" matching, the count
            // is 2 and it shows.
            if (GetSelectedItemText().Equals(GetText()))
            {
                if (matchCount > 1)
                    searchSuggestion.ShowSuggestions();
                else if (searchSuggestion.AreSuggestionsVisible)
                    searchSuggestion.HideSuggestions();
            }
            else if (matchCount > 0)
            {
                searchSuggestion.ShowSuggestions();
            }
            else
            {
                searchSuggestion.HideSuggestions();
            }
        }

        /// <summary>
        /// Handles user edits: it skips self-caused changes, re-resolves the selection, then either
        /// notifies subscribers or refreshes the suggestion popup.
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is DependencyObject && ((DependencyObject) sender).AreHandlersSuspended())
                return;

            // Consumes one pending skip set by UpdateText or OnApplyTemplate.
            if (ignoreTextChanged > 0)
            {
                ignoreTextChanged--;
                return;
            }

            // Empty text clears the selection through the public setter, so SelectionChanged is
            // raised; non-empty text goes through UpdateSelectedItem instead.
            if (!IgnoreNulls && string.IsNullOrEmpty(textBox.Text))
                SelectedItem = null;
            else
                UpdateSelectedItem(true);

            // With any subscriber to SilverComboTextBoxTextChangeEvent, the popup is hidden on
            // each edit and the event is raised instead of showing suggestions.
            if(CanRaiseTextChangedEvent())
            {
                searchSuggestion.HideSuggestions();
                RaiseTextChangedEvent();
            }
            else
            {
                UpdateSuggestions();
            }
        }

        /// <summary>
        /// Enter commits the highlighted suggestion only while the popup is visible; otherwise the
        /// key is left alone.
        /// </summary>
        private void OnSearchTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (searchSuggestion != null && searchSuggestion.AreSuggestionsVisible)
                {
                    SuggestionBoxClicked();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The event arguments are not read, which lets UpdateItemsSource call this with null.
        /// </summary>
        private void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            // With IgnoreNulls the button cannot clear the selection; it only puts the selected
            // item's text back into the text box.
            if (IgnoreNulls)
            {
                if (SelectedItem != null)
                    UpdateText(GetSelectedItemText());
            }
            else
            {
                SelectedItem = null;

                if (textBox != null)
                    textBox.Text = string.Empty;

                if (CanRaiseTextChangedEvent())
                    RaiseTextChangedEvent();
            }
        }

        /// <summary>
        /// Wraps the single old and new values in one-element lists; a null old value appears as a
        /// null entry in the removed list.
        /// </summary>
        private void RaiseSelectedItemsChanged(object oldValue, object newValue)
        {
            if (SelectionChanged != null)
            {
                List<object> removed = new List<object> { oldValue };
                List<object> added = new List<object> { newValue };

                // Only the CLR SelectionChanged event is invoked; the Selector routed event
                // identifier only fills the arguments.
                SelectionChanged(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, removed, added));
            }
        }

        private bool CanRaiseTextChangedEvent()
        {
            return SilverComboTextBoxTextChangeEvent != null;
        }

        private void RaiseTextChangedEvent()
        {
            if (SilverComboTextBoxTextChangeEvent != null)
                SilverComboTextBoxTextChangeEvent(this, EventArgs.Empty);
        }

        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleDropDown();
        }

        /// <summary>
        /// The dialog is created on the first open and given DialogStyle and fresh data; on later
        /// opens only its selection is refreshed.
        /// </summary>
        private void ToggleDropDown()
        {
            if (!shown)
            {
                if (dialog == null)
                {
                    dialog = new SilverComboDialog();
                    dialog.Owner = this;
                    dialog.Style = DialogStyle;

                    dialog.RefreshData();
                }
                else
                {
                    dialog.RefreshSelection();
                }

                OpenDropDown();

                // Focus moves to the list so keyboard navigation works right after opening.
                if (dialog.listBox != null)
                {
                    dialog.listBox.Focus();
                    if (FontSettingProperties != null)
                    {
                        // A new item style based on the theme's SilverComboBoxItem style is built
                        // on every open, so the list items carry the same font settings as the
                        // text box.
                        var itemStyle = ThemeManager.Instance.GetStyle("SilverComboBoxItem");
                        Style newStyle = new Style();
                        newStyle.TargetType = typeof(ListBoxItem);
                        newStyle.BasedOn = itemStyle;
                        newStyle.Setters.Add(new Setter(ListBoxItem.ForegroundProperty, ColorUtilities.GetBrush(FontSettingProperties.LabelColor)));
                        newStyle.Setters.Add(new Setter(ListBoxItem.FontFamilyProperty, FontSettingProperties.FontFamily));
                        newStyle.Setters.Add(new Setter(ListBoxItem.FontWeightProperty, FontSettingProperties.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal));
                        newStyle.Setters.Add(new Setter(ListBoxItem.FontStyleProperty, FontSettingProperties.IsItalic ? FontStyles.Italic : FontStyles.Normal));
                        newStyle.Setters.Add(new Setter(ListBoxItem.FontSizeProperty, FontSettingProperties.FontSize));
                        dialog.listBox.ItemContainerStyle = newStyle;
                    }
                }
            }
            else
            {
                CloseDropDown();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            UpdateControlState();
        }

        /// <summary>
        /// Focus moving to a suggestion list item does not count as leaving the control, so neither
        /// the base handler nor the visual state runs.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            object focusedElement = System.Windows.Input.Keyboard.FocusedElement;

            if (!(focusedElement is SuggestionListBoxItem))
            {
                // Discards unmatched typing on leave: with "Apple" selected and "Apx" typed under
                // IgnoreNulls, the text reverts to "Apple".
                if (IgnoreNulls)
                    UpdateDisplayedText();

                base.OnLostFocus(e);
                UpdateControlState();
            }
        }

        /// <summary>
        /// Returns keyboard focus to the text box once the list closes; in read-only mode focus is
        /// not moved.
        /// </summary>
        protected override void OnDropDownClosed()
        {
            base.OnDropDownClosed();

            if (textBox != null)
            {
                textBox.Focus();
            }
        }

        private void UpdateDisplayedText()
        {
            UpdateText(GetSelectedItemText());
        }

        /// <summary>
        /// Writes text into whichever part is bound. For the text box, it writes only when the text
        /// differs and marks the resulting change event to be skipped.
        /// </summary>
        private void UpdateText(string text)
        {
            if (textBlock != null)
                textBlock.Text = text;

            if (textBox != null)
            {
                if (textBox.Text != text)
                {
                    textBox.SetValueNoCallback(TextBox.TextProperty, text);
                    

                    // The zero guard keeps the counter at 1, so several writes before an event
                    // still skip only one event.
                    if (ignoreTextChanged == 0)
                        ignoreTextChanged++;

                    // Places the caret after the last character; skipped for empty text and during
                    // template setup.
                    if (!string.IsNullOrEmpty(text) && !isInitializing)
                        textBox.Select(text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Order matters: suggestions and dialog are rebuilt first, then the typed text is matched
        /// against the new source.
        /// </summary>
        private void UpdateItemsSource()
        {
            SetupSuggestionDataItems();

            if (dialog != null)
                dialog.RefreshData();

            // A true result means the old selection vanished from the source, so the reset handler
            // clears the text and notifies subscribers.
            if (UpdateSelectedItem(false, true))
                OnResetButtonClick(this, null);
        }


        /// <summary>
        /// Shows the host and starts the spinner while IsBusy, and stops and collapses them
        /// otherwise.
        /// </summary>
        private void UpdateActivityIndicator()
        {
            if (indicatorHost == null && busyIndicator == null)
                return;

            if (IsBusy)
            {
                indicatorHost.Visibility = Visibility.Visible;
                busyIndicator.IsSpinning = true;
            }
            else
            {
                busyIndicator.IsSpinning = false;
                indicatorHost.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the color of the focused shadow.
        /// </summary>
        /// <value>The color of the focused shadow.</value>
        public Color FocusedShadowColor
        {
            get { return (Color)GetValue(FocusedShadowColorProperty); }
            set { SetValue(FocusedShadowColorProperty, value); }
        }

        #region VisualStateManagement

        private string lastVisualState;

        /// <summary>
        /// The last state is cached so VisualStateManager is only called when the focus state
        /// actually flips.
        /// </summary>
        private void UpdateControlState()
        {
            string state = HasFocus() ? "Focused" : "Unfocused";

            if (lastVisualState != state)
            {
                lastVisualState = state;

                VisualStateManager.GoToState(this, lastVisualState, true);
            }
        }

        /// <summary>
        /// Counts as focused when the focused element is this control or has it among its visual
        /// ancestors, which covers the inner text box and buttons.
        /// </summary>
        private bool HasFocus()
        {
            bool hasFocus = false;
            FrameworkElement focusedElement = System.Windows.Input.Keyboard.FocusedElement as FrameworkElement;

            if (focusedElement != null)
            {
                hasFocus = Equals(focusedElement) || focusedElement.GetVisualAncestors().Contains(this);
            }
            return hasFocus;
        }

        #endregion VisualStateManagement
    }
}
