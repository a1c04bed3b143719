/*
 * Provides an autocomplete popup for a TextBox or SilverSearchBox, plus a hover panel that shows
 * an HTML description next to a context menu. Setting the AttachedSuggestionBox attached property
 * on a host applies the template and creates the popup layers. It also subscribes to the host's
 * text changes. On each change, ShowSuggestions reads the host text and refills InternalDataItems
 * from DataItems, up to LimitResults entries. It then shows the layer, or closes it when the
 * result is empty. Picking a list entry invokes SelectionAction and, when an item container
 * exists, ShowContextMenuAction. RecomputeLayerPosition places the popup below the host, or above
 * it when there is no room underneath.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Themes;
using C1.Silverlight.RichTextBox;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
    #region SilverSuggestionBox

    /// <summary>
    /// Template control whose PART_ListBox must be a SuggestionListBox, since OnApplyTemplate casts
    /// it directly; a missing part leaves the field null, but any other type makes the cast throw.
    /// </summary>
    [TemplatePart(Name = "PART_ListBox", Type = typeof(ListBox))]
    public class SilverSuggestionBox : Control
    {
        #region fields

        /// <summary>
        /// Main popup layer. It is created by SetAttachedSearchControl and stays null until a host
        /// is attached, so ShowSuggestions, AreSuggestionsVisible and the Escape and Tab handling
        /// need an attached host first.
        /// </summary>
        private SilverSuggestionBoxLayer suggestionLayer;
        /// <summary>
        /// Secondary layer created together with suggestionLayer; while it is shown, a cancellable
        /// close of suggestionLayer is cancelled, and it is closed just before suggestionLayer
        /// closes.
        /// </summary>
        private SilverSuggestionBoxLayer itemLayer;
        private SuggestionListBox suggestionListBox;
        private TextBox attachedTextBox;
        private SilverSearchBox attachedSearchBox;
        private FrameworkElement upArrow;
        private FrameworkElement downArrow;

        /// <summary>
        /// Set at the end of the first OnApplyTemplate, so later template applications return
        /// immediately and keep the first list box and handlers.
        /// </summary>
        private bool templateApplied;
        /// <summary>
        /// Wraps the list box; the host's KeyDown handler passes keys other than Escape and Tab to
        /// it, but only while the popup is shown.
        /// </summary>
        private SelectorSelectionAdapter selectionAdapter;
        /// <summary>
        /// Full source list, scanned in order on every search; the first matches found win when
        /// LimitResults caps the result.
        /// </summary>
        private ObservableCollection<SuggestionEntity> dataItems;
        private bool hightlightPartialMatches;
        /// <summary>
        /// The host element whose Text, or SearchText for a SilverSearchBox, is searched; it is
        /// also the anchor for positioning and clip width.
        /// </summary>
        private FrameworkElement attachedElement;
        /// <summary>
        /// Cleared whenever the host's vertical position changes, so RecomputeLayerPosition redoes
        /// placement only once for each position.
        /// </summary>
        private bool isLayerRecomputed;
        private Action<SuggestionEntity> selectionAction;
        private Action<GlobalPoint,SuggestionEntity> showContextMenuAction;
        private Action clicked;
        /// <summary>
        /// When non-empty, this replaces the typed text as the search term, but only after the
        /// typed text has been found non-empty.
        /// </summary>
        private string alternateMatch;
        /// <summary>
        /// Read only when a host is attached; setting it true before attaching skips the
        /// TextChanged subscription, and changing it later has no effect.
        /// </summary>
        private bool ignoreTextBoxEvents;
        /// <summary>
        /// Count of upcoming text changes to skip; each skipped change decrements it, e.g. a value
        /// of 2 ignores the next two changes and the third one runs ShowSuggestions.
        /// </summary>
        private int ignoreTextChanged;
        /// <summary>
        /// Last seen Y of the host relative to the root visual, compared on each resize to detect
        /// that the host moved.
        /// </summary>
        private double layerOffsetTop;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new SilverSuggestionBox instance.
        /// </summary>
        public SilverSuggestionBox()
        {
            // The theme supplies the template that contains PART_ListBox and the arrow elements.
            ThemeManager.SetStyleKey(this, "SilverSuggestionBox");
            MinWidth = 200;
            dataItems = new ObservableCollection<SuggestionEntity>();
            // Each instance gets its own collection, because the registered default at
            // InternalDataItemsProperty is a single instance shared by every box, and
            // ShowSuggestions clears and refills it.
            InternalDataItems = new ObservableCollection<SuggestionEntity>();
        }

        #endregion

        #region public properties

        /// <summary>
        /// Replacing or changing the list does not refresh the popup; the new contents are used on
        /// the next search.
        /// </summary>
        public ObservableCollection<SuggestionEntity> DataItems
        {
            get { return dataItems; }
            set { dataItems = value; }
        }

        /// <summary>
        /// Receives the entity each time the list's selection gains an item, including selection by
        /// Tab or right-click.
        /// </summary>
        public Action<SuggestionEntity> SelectionAction
        {
            get { return selectionAction; }
            set { selectionAction = value; }
        }

        /// <summary>
        /// Called after SelectionAction with a point 100 by 25 inside the selected item container,
        /// when that container can be found.
        /// </summary>
        public Action<GlobalPoint, SuggestionEntity> ShowContextMenuAction
        {
            get { return showContextMenuAction; }
            set { showContextMenuAction = value; }
        }

        /// <summary>
        /// Invoked from HandleMouseLeftButtonUp when the mouse event was not already handled.
        /// </summary>
        public Action Clicked
        {
            get { return clicked; }
            set { clicked = value; }
        }

        public string AlternateMatch
        {
            get { return alternateMatch; }
            set { alternateMatch = value; }
        }

        public bool IgnoreTextBoxEvents
        {
            get { return ignoreTextBoxEvents; }
            set { ignoreTextBoxEvents = value; }
        }

        public int IgnoreTextChanged
        {
            get { return ignoreTextChanged; }
            set { ignoreTextChanged = value; }
        }
        #endregion

        #region dependency properties

        /// <summary>
        /// Holds the filtered entries displayed by the list; ShowSuggestions clears and refills it.
        /// </summary>
        private static readonly DependencyProperty InternalDataItemsProperty =
            DependencyProperty.Register("InternalDataItems", typeof (ObservableCollection<SuggestionEntity>),
                                        typeof (SilverSuggestionBox),
                                        new PropertyMetadata(new ObservableCollection<SuggestionEntity>()));

        private ObservableCollection<SuggestionEntity> InternalDataItems
        {
            get { return (ObservableCollection<SuggestionEntity>)GetValue(InternalDataItemsProperty); }
            set { SetValue(InternalDataItemsProperty, value); }
        }
        /// <summary>
        /// When true, a search also matches against each entity's Description after its EntityName.
        /// </summary>
        public static readonly DependencyProperty DetailedModeProperty =
            DependencyProperty.Register("DetailedMode", typeof (bool), typeof (SilverSuggestionBox), new PropertyMetadata(true));

        public bool DetailedMode
        {
            get { return (bool)GetValue(DetailedModeProperty); }
            set { SetValue(DetailedModeProperty, value); }
        }

        public static readonly DependencyProperty ShowCategoryProperty =
            DependencyProperty.Register("ShowCategory", typeof (bool), typeof (SilverSuggestionBox), new PropertyMetadata(true));

        public bool ShowCategory
        {
            get { return (bool)GetValue(ShowCategoryProperty); }
            set { SetValue(ShowCategoryProperty, value); }
        }

        public static readonly DependencyProperty MatchingTextProperty =
            DependencyProperty.Register("MatchingText", typeof (string), typeof (SilverSuggestionBox), new PropertyMetadata(String.Empty));

        /// <summary>
        /// Only assignments through this setter push the value to the list box's HighlightText; the
        /// Loaded handler copies it once when the list first loads.
        /// </summary>
        public string MatchingText
        {
            get { return (string)GetValue(MatchingTextProperty); }
            set 
            { 
                SetValue(MatchingTextProperty, value);
                if (suggestionListBox != null)
                {
                    suggestionListBox.HighlightText = value;
                }
            }
        }

        /// <summary>
        /// Setting this attached property on a TextBox or SilverSearchBox attaches the given box to
        /// that element.
        /// </summary>
        public static readonly DependencyProperty AttachedSuggestionBoxProperty =
        DependencyProperty.RegisterAttached("AttachedSuggestionBox", typeof(SilverSuggestionBox),
        typeof(SilverSuggestionBox), new PropertyMetadata(OnAttachedSuggestionBoxPropertyChanged));

        public static SilverSuggestionBox GetAttachedSuggestionBox(DependencyObject obj)
        {
            return (SilverSuggestionBox)obj.GetValue(AttachedSuggestionBoxProperty);
        }

        public static void SetAttachedSuggestionBox(DependencyObject obj, SilverSuggestionBox value)
        {
            obj.SetValue(AttachedSuggestionBoxProperty, value);
        }

        /// <summary>
        /// Only the new value is acted on. A TextBox host gets key handling, while a
        /// SilverSearchBox host does not; both use a top offset of -5.
        /// </summary>
        private static void OnAttachedSuggestionBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverSuggestionBox box = e.NewValue as SilverSuggestionBox;
            if (box != null && d is TextBox)
            {
                box.SetAttachedTextBox(d as TextBox);
            }
            if (box != null && d is SilverSearchBox)
            {
                box.SetAttachedSilverSearchBox(d as SilverSearchBox);
            }
        }

        /// <summary>
        /// When true, releasing the left mouse button over the list hides the popup.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register("AutoClose", typeof (bool), typeof (SilverSuggestionBox), new PropertyMetadata(false));

        public bool AutoClose
        {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, value); }
        }

        public static readonly DependencyProperty LimitResultsProperty =
            DependencyProperty.Register("LimitResults", typeof (int), typeof (SilverSuggestionBox), new PropertyMetadata(20));

        /// <summary>
        /// Specifies the number of matches to be shown in the suggestion box
        /// Defaults to 20
        /// </summary>
        public int LimitResults
        {
            get { return (int)GetValue(LimitResultsProperty); }
            set { SetValue(LimitResultsProperty, value); }
        }

        /// <summary>
        /// When false, ShowSuggestions lists the first LimitResults entries unfiltered, still only
        /// when the host text is non-empty.
        /// </summary>
        public static readonly DependencyProperty FilterSuggestionsProperty =
            DependencyProperty.Register("FilterSuggestions", typeof (bool), typeof (SilverSuggestionBox),
                                        new PropertyMetadata(false));

        public bool FilterSuggestions
        {
            get { return (bool)GetValue(FilterSuggestionsProperty); }
            set { SetValue(FilterSuggestionsProperty, value); }
        }
        #endregion

        /// <summary>
        /// Called directly through ApplyTemplate when a host is attached, so the list box exists
        /// before the layers are created.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (templateApplied) return;

            base.OnApplyTemplate();

            if (suggestionListBox != null)
            {
                selectionAdapter = null;
                suggestionListBox.SelectionChanged -= OnSuggestionListBoxSelectionChanged;
                suggestionListBox.MouseLeftButtonUp -= OnSuggestionListBoxMouseLeftButtonUp;
                suggestionListBox.MouseRightButtonUp -= OnSuggestionListBoxMouseRightButtonUp;

                suggestionListBox.Owner = null;
            }

            suggestionListBox = (SuggestionListBox)GetTemplateChild("PART_ListBox");
            // The arrows are looked up softly, but RecomputeLayerPosition sets their Visibility
            // without a null check, so the template needs both for repositioning.
            upArrow = GetTemplateChild("up_arrow") as FrameworkElement;
            downArrow = GetTemplateChild("down_arrow") as FrameworkElement;

            if (suggestionListBox != null)
            {
                suggestionListBox.Owner = this;

                selectionAdapter = new SelectorSelectionAdapter(suggestionListBox);
                suggestionListBox.SelectionChanged += OnSuggestionListBoxSelectionChanged;
                suggestionListBox.MouseLeftButtonUp += OnSuggestionListBoxMouseLeftButtonUp;
                suggestionListBox.MouseRightButtonUp += OnSuggestionListBoxMouseRightButtonUp;

                // One-shot handler that unsubscribes itself after copying MatchingText into the
                // list.
                suggestionListBox.Loaded += OnSuggestionListBoxLoaded;
            }

            templateApplied = true;
        }

        /// <summary>
        /// On each arrange, sizes the list to the host's width and clips it to its own bounds, via
        /// GetClip.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size sz = base.ArrangeOverride(finalSize);
            if (suggestionListBox != null)
            {

                suggestionListBox.Clip = GetClip();
            }
            return sz;
        }

        #region Internal Event Handlers
        /// <summary>
        /// Only the first newly added item is reported; deselections with no added item are
        /// ignored.
        /// </summary>
        private void OnSuggestionListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                OnSuggestionSelected(sender, e.AddedItems[0] as SuggestionEntity);
            }
        }
        private void OnSuggestionListBoxLoaded(object sender, RoutedEventArgs e)
        {
            suggestionListBox.Loaded -= OnSuggestionListBoxLoaded;
            suggestionListBox.HighlightText = MatchingText;
        }
        
        private void OnSuggestionListBoxMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (AutoClose) HideSuggestions();
        }
        /// <summary>
        /// Right-click selects the entity under the pointer, which raises SelectionChanged and so
        /// runs OnSuggestionSelected and the context menu; clicking the already selected entity
        /// raises no change.
        /// </summary>
        private void OnSuggestionListBoxMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SuggestionListBoxItem listBoxItem = suggestionListBox.GetItem(e);
            if (listBoxItem != null)
                suggestionListBox.SelectedItem = listBoxItem.SuggestionEntity;
        }

        /// <summary>
        /// Raised when selecting an item in the SuggestionListBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="entity"></param>
        protected virtual void OnSuggestionSelected(object sender, SuggestionEntity entity)
        {
			// Any open context menu is hidden before the callbacks, so a new menu for this entity
			// does not stack on an old one.
			ContextMenuView.HideMenu();

            if (SelectionAction != null)
                SelectionAction(entity);
            
            // The context menu needs the selected item's container as its anchor, so nothing is
            // shown when no container is available.
            SuggestionListBoxItem item = suggestionListBox.SelectedSuggestionItem;

            if (item != null)
            {
                if (ShowContextMenuAction != null)
                {
                    GlobalPoint p = new GlobalPoint(item, new Point(100, 25));
                    ShowContextMenuAction(p, entity);
                }
            }
        }
        #endregion
        #region public properties
        /// <summary>
        /// Toggling the value asks the list to recompute its highlighted items; setting the same
        /// value again does nothing.
        /// </summary>
        public bool HightlightPartialMatches
        {
            get { return hightlightPartialMatches; }
            set
            {
                if (hightlightPartialMatches != value)
                {
                    hightlightPartialMatches = value;
                    if (suggestionListBox != null)
                        suggestionListBox.UpdateHighlightedItems();
                }
            }
        }

        /// <summary>
        /// Requires an attached host, because suggestionLayer is read without a null check.
        /// </summary>
        public bool AreSuggestionsVisible
        {
            get
            {
                return suggestionLayer.IsShown;
            }
        }

        #region public methods

        /// <summary>
        /// Counts the matching suggestions without actually showing any suggestions in the display
        /// </summary>
        public int CountMatches()
        {
            // Uses the same matching rules as ShowSuggestions but ignores FilterSuggestions, so it
            // counts filtered matches even when the popup would show unfiltered entries.
            int found_matches = 0;
            string t = null;

            //Get the text from either a normal text box or a search box
            if (attachedElement is SilverSearchBox)
                t = (string)Extenders.GetValue(attachedElement, "SearchText");
            else
                t = (string)Extenders.GetValue(attachedElement, "Text");

            // Empty or null text returns 0 without touching MatchingText.
            if (!String.IsNullOrEmpty(t))
            {
                // This also updates MatchingText and the list highlight, even though nothing is
                // shown.
                if (!String.IsNullOrEmpty(AlternateMatch))
                    MatchingText = AlternateMatch;
                else
                    MatchingText = t;
                
                foreach (SuggestionEntity entity in DataItems)
                {
                    // The count stops at LimitResults, e.g. 35 matches with the default limit of
                    // 20 gives 20. A limit of 0 breaks on the first entry and gives 0, and a
                    // negative limit is never equal to the count, so it caps nothing.
                    if (found_matches == LimitResults)
                    {
                        break;
                    }
                    // Matching checks EntityName first, then Description in DetailedMode, then
                    // tags, all as case-insensitive substring searches; an entity is counted at
                    // most once.
                    if (entity.EntityName != null && entity.EntityName.IndexOf(MatchingText, StringComparison.OrdinalIgnoreCase) != -1)
                        found_matches++;
                    else if (DetailedMode && entity.Description != null && entity.Description.IndexOf(MatchingText, StringComparison.OrdinalIgnoreCase) != -1)
                        found_matches++;
                    else
                    {
                        // Here found means no tag matched, so it starts true and null tags leave
                        // the entity uncounted. For example, tags Concert and Jazz with the text
                        // jaz make Any true, found false, and the entity counted.
                        bool found = true;
                        if (entity.EntityTags != null)
                        {
                            found = !entity.EntityTags.Any(i => i.ToLower().IndexOf(MatchingText.ToLower(), StringComparison.OrdinalIgnoreCase) != -1);
                        }
                        if (!found)
                            found_matches++;
                    }
                }
            }
            return found_matches;
        }
        /// <summary>
        /// Find the entries marked for display and add them to the SuggestionBox display
        /// </summary>
        public void ShowSuggestions()
        {
            // Clearing first means an empty or unreadable host text leaves no items, which closes
            // the popup below.
            InternalDataItems.Clear();

            string t = null;

            //Get the text from either a normal text box or a search box
            if (attachedElement != null)
            {
                if (attachedElement is SilverSearchBox)
                    t = (string)Extenders.GetValue(attachedElement,"SearchText");
                else
                    t = (string)Extenders.GetValue(attachedElement, "Text");
            }


            // With empty text the loop is skipped, so the popup closes instead of listing
            // everything.
            if (!String.IsNullOrEmpty(t))
            {
                if (!String.IsNullOrEmpty(AlternateMatch))
                    MatchingText = AlternateMatch;
                else
                    MatchingText = t;
                foreach (SuggestionEntity entity in DataItems)
                {
                    // Caps the visible list at LimitResults, with the same zero and negative
                    // behaviour as in CountMatches.
                    if (InternalDataItems.Count == LimitResults)
                    {
                        break;
                    }
                    if (FilterSuggestions)
                    {
                        // Same three-step match as CountMatches: name, then description in
                        // DetailedMode, then the inverted found flag over the tags.
                        if (entity.EntityName != null && entity.EntityName.IndexOf(MatchingText, StringComparison.OrdinalIgnoreCase) != -1)
                            InternalDataItems.Add(entity);
                        else if (DetailedMode && entity.Description != null && entity.Description.IndexOf(MatchingText, StringComparison.OrdinalIgnoreCase) != -1)
                            InternalDataItems.Add(entity);
                        else
                        {
                            bool found = true;
                            if (entity.EntityTags != null)
                            {
                                found = !entity.EntityTags.Any(i => i.ToLower().IndexOf(MatchingText.ToLower(), StringComparison.OrdinalIgnoreCase) != -1);
                            }
                            if (!found)
                                InternalDataItems.Add(entity);
                        }
                    }
                    else
                    {
                        // Without filtering, entries are appended in source order until the cap is
                        // reached.
                        InternalDataItems.Add(entity);
                    }
                }
            }
            
            // The popup closes when nothing is left to show; otherwise it is shown, and it is
            // repositioned when it resizes.
            if (InternalDataItems.Count == 0)
                suggestionLayer.Close();
            else
            {
                suggestionLayer.Show();
            }
        }

        /// <summary>
        /// Safe to call before a host is attached. The item layer is closed first, because
        /// suggestionLayer's Closing handler cancels the close while the item layer is shown.
        /// </summary>
        public void HideSuggestions()
        {
            if (itemLayer != null && itemLayer.IsShown)
                itemLayer.Close();
            if (suggestionLayer != null && suggestionLayer.IsShown)
                suggestionLayer.Close();
        }
        #endregion
        #endregion

        #region internal methods

        /// <summary>
        /// The template is applied before the layers are built. Search boxes get no KeyDown
        /// handling here, so arrow keys and Escape are not routed to the list for them.
        /// </summary>
        private void SetAttachedSilverSearchBox(SilverSearchBox searchBox)
        {
            attachedSearchBox = searchBox;
            ApplyTemplate();

            SetAttachedSearchControl(searchBox, false, -5);

            if (!ignoreTextBoxEvents)
            {
                attachedSearchBox.TextChanged += OnAttachedSearchBoxTextChanged;
            }
        }

        /// <summary>
        /// Either consumes one pending skip from IgnoreTextChanged or refreshes the suggestions.
        /// </summary>
        void OnAttachedSearchBoxTextChanged(object sender, SilverSearchBox.TextItemChangedEventArgs e)
        {
            if (IgnoreTextChanged > 0)
                IgnoreTextChanged--;
            else
                ShowSuggestions();
        }

        /// <summary>
        /// Unlike search boxes, a TextBox host gets KeyDown handling for Escape, Tab and list
        /// navigation.
        /// </summary>
        private void SetAttachedTextBox(TextBox textBox)
        {
            attachedTextBox = textBox;
            ApplyTemplate();

            SetAttachedSearchControl(textBox, true, -5);

            if (!ignoreTextBoxEvents)
            {
                attachedTextBox.TextChanged += OnAttachedTextBoxTextChanged;
            }
        }

        /// <summary>
        /// The skip counter is checked before handler suspension, so a suspended change still
        /// consumes a pending skip.
        /// </summary>
        void OnAttachedTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (IgnoreTextChanged > 0)
            {
                IgnoreTextChanged--;
            }
            else
            {
                DependencyObject dependencyObject = sender as DependencyObject;
                // When the sender reports that its handlers are suspended, the change is ignored
                // without refreshing.
                if (dependencyObject != null && dependencyObject.AreHandlersSuspended())
                {
                    return;
                }

                ShowSuggestions();
            }
        }

        /// <summary>
        /// Escape closes the popup and is marked handled even if the popup was already closed. Tab
        /// selects the first entry, which runs OnSuggestionSelected, and is left unhandled so focus
        /// can move on.
        /// </summary>
        private void OnAttachedElementKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (suggestionLayer.IsShown)
                    suggestionLayer.Close();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Tab)
            {
                if (suggestionLayer.IsShown)
                {
                    if (InternalDataItems.Count > 0)
                    {
                        suggestionListBox.SelectedIndex = 0;
                    }
                }
            }
            else if (suggestionLayer.IsShown && selectionAdapter != null)
            {
                selectionAdapter.HandleKeyDown(e);
            }
        }

        /// <summary>
        /// Escape returns focus to the host only for TextBox hosts, since attachedTextBox is set
        /// only for them. The popup is closed and the key is marked handled, and keys already
        /// handled are ignored.
        /// </summary>
        internal void HandleKey(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!e.Handled)
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    if(attachedTextBox != null)
                        attachedTextBox.Focus();
                    if (suggestionLayer != null && suggestionLayer.IsShown)
                        suggestionLayer.Close();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Forwards an unhandled left-button release to the Clicked callback.
        /// </summary>
        internal void HandleMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                if (Clicked != null)
                    Clicked();
            }
        }

        /// <summary>
        /// Each call builds new layers and replaces the previous ones in the fields; when
        /// handleKeyDown is true, the host's KeyDown is routed to OnAttachedElementKeyDown.
        /// </summary>
        public void SetAttachedSearchControl(FrameworkElement element, bool handleKeyDown = false, double offsetTop = 0)
        {
            attachedElement = element;

            suggestionLayer = new SilverSuggestionBoxLayer { };
            itemLayer = new SilverSuggestionBoxLayer();
            suggestionLayer.SizeChanged += suggestionLayer_SizeChanged;
            // Initial placement is below the host, left-aligned, shifted by offsetTop;
            // RecomputeLayerPosition later replaces this target.
            suggestionLayer.SetTarget(this, element, 0, double.NaN, double.NaN, offsetTop, true, false, HorizontalAlignment.Left, VerticalAlignment.Top);

            suggestionLayer.BeforeClose += (sender, e) => itemLayer.Close();
            // Keeps the main popup open, when the close can be cancelled, for as long as the item
            // layer is shown.
            suggestionLayer.Closing += (sender, e) => { if (itemLayer.IsShown && e.CanCancel) e.Canceled = true; };

            if (handleKeyDown)
            {
                attachedElement.KeyDown += OnAttachedElementKeyDown;
            }
        }

        /// <summary>
        /// Repositions using the height of the layer's content, so the placement reflects the
        /// current list size.
        /// </summary>
        void suggestionLayer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecomputeLayerPosition(((SilverSuggestionBoxLayer)sender).Content.ActualHeight);
        }

        /// <summary>
        /// Sets the list width to the host's width, then clips the list to its own current size.
        /// </summary>
        private System.Windows.Media.Geometry GetClip()
        {
            if (attachedElement != null)
                suggestionListBox.Width = attachedElement.ActualWidth;

            return new System.Windows.Media.RectangleGeometry()
            {
                Rect = new Rect(0, 0, suggestionListBox.ActualWidth, suggestionListBox.ActualHeight),
                RadiusX = 0,
                RadiusY = 0
            };
        }
        private System.Windows.Media.Geometry GetClip(object sender)
        {
            if(sender is FrameworkElement)
                suggestionListBox.Width = ((FrameworkElement)sender).ActualWidth;

            return new System.Windows.Media.RectangleGeometry()
            {
                Rect = new Rect(0, 0, suggestionListBox.ActualWidth, suggestionListBox.ActualHeight),
                RadiusX = 0,
                RadiusY = 0
            };
        }

        /// <summary>
        /// Places the popup below the host, or above it when the popup would run past the root
        /// visual's bottom edge, and flips the arrows to match. For example, a root 800 high, a
        /// host at Y 650 and content 200 tall give 650 &gt; 600, so the popup goes above with
        /// offset -15 and the down arrow visible.
        /// </summary>
        private void RecomputeLayerPosition(double actualHeight)
        {
            var t = attachedElement.TransformToVisual(Application.Current.RootVisual);
            var p = t.Transform(new Point(0, 0));

            Rect windowBounds = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
            // A change in the host's Y clears the flag, so placement is recomputed for the new
            // position.
            if (!Equals(p.Y, layerOffsetTop))
            {
                layerOffsetTop = p.Y;
                isLayerRecomputed = false;
            }
            if (isLayerRecomputed == false)
            {
                if (p.Y > (windowBounds.Height - actualHeight))
                {
                    suggestionLayer.SetTarget(this, attachedElement, 0, double.NaN, double.NaN, -15, true, false,
                                              HorizontalAlignment.Left, VerticalAlignment.Bottom);
                    upArrow.Visibility = Visibility.Collapsed;
                    downArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    suggestionLayer.SetTarget(this, attachedElement, 0, double.NaN, double.NaN, 0, true, false,
                                              HorizontalAlignment.Left, VerticalAlignment.Top);
                    upArrow.Visibility = Visibility.Visible;
                    downArrow.Visibility = Visibility.Collapsed;
                }
                // The layer is closed and shown again so the new target takes effect; the flag
                // stops later resizes at the same position from repeating this cycle.
                if (suggestionLayer.IsShown)
                    suggestionLayer.Close();
                suggestionLayer.Show();
                isLayerRecomputed = true;
            }
        }
        #endregion
    }
    #endregion

    #region SuggestionHover

    /// <summary>
    /// Panel that renders Description as HTML in a C1RichTextBox and hosts a ContextMenuView for
    /// MenuItems. If PART_Description is not a C1RichTextBox, the description part is null and the
    /// description is skipped.
    /// </summary>
    [TemplatePart(Name = "PART_MenuHolder", Type = typeof(System.Windows.Controls.Border))]
    [TemplatePart(Name = "PART_Description", Type = typeof(System.Windows.Controls.RichTextBox))]
    public class SilverSuggestionHover : ContentControl
    {
        private Border menuHolder;
        private C1RichTextBox description;
        private ContextMenuView menu;

        public SilverSuggestionHover()
        {
            ThemeManager.SetStyleKey(this, "SilverSuggestionHover");
        }

        /// <summary>
        /// Property changes made before the template loads find null parts and return, so both
        /// updates run again once the parts are found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            menuHolder = GetTemplateChild("PART_MenuHolder") as Border;
            description = GetTemplateChild("PART_Description") as C1RichTextBox;
            UpdateDescription();
            UpdateMenuView();
        }

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(String), typeof(SilverSuggestionHover), new PropertyMetadata(OnDescriptionPropertyChanged));

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// Any change rerenders the description.
        /// </summary>
        private static void OnDescriptionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverSuggestionHover hover = d as SilverSuggestionHover;
            hover.UpdateDescription();
        }

        /// <summary>
        /// Every change rebuilds the menu; the default is an empty array.
        /// </summary>
        public static DependencyProperty MenuItemsProperty =
            DependencyProperty.Register("MenuItems", typeof(ContextMenuItem[]), typeof(SilverSuggestionHover), new PropertyMetadata(new ContextMenuItem[0], OnMenuItemsPropertyChanged));

        public ContextMenuItem[] MenuItems
        {
            get
            {
                return (ContextMenuItem[])GetValue(MenuItemsProperty);
            }
            set
            {
                SetValue(MenuItemsProperty, value);
            }
        }

        private static void OnMenuItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverSuggestionHover hover = d as SilverSuggestionHover;
            hover.UpdateMenuView();
        }

        /// <summary>
        /// Hides and disposes the current menu; a later MenuItems change or template application
        /// creates a new one.
        /// </summary>
        public void Close()
        {
            if (menu != null)
            {
                menu.Hide();
                menu.Dispose();
                menu = null;
            }
        }


        /// <summary>
        /// Needs both the holder and an item array. The old menu is hidden and detached before a
        /// new menu is built and shown in its place.
        /// </summary>
        private void UpdateMenuView()
        {
            if (menuHolder == null || MenuItems == null) return;

            if (menu != null)
            {
                menu.Hide();
                menuHolder.Child = null;
            }
            menu = new ContextMenuView(MenuItems);
            menu.HasTitle = false;
            // Rounds only the right-hand corners, and the menu stretches to fill the holder.
            menu.MenuCorners = Corners.UseTopRight | Corners.UseBottomRight;
            menu.Highlighted = true;
            menu.AutoCloseMenu = true;
            menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            menu.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            menuHolder.Child = menu;
            menu.Show();
        }

        /// <summary>
        /// Does nothing until the template has supplied the rich text box; after that, the current
        /// Description is loaded as HTML.
        /// </summary>
        private void UpdateDescription()
        {
            if (description == null) return;
            description.SetHtml(Description);
        }
    }
    #endregion
}
