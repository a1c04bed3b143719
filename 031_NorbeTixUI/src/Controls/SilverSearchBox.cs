/*
 * Combines a templated text box and two buttons into a search field. Typing copies the text into
 * SearchText and raises TextChanged; with SearchOnTimer on, each change also restarts a one-shot
 * timer that later runs a search through the dispatcher. Enter or the search button run a search
 * at once. Escape or the clear button empty the box and raise Clear, and when Clear has no
 * handlers an empty search is raised instead. A search on non-empty text swaps the search button
 * for the clear button. Focus moving among the three parts drives the Focused and Unfocused visual
 * states. OnApplyTemplate must have run before any search or clear, because those paths use the
 * parts directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TorveNor.SL;
using System.Threading;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// A search box control with search and clear buttons.
    /// </summary>
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = ElementSearchButton, Type = typeof(Button))]
    [TemplatePart(Name = ElementClearButton, Type = typeof(Button))]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    public class SilverSearchBox : Control
    {
        #region Constants

        private const string ElementTextBox = "TextBoxElement";
        private const string ElementSearchButton = "SearchButtonElement";
        private const string ElementClearButton = "ClearButtonElement";

        #endregion Constants

        #region Private members

        private Button searchButton;
        private Button clearButton;
        private TextBox textBox;
        private string lastVisualState;

        /// <summary>
        /// Count of text-change notices still to swallow. OnClear adds one for each non-empty box
        /// it empties.
        /// </summary>
        private int ignoreTextChanged = 0;
        #endregion Private members

        #region Events

        /// <summary>
        /// In this class, Data is the text box's text at the moment of the change.
        /// </summary>
        public class TextItemChangedEventArgs : EventArgs
        {
            public TextItemChangedEventArgs(object data)
            {
                this.Data = data;
            }

            /// <summary>
            /// The data associated with the search
            /// </summary>
            public object Data { get; private set; }
        }

        /// <summary>
        /// Holds the text a search was run with. It is empty for the search raised after a clear
        /// when Clear has no handlers.
        /// </summary>
        public class SearchEventArgs : EventArgs
        {
            private string text;
            public SearchEventArgs(string searchText)
            {
                this.text = searchText;
            }

            public string SearchText { get { return this.text; } } 
        }

        /// <summary>
        /// TextChanged event, use this to capture the value in the text field and perform type ahead searches.
        /// </summary>
        public event EventHandler<TextItemChangedEventArgs> TextChanged;
        /// <summary>
        /// Raised with the current text on Enter, a search-button click or timer expiry, and with
        /// empty text after a clear when Clear has no handlers.
        /// </summary>
        public event EventHandler<SearchEventArgs> Search;
        /// <summary>
        /// Raised after both the box and SearchText have been emptied.
        /// </summary>
        public event EventHandler<EventArgs> Clear;
           
        #endregion Events

        #region DependencyProperties

        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(SilverSearchBox), null);

        public static readonly DependencyProperty FocusedShadowColorProperty = 
            DependencyProperty.Register("FocusedShadowColor", typeof(Color), typeof(SilverSearchBox), null);

        public static readonly DependencyProperty FocusedBorderBrushProperty =
            DependencyProperty.Register("FocusedBorderBrush", typeof(Brush), typeof(SilverSearchBox), null);

        /// <summary>
        /// When true, Enter is left to other handlers instead of running a search.
        /// </summary>
        public static readonly DependencyProperty IgnoreEnterKeyProperty =
            DependencyProperty.Register("IgnoreEnterKey", typeof(bool), typeof(SilverSearchBox), new PropertyMetadata(false));

        #endregion DependencyProperties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SilverSearchBox"/> class.
        /// </summary>
        public SilverSearchBox()
        {
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this, "SilverSearchBox");
        }
        #endregion Constructor

        /// <summary>
        /// Performs internal work around the TextChanged event prior to raising the public TextChanged event.
        /// </summary>
        protected virtual void OnTextChanged(object dataContext)
        {
            // Each OnClear that empties a non-empty box adds one to the counter, so the TextChanged it causes by setting the
            // box text is swallowed without raising events or restarting the timer.
            if (this.ignoreTextChanged > 0)
            {
                ignoreTextChanged--;
            }
            else
            {
                TextChanged.RaiseEvent(this, new TextItemChangedEventArgs(dataContext));
                if (this.SearchOnTimer)
                {
                    // The timer is created once with both times infinite, so it sits idle. Each
                    // Change then schedules a single firing after searchTimerDuration ms with no
                    // repeat. Example: with a duration of 1000 and keys at 0, 300 and 600 ms, one
                    // search runs at about 1600 ms with the full text.
                    if (this.searchTimer == null) this.searchTimer = new Timer(SearchTimerCallback, this, Timeout.Infinite, Timeout.Infinite);
                    this.searchTimer.Change(this.searchTimerDuration, Timeout.Infinite);
                }
            }
        }

        protected virtual void OnSearch(string searchText)
        {
            // Cancels any pending timed search, so an explicit search is not followed by a second
            // timed one.
            if (this.searchTimer != null) this.searchTimer.Change(Timeout.Infinite, Timeout.Infinite);
            this.Search.RaiseEvent(this, new SearchEventArgs(searchText));

            // Non-empty text leaves the clear button showing; empty text brings the search button
            // back.
            if(!string.IsNullOrEmpty(searchText))
                ShowClearButton();
            else
                ShowSearchButton();  
        }

        /// <summary>
        /// Public way to run the same clear path as the clear button.
        /// </summary>
        public void ClearSearchText()
        {
            this.OnClear();
        }

        protected virtual void OnClear()
        {
            // We turn off text changed
            if (!string.IsNullOrEmpty(this.textBox.Text)) this.ignoreTextChanged++;

            // The text must be cleared first, so the client can do the do. 
            this.textBox.Text = this.SearchText = string.Empty;

            this.Clear.RaiseEvent(this, EventArgs.Empty);
            // When nothing handles Clear, an empty search runs instead. Either way the search
            // button is shown afterwards.
            if (this.Clear == null) this.OnSearch(this.SearchText);

            ShowSearchButton();
        }

        /// <summary>
        /// The text to filter on.
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public Color FocusedShadowColor
        {
            get { return (Color)GetValue(FocusedShadowColorProperty); }
            set { SetValue(FocusedShadowColorProperty, value); }
        }

        public Brush FocusedBorderBrush
        {
            get { return (Brush)GetValue(FocusedBorderBrushProperty); }
            set { SetValue(FocusedBorderBrushProperty, value); }
        }

        public bool IgnoreEnterKey
        {
            get { return (bool)GetValue(IgnoreEnterKeyProperty); }
            set { SetValue(IgnoreEnterKeyProperty, value); }
        }

        /// <summary>
        /// Read only when the text changes, so turning it off does not cancel a timer that is
        /// already running.
        /// </summary>
        private bool searchOnTimer = false;
        public bool SearchOnTimer
        {
            get { return this.searchOnTimer; }
            set { this.searchOnTimer = value; }
        }

        /// <summary>
        /// Delay in milliseconds from the last text change to the timed search. It is read each
        /// time the timer is restarted.
        /// </summary>
        private int searchTimerDuration = 1000;
        public int SearchTimerDuration
        {
            get { return this.searchTimerDuration; }
            set { this.searchTimerDuration = value; }
        }

        private Timer searchTimer = null;

        /// <summary>
        /// Runs on a thread-pool thread, so it passes InvokeTimedSearch to SilverDispatcher.Send
        /// instead of touching the text box here. The instance arrives as the timer's state object.
        /// </summary>
        private static void SearchTimerCallback(object state)
        {
            SilverSearchBox searchBox = state as SilverSearchBox;
            if (searchBox != null) SilverDispatcher.Send(searchBox.InvokeTimedSearch);
        }

        private void InvokeTimedSearch()
        {
            // Takes the text at firing time, not the text from the keystroke that started the
            // timer.
            this.SearchText = this.textBox.Text;
            this.OnSearch(this.SearchText);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed from the previous parts before the new ones are fetched. This
            // way a second template neither leaves the old parts wired nor subscribes twice.
            if (searchButton != null)
            {
                searchButton.Click -= new RoutedEventHandler(this.OnSearchButtonClick);
                searchButton.GotFocus -= OnFocusedControlChanged;
                searchButton.LostFocus -= OnFocusedControlChanged;
            }

            // A direct cast: a missing part gives null and is skipped, while a part of another
            // type throws.
            searchButton = (Button)GetTemplateChild(ElementSearchButton);
            if (searchButton != null)
            {
                searchButton.Click += new RoutedEventHandler(this.OnSearchButtonClick);
                searchButton.GotFocus += OnFocusedControlChanged;
                searchButton.LostFocus += OnFocusedControlChanged;
            }

            if (textBox != null)
            {
                textBox.TextChanged -= new TextChangedEventHandler(this.OnTextBoxTextChanged);
                textBox.GotFocus -= OnFocusedControlChanged;
                textBox.LostFocus -= OnFocusedControlChanged;
            }

            textBox = (TextBox)GetTemplateChild(ElementTextBox);
            if (textBox != null)
            {
                textBox.TextChanged += new TextChangedEventHandler(this.OnTextBoxTextChanged);
                textBox.GotFocus += OnFocusedControlChanged;
                textBox.LostFocus += OnFocusedControlChanged;
            }

            if (clearButton != null)
            {
                clearButton.Click -= new RoutedEventHandler(this.OnClearButtonClick);
                clearButton.GotFocus -= OnFocusedControlChanged;
                clearButton.LostFocus -= OnFocusedControlChanged;
            }

            clearButton = (Button)GetTemplateChild(ElementClearButton);
            if (clearButton != null)
            {
                clearButton.Click += new RoutedEventHandler(this.OnClearButtonClick);
                clearButton.GotFocus += OnFocusedControlChanged;
                clearButton.LostFocus += OnFocusedControlChanged;
            }
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            this.SearchText = textBox.Text;
            this.OnTextChanged(textBox.Text);
        }

        private void OnFocusedControlChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateControlState();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Enter and Escape act only when no earlier handler has already marked the key
            // handled.
            if (!e.Handled)
            {
                if (e.Key == Key.Enter && !IgnoreEnterKey)
                {
                    this.SearchText = textBox.Text;
                    this.OnSearch(this.SearchText);
                    e.Handled = true;
                    return;
                }
                // On blank or whitespace-only text, Escape does nothing and falls through.
                // Otherwise SearchText takes the text first and OnClear then empties it.
                if (e.Key == Key.Escape && !string.IsNullOrWhiteSpace(textBox.Text))
                {
                    SearchText = textBox.Text;
                    this.OnClear();
                    e.Handled = true;
                    return;
                }
            }

            // Any key not consumed above, including already handled ones, brings the search button
            // back, so editing after a search hides the clear button.
            this.ShowSearchButton();
        }

        private void OnSearchButtonClick(object sender, RoutedEventArgs e)
        {
            this.SearchText = textBox.Text;
            this.OnSearch(this.SearchText);
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            this.OnClear();
        }

        private void UpdateControlState()
        {
            // Update VisualState
            string visualState = HasFocus() ? "Focused" : "Unfocused";
            // Remembers the last state, so repeated focus moves within the control do not replay
            // the transition.
            if (lastVisualState != visualState)
            {
                lastVisualState = visualState;
                VisualStateManager.GoToState(this, lastVisualState, true);
            }
        }

        private bool HasFocus()
        {
            // Reads the current focused element on each GotFocus and LostFocus of the three parts,
            // so focus moving between them still counts as focused.
            object focusedElement = Keyboard.FocusedElement;
            if (focusedElement == textBox || focusedElement == searchButton || focusedElement == clearButton)
                return true;

            return false;
        }

        /// <summary>
        /// Exactly one of the two buttons is visible at a time. Both parts must exist, because they
        /// are used here without a null check.
        /// </summary>
        private void ShowSearchButton()
        {
            searchButton.Visibility = Visibility.Visible;
            clearButton.Visibility = Visibility.Collapsed;
        }

        private void ShowClearButton()
        {
            clearButton.Visibility = Visibility.Visible;
            searchButton.Visibility = Visibility.Collapsed;
        }
    }
}
