/*
 * A pop-up filter editor for a grid column. Its template supplies a text box and clear and filter
 * buttons, which the control wires up each time the template is applied. Enter or the filter
 * button commits non-empty text into FilterText and sets DialogResult true. Escape or the clear
 * button sets DialogResult false. Each of these outcomes ends by raising DialogClosed, so the host
 * handles that event and reads DialogResult and FilterText.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.DataGrid
{
	[TemplatePart(Name = SilverDataGridColumnFilter.TextFilterPartName, Type = typeof(TextBox))]
	[TemplatePart(Name = SilverDataGridColumnFilter.ButtonClearPartName, Type = typeof(Button))]
	[TemplatePart(Name = SilverDataGridColumnFilter.ButtonFilterPartName, Type = typeof(Button))]
	public class SilverDataGridColumnFilter : ContentControl
	{
		/// <summary>
		/// The template must name its elements exactly so for GetTemplateChild to find them;
		/// otherwise the matching field stays null.
		/// </summary>
		private const string TextFilterPartName = "PART_TextFilter";
		private const string ButtonClearPartName = "PART_ButtonClear";
		private const string ButtonFilterPartName = "PART_ButtonFilter";
	
		private TextBox filterTextBox;
		private Button clearButton;
		private Button filterButton;
		private string filterText;

		/// <summary>
		/// Raised by Close after DialogResult has been set, so handlers can read the outcome.
		/// </summary>
		public event RoutedEventHandler DialogClosed;

		public SilverDataGridColumnFilter()
		{
			ThemeManager.SetStyleKey(this, "SilverDataGridColumnFilter");
			this.Loaded += OnLoaded;
		}

		public string FilterText 
		{ 
			get { return filterText; }
			// Pushes the text into the box once the template exists and recomputes IsFilterActive,
			// so "abc" makes it true and null or "" makes it false.
			set 
			{
				filterText = value;
				if (filterTextBox != null)
					filterTextBox.Text = filterText ?? string.Empty;
				IsFilterActive = !string.IsNullOrEmpty(filterText);
			}
		}

		private bool isFilterActive;
		public bool IsFilterActive
		{
			get { return isFilterActive; }
			set { isFilterActive = value; }
		}

		private bool? isDialogResult;
		public bool? DialogResult
		{
			get { return isDialogResult; }
			set { isDialogResult = value; }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaching from the previous template's parts first means re-templating leaves no
			// handler on elements that are no longer shown.
			if (filterTextBox != null)
			{
				filterTextBox.ClearValue(TextBox.TextProperty);
				filterTextBox.TextChanged -= OnfilterTextBoxChanged;
				filterTextBox.KeyUp -= OnFilterTextBoxKeyUp;
			}

			filterTextBox = GetTemplateChild(TextFilterPartName) as TextBox;
			if (filterTextBox != null)
			{
				// Seeds the new box from FilterText, because text set before the template existed
				// had nowhere to go.
				filterTextBox.Text = FilterText ?? string.Empty;
				filterTextBox.TextChanged += OnfilterTextBoxChanged;
				filterTextBox.KeyUp += OnFilterTextBoxKeyUp;
			}

			if (clearButton != null)
				clearButton.Click -= OnClearButtonClick;
			clearButton = GetTemplateChild(ButtonClearPartName) as Button;
			if (clearButton != null)
				clearButton.Click += OnClearButtonClick;

			if (filterButton != null)
				filterButton.Click -= OnFilterButtonClick;
			filterButton = GetTemplateChild(ButtonFilterPartName) as Button;
			if (filterButton != null)
				filterButton.Click += OnFilterButtonClick;

			// Brings the button states in line with the freshly loaded text.
			UpdateControls();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing makes the focus grab happen only on the first load, not on every later
			// reload.
			this.Loaded -= OnLoaded;

			this.filterTextBox.Focus();
		}

		private void OnClearButtonClick(object sender, RoutedEventArgs e)
		{
			ClearFilter();
		}

		private void OnFilterButtonClick(object sender, RoutedEventArgs e)
		{
			SetFilter();
		}

		private void OnfilterTextBoxChanged(object sender, TextChangedEventArgs e)
		{
			UpdateControls();
		}

		private void OnFilterTextBoxKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				// Marked handled so the key does not also reach parent elements.
				e.Handled = true;
				SetFilter();
			}
			else if (e.Key == Key.Escape)
			{
				e.Handled = true;
				DialogResult = false;
				Close();
			}
		}

		/// <summary>
		/// The filter button is enabled only while the box holds text. The clear button follows
		/// IsFilterActive, meaning a committed filter, not the current box text.
		/// </summary>
		private void UpdateControls()
		{
			this.filterButton.IsEnabled = !string.IsNullOrEmpty(this.filterTextBox.Text);
			this.clearButton.IsEnabled = IsFilterActive;
		}

		private void SetFilter()
		{
			// Empty text is ignored: the dialog stays open and FilterText is unchanged.
			if (!string.IsNullOrEmpty(this.filterTextBox.Text))
			{
				FilterText = this.filterTextBox.Text;
				DialogResult = true;
				Close();
			}
		}

		/// <summary>
		/// Leaves FilterText untouched and gives the same DialogResult as Escape, so the
		/// DialogClosed handler decides what clearing means.
		/// </summary>
		private void ClearFilter()
		{
			DialogResult = false;
			Close();
		}

		private void Close()
		{
			if (DialogClosed != null)
				DialogClosed(this, new RoutedEventArgs());
		}
	}
}
