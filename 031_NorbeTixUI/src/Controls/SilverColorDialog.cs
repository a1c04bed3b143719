/*
 * Hosts a colour-picking dialog whose template offers up to three tabs: solid colours, gradients
 * and theme brushes, each backed by its own panel. Callers set the Show* flags and DesignerColor,
 * possibly before the template exists. Each setter stores the value and pushes it to any part
 * already found, and OnApplyTemplate reapplies the stored values once the parts are looked up.
 * UpdateColorSelection picks the tab that opens from the colour's type, and the theme tab loads
 * its data on a background thread the first time it is selected. OK reads the colour back from the
 * selected tab's panel, and OK, Cancel and Clear raise DialogClosed, after which callers read
 * DialogResult and DesignerColor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using TorveNor.SL;
using TorveNor.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = "OKButton", Type = typeof(Button))]
	[TemplatePart(Name = "ColorPanel", Type = typeof(SilverColorPanel))]
	[TemplatePart(Name = "CancelButton", Type = typeof(Button))]
	[TemplatePart(Name = "ClearButton", Type = typeof(Button))]
	public class SilverColorDialog : ContentControl
	{
		#region Fields
		/// <summary>
		/// Theme data for the brushes tab; it stays null until a load succeeds, and a failed load
		/// leaves it null so the next selection of that tab tries again.
		/// </summary>
		private ThemeData themeData;
		private Button okButton;
		private Button cancelButton;
		private Button clearButton;
		private SilverColorPanel colorPanel;
		private SilverGradientPanel gradientsPanel;
		private BrushesPanel brushesPanel;
		private SilverTabControl tabControl;
		private TabItem tabColors;
		private TabItem tabGradients;
		private TabItem tabTheme;
		#endregion

		public SilverColorDialog()
		{
			ThemeManager.SetStyleKey(this, "SilverColorDialog");
		}

		#region DependencyProperties
		/// <summary>
		/// Set true while theme data loads on the background thread and set false once the load
		/// ends, whether or not it succeeded.
		/// </summary>
		public static readonly DependencyProperty IsWorkingProperty =
		   DependencyProperty.Register("IsWorking", typeof(bool), typeof(SilverColorDialog),
			   new PropertyMetadata(false, null));
		public bool IsWorking
		{
			get { return (bool)GetValue(IsWorkingProperty); }
			set { SetValue(IsWorkingProperty, value); }
		}

		/// <summary>
		/// Becomes true only after a load produced theme data and the brushes panel received its
		/// editor context; nothing here sets it back to false.
		/// </summary>
		public static readonly DependencyProperty ThemeDataInitializedProperty =
		   DependencyProperty.Register("ThemeDataInitialized", typeof(bool), typeof(SilverColorDialog),
			   new PropertyMetadata(false, null));

		public bool ThemeDataInitialized
		{
			get { return (bool)GetValue(ThemeDataInitializedProperty); }
			set { SetValue(ThemeDataInitializedProperty, value); }
		}

		/// <summary>
		/// Set by OnApplyTemplate to true exactly when one tab is visible, which is also when the
		/// tab headers are hidden.
		/// </summary>
		public static readonly DependencyProperty ShowPanelBorderProperty =
											DependencyProperty.Register("ShowPanelBorder", typeof(bool), typeof(SilverColorDialog),
												new PropertyMetadata(false, null));

		public bool ShowPanelBorder
		{
			get { return (bool)GetValue(ShowPanelBorderProperty); }
			set { SetValue(ShowPanelBorderProperty, value); }
		}
		#endregion

		#region Event DialogClosed
		public event RoutedEventHandler DialogClosed;
		#endregion

		#region ShowColors
		private bool showColors;

		/// <summary>
		/// Like the other Show* setters, this stores the flag and updates the panel and tab only if
		/// the template has been applied; otherwise OnApplyTemplate applies the stored value later.
		/// </summary>
		public bool ShowColors
		{
			get { return showColors; }
			set
			{
				showColors = value;
				if (colorPanel != null)
				{
					colorPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				}
				if (tabColors != null)
				{
					tabColors.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}
		#endregion

		#region ShowGradients
		private bool showGradients;

		public bool ShowGradients
		{
			get { return showGradients; }
			set
			{
				showGradients = value;
				if (gradientsPanel != null)
				{
					gradientsPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				}
				if (tabGradients != null)
				{
					tabGradients.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}
		#endregion

		#region ShowBrushes
		private bool showBrushes;

		/// <summary>
		/// Governs both the brushes panel and the tab item named tabTheme.
		/// </summary>
		public bool ShowBrushes
		{
			get { return showBrushes; }
			set
			{
				showBrushes = value;
				if (brushesPanel != null)
				{
					brushesPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				}
				if (tabTheme != null)
				{
					tabTheme.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}
		#endregion

		#region ShowRecentColorOption
		private bool showRecentColorOption;

		/// <summary>
		/// Forwarded to the colour panel's ShowRecentColors now, or when the template is applied.
		/// </summary>
		public bool ShowRecentColorOption
		{
			get { return showRecentColorOption; }
			set
			{
				showRecentColorOption = value;
				if (colorPanel != null)
				{
					colorPanel.ShowRecentColors = value;
				}
			}
		}
		#endregion

		#region ShowGradientsCopyButton
		private bool showGradientsCopyButton;

		public bool ShowGradientsCopyButton
		{
			get { return showGradientsCopyButton; }
			set
			{
				showGradientsCopyButton = value;
				if (gradientsPanel != null)
				{
					gradientsPanel.ShowCopyButton = value;
				}
			}
		}
		#endregion

		#region ShowClearButton
		private bool showClearButton;

		public bool ShowClearButton
		{
			get { return showClearButton; }
			set
			{
				showClearButton = value;
				if (clearButton != null) clearButton.Visibility = showClearButton ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		#endregion

		#region OnApplyTemplate
		/// <summary>
		/// Each button and the tab control has its handler detached from the previous part before
		/// the new part is looked up, so reapplying a template never leaves a handler on a
		/// discarded part or attaches one twice.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (okButton != null)
			{
				okButton.Click -= OnOkButtonClick;
			}
			okButton = GetTemplateChild("OKButton") as Button;
			if (okButton != null)
			{
				okButton.Click += OnOkButtonClick;
			}
			if (cancelButton != null)
			{
				cancelButton.Click -= OnCancelButtonClick;
			}
			cancelButton = GetTemplateChild("CancelButton") as Button;
			if (cancelButton != null)
			{
				cancelButton.Click += OnCancelButtonClick;
			}
			if (clearButton != null)
			{
				clearButton.Click -= OnClearButtonClick;
			}
			clearButton = GetTemplateChild("ClearButton") as Button;
			if (clearButton != null)
			{
				clearButton.Click += OnClearButtonClick;
				clearButton.Visibility = ShowClearButton ? Visibility.Visible : Visibility.Collapsed;
			}
			if (tabControl != null)
			{
				tabControl.SelectionChanged -= OnTabControlSelectionChanged;
			}
			tabControl = GetTemplateChild("tabControl") as SilverTabControl;
			if (tabControl != null)
			{
				tabControl.SelectionChanged += OnTabControlSelectionChanged;
			}
			// The tab items are looked up and shown or hidden from the stored flags before the
			// count below, because the count reads their Visibility.
			tabColors = GetTemplateChild("tabColors") as TabItem;
			tabColors.Visibility = ShowColors ? Visibility.Visible : Visibility.Collapsed;
			tabGradients = GetTemplateChild("tabGradients") as TabItem;
			tabGradients.Visibility = ShowGradients ? Visibility.Visible : Visibility.Collapsed;
			tabTheme = GetTemplateChild("tabTheme") as TabItem;
			tabTheme.Visibility = ShowBrushes ? Visibility.Visible : Visibility.Collapsed;

			// Example: with colours and gradients shown and brushes hidden the count is 2, so
			// headers show and the panel border is off; with one tab shown, headers hide and the
			// border is on.
			int visibleItemCount = tabControl.Items.Cast<object>().Count(item => ((FrameworkElement)item).Visibility == Visibility.Visible);
			tabControl.ShowTabHeader = visibleItemCount > 1;
			ShowPanelBorder = visibleItemCount == 1;
			// SelectedIndex is set to the count of visible tabs (at most the last tab), not to a tab position, so with
			// three tabs in the template and one visible it selects index 1; the tab actually
			// shown is then settled by UpdateColorSelection at the end of this method.
			tabControl.SelectedIndex = Math.Min(visibleItemCount, tabControl.Items.Count - 1);
			
			colorPanel = GetTemplateChild("ColorPanel") as SilverColorPanel;
			if (colorPanel != null)
			{
				colorPanel.Visibility = ShowColors ? Visibility.Visible : Visibility.Collapsed;
				colorPanel.ShowRecentColors = ShowRecentColorOption;
				// The colour and gradient panels receive the dialog's current DesignerColor so
				// they open on it.
				colorPanel.DesignerColor = designerColor;
			}
			gradientsPanel = GetTemplateChild("GradientsPanel") as SilverGradientPanel;

			if (gradientsPanel != null)
			{
				gradientsPanel.Visibility = ShowGradients ? Visibility.Visible : Visibility.Collapsed;
				gradientsPanel.ShowCopyButton = ShowGradientsCopyButton;
				gradientsPanel.DesignerColor = designerColor;				
			}

			brushesPanel = GetTemplateChild("brushesPanel") as BrushesPanel;
			if (brushesPanel != null)
			{
				brushesPanel.Visibility = ShowBrushes ? Visibility.Visible : Visibility.Collapsed;
			}

			// Runs last, once every part is known, so the tab matching the colour's type can be
			// selected.
			UpdateColorSelection();
		}

		/// <summary>
		/// Only a newly selected theme tab needs work; selections of the other tabs return without
		/// doing anything.
		/// </summary>
		private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 0) return;
			TabItem newSelectedTab = (TabItem)e.AddedItems[0];
			if (newSelectedTab == null) return;
			if (newSelectedTab == tabTheme)
			{
				if (themeData == null)
				{
					// The theme name is read on the calling thread and captured by the worker
					// delegate.
					string currentTheme = ThemeManager.Instance.CurrentTheme;
					IsWorking = true;
					SilverDispatcher.StartThread(delegate
					{
						try
						{
							// Any exception is shown in an error popup and leaves themeData null.
							themeData = ThemeUtils.CreateThemeDataFromDefinition(currentTheme);
						}
						catch (Exception ex)
						{
							themeData = null;
							SilverErrorPopup.ShowExeption(ex);
						}

						// The result is handed back through SilverDispatcher.Send, where the
						// editor context is attached and IsWorking is cleared.
						SilverDispatcher.Send(delegate
						{
							if (themeData != null)
							{
								ThemeEditorContext editorContext = new ThemeEditorContext(themeData, true);
								brushesPanel.SetEditorContext(editorContext);

								ThemeDataInitialized = true;
							}
							IsWorking = false;
						});
					});
				}
				// Runs on every selection of the theme tab, whether or not a load was started, so
				// the brushes panel gets the dialog's current colour.
				brushesPanel.DesignerColor = DesignerColor;
			}
		}
		#endregion

		#region DesignerColor
		DesignerColor designerColor = new DesignerColor();
		/// <summary>
		/// The getter can return null after Clear, since that handler writes the field directly;
		/// the setter instead turns null into a new DesignerColor and reselects the matching tab.
		/// </summary>
		public DesignerColor DesignerColor
		{
			get { return designerColor; }
			set
			{
				designerColor = value ?? new DesignerColor();
				UpdateColorSelection();
			}
		}
		#endregion

		#region OnOkButtonClick
		/// <summary>
		/// The colour is taken from the selected tab's panel before listeners run, so DialogClosed
		/// handlers read the picked value.
		/// </summary>
		void OnOkButtonClick(object sender, RoutedEventArgs e)
		{
			UpdateSelectedColor();
			// dialogResult changes only when at least one handler is attached to DialogClosed.
			if (DialogClosed != null)
			{
				dialogResult = true;
				DialogClosed(this, new RoutedEventArgs());
			}
		}

		void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			if (DialogClosed != null)
			{
				dialogResult = false;
				DialogClosed(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Writes null straight to the field, bypassing the property's null replacement, so after
		/// DialogClosed the caller sees DialogResult true and DesignerColor null.
		/// </summary>
		void OnClearButtonClick(object sender, RoutedEventArgs e)
		{
			designerColor = null;
			if (DialogClosed != null)
			{
				dialogResult = true;
				DialogClosed(this, new RoutedEventArgs());
			}
		}
		#endregion

		#region Dialog Result
		/// <summary>
		/// Stays false until OK, Cancel or Clear sets it.
		/// </summary>
		private bool dialogResult;
		public bool DialogResult
		{
			get { return dialogResult; }
		}
		#endregion

		#region UpdateColorSelection
		/// <summary>
		/// Selects the tab that matches designerColor.Type, if that tab is shown: SolidColor goes
		/// to colours, LinearGradient or RadialGradient to gradients, and Key to theme brushes.
		/// </summary>
		private void UpdateColorSelection()
		{
			bool color_selected = false;
			if (designerColor.Type == ThemeGradientType.SolidColor && ShowColors)
			{
				if (tabColors != null)
				{
					tabColors.IsSelected = color_selected = true;
				}
			}
			else if ((designerColor.Type == ThemeGradientType.LinearGradient || designerColor.Type == ThemeGradientType.RadialGradient) && ShowGradients)
			{
				if (tabGradients != null)
				{
					tabGradients.IsSelected = color_selected = true;
				}
			}
			else if (designerColor.Type == ThemeGradientType.Key && ShowBrushes)
			{
				if (tabTheme != null)
				{
					tabTheme.IsSelected = color_selected = true;
				}
			}

			// If no match was selected, each shown tab is selected in turn, so the last shown of
			// colours, gradients and brushes ends up selected; for example, a Key colour with
			// brushes hidden and the other two shown lands on gradients.
			if (tabColors != null && !color_selected && ShowColors)
			{
				tabColors.IsSelected = true;
			}
			if (tabGradients != null && !color_selected && ShowGradients)
			{
				tabGradients.IsSelected = true;
			}
			if (tabTheme != null && !color_selected && ShowBrushes)
			{
				tabTheme.IsSelected = true;
			}
		}
		#endregion

		#region UpdateSelectedColor
		/// <summary>
		/// Reads the colour from the panel of whichever tab is selected; when no tab is selected,
		/// designerColor keeps its value.
		/// </summary>
		private void UpdateSelectedColor()
		{
			if (tabColors != null && tabColors.IsSelected)
			{
				designerColor = colorPanel.DesignerColor;
			}
			else if (tabGradients != null && tabGradients.IsSelected)
			{
				designerColor = gradientsPanel.DesignerColor;
			}
			else if (tabTheme != null && tabTheme.IsSelected)
			{
				// When the brushes editor has no theme brush, LastDesignerColor is assigned
				// through the property, which replaces null with a new colour and reruns
				// UpdateColorSelection; otherwise the panel's colour goes straight into the field.
				if(brushesPanel.propertiesEditor.ThemeBrush == null)
				{
					DesignerColor = brushesPanel.LastDesignerColor;
				}
				else
				{
					designerColor = brushesPanel.DesignerColor;
				}
			}
		}
		#endregion
	}
}
