/*
 * Shows and edits a theme font's properties through a live text preview and a grid of editors
 * built in code. Assigning ThemeFont drives everything: UpdateForeground picks the designer color
 * from the label's Foreground resource name, UpdatePreview restyles the preview, and
 * FillThemeFontProperties rebuilds the editor rows. Each editor's change handler writes straight
 * back into the font object and calls UpdatePreview, so the model and the preview change together.
 * EditorContext should be assigned before ThemeFont, because the foreground lookup and the color
 * picker read it only while the font is being set.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
	public partial class FontPropertiesEditor
	{
		/// <summary>
		/// Context used to resolve brush resource names and designer colors; it may be null, in
		/// which case black is used as the foreground and colors are shown unresolved.
		/// </summary>
		ThemeEditorContext editorContext;
		/// <summary>
		/// Font being edited; the editor controls' handlers write into this object directly rather
		/// than into a copy.
		/// </summary>
		ThemeFont themeFont;
		/// <summary>
		/// Current foreground color for label fonts, shared by the preview and the color picker
		/// row.
		/// </summary>
		DesignerColor designerColor;
		public FontPropertiesEditor()
		{
			InitializeComponent();
		}

		public ThemeEditorContext EditorContext
		{
			get
			{
				return editorContext;
			}
			set
			{
				editorContext = value;
			}
		}

		/// <summary>
		/// Setting this runs three steps in a fixed order. UpdatePreview reads DesignerColor, so
		/// UpdateForeground must run first. The rows are then cleared and rebuilt for the new font,
		/// even when the new value is null.
		/// </summary>
		public ThemeFont ThemeFont
		{
			get
			{
				return themeFont;
			}

			set
			{
				themeFont = value;
				UpdateForeground(value);
				UpdatePreview();
				FillThemeFontProperties();
			}
		}

		internal DesignerColor DesignerColor
		{
			get
			{
				return designerColor;
			}
			private set
			{
				designerColor = value;
			}
		}

		/// <summary>
		/// Resolves a designer color only for ThemeLabel fonts, by passing the label's Foreground
		/// string to the context as a resource name. Non-label fonts, a missing context, or a
		/// lookup that returns null all fall back to plain black.
		/// </summary>
		private void UpdateForeground(ThemeFont themeFont)
		{
			var designerColor = (DesignerColor)null;
			if (EditorContext!= null && themeFont is ThemeLabel)
			{
				designerColor = EditorContext.GetDesignerColorByResourceName(((ThemeLabel)themeFont).Foreground);
			}
			if (designerColor == null)
				designerColor = DesignerColorUtilities.ConvertToDesignerColor(System.Windows.Media.Colors.Black);

			this.DesignerColor = designerColor;
		}

		/// <summary>
		/// Writes a brush back to the label only when the chosen color is a resource key, in the
		/// form of a StaticResource markup string; a key named Accent becomes "{StaticResource
		/// Accent}". Colors of any other type leave Foreground as it was, so the label keeps its
		/// previous value.
		/// </summary>
		private void UpdateFontForeground(DesignerColor designerColor)
		{
			if (designerColor.Type == ThemeGradientType.Key)
			{
				((ThemeLabel)themeFont).Foreground = string.Format("{{StaticResource {0}}}" , designerColor.ThemeBrushKey);
			}
		}

		/// <summary>
		/// The background is set before the null check so it is still refreshed when no font is
		/// assigned. The foreground is reset to black first: non-label fonts return early and keep
		/// black, while labels end by taking the brush built from the resolved color.
		/// </summary>
		private void UpdatePreview()
		{
			var backgroundDesignerColor = this.EditorContext != null
				? this.EditorContext.ResolveColors(this.DesignerColor)
				: this.DesignerColor;

			textPreview.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
			// Passes the resolved foreground color to GetContrast with a transparent brush as the
			// second argument, so the preview background is derived from the text color.
			previewBackground.Background = DesignerColorUtilities.GetContrast(backgroundDesignerColor, new SolidColorBrush(System.Windows.Media.Colors.Transparent));
			if (themeFont == null)
				return;
			textPreview.FontFamily = new System.Windows.Media.FontFamily(themeFont.FontName);
			textPreview.FontSize = themeFont.Size;
			textPreview.FontStyle = themeFont.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
			textPreview.FontWeight = themeFont.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
			// FontStretch is changed only when the font names one; with a null Stretch the preview
			// keeps whatever stretch it showed before.
			if (themeFont.Stretch != null)
				textPreview.FontStretch = GetFontStretch(themeFont);

			if (!(themeFont is ThemeLabel))
				return;
			var themeLabel = (ThemeLabel)themeFont;
			if(themeLabel != null)
			{
				textPreview.TextDecorations = themeLabel.Underlined ? System.Windows.TextDecorations.Underline : null;
				// These strings are parsed case-sensitively as enum member names, as the false
				// argument sets. A null value or one that is not a member name makes Enum.Parse
				// throw.
				textPreview.TextWrapping = (TextWrapping)Enum.Parse(typeof(TextWrapping), themeLabel.TextWrapping, false);
				textPreview.TextAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), themeLabel.TextAlignment, false);
				textPreview.TextTrimming = (TextTrimming)Enum.Parse(typeof(TextTrimming), themeLabel.TextTrimming, false);
			}
			textPreview.Foreground = ColorUtilities.GetBrush(backgroundDesignerColor);
		}

		/// <summary>
		/// Builds one 24-pixel grid row for each property, with the caption in column 0 and the
		/// editor in column 1. The row index is always Count - 1, which is the row just added, so
		/// the rows appear in the order they are written here. The first five rows apply to every
		/// font. Label fonts get five more rows: foreground, underline, wrapping, alignment and
		/// trimming.
		/// </summary>
		private void FillThemeFontProperties()
		{
			
			// Clearing rows and children first is what lets each ThemeFont assignment rebuild the
			// editors without stacking duplicate rows from the previous font.
			propertiesHost.RowDefinitions.Clear();
			propertiesHost.Children.Clear();
			if (this.themeFont == null)
				return;

			// Setup Properties View
			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock fontsTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(fontsTextBlock, "EditorTextLabel");
			fontsTextBlock.Text = "Font: ";
			fontsTextBlock.SetValue(Grid.ColumnProperty, 0);
			fontsTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			fontsTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			fontsTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(fontsTextBlock);

			ComboBox comboFont = new ComboBox();
			ThemeManager.SetStyleKey(comboFont, "FontComboBox");

			comboFont.ItemsSource = new string[]{ 
												"Arial",
												"Arial Black",
												"Comic Sans MS",
												"Courier New",
												"Georgia",
												"Lucida Grande",
												"Times New Roman",
												"Trebuchet MS",
												"Verdana"
											};
			comboFont.SetValue(Grid.ColumnProperty, 1);
			comboFont.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			comboFont.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			// The binding has no Path, so the selected item is simply the FontName value captured
			// here. Any later change reaches the model only through the SelectionChanged handler
			// below.
			comboFont.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Source = themeFont.FontName });
			// The handler reads the themeFont field when the event fires, not the value the field
			// held when this row was built.
			comboFont.SelectionChanged += (s, args) =>
			{
				themeFont.FontName = (string)comboFont.SelectedItem;
				UpdatePreview();
			};
			propertiesHost.Children.Add(comboFont);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock sizeTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(sizeTextBlock, "EditorTextLabel");
			sizeTextBlock.Text = "Size: ";
			sizeTextBlock.SetValue(Grid.ColumnProperty, 0);
			sizeTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			sizeTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			sizeTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(sizeTextBlock);

			ComboBox comboSize = new ComboBox();
			ThemeManager.SetStyleKey(comboSize, "ComboBox");

			// Items are boxed ints, and the handler below casts SelectedItem back with (int).
			comboSize.ItemsSource = new int[] { 8 , 9 , 10 , 11, 12, 14, 16 , 18, 20, 22, 24, 26,28,36,48,72};
			comboSize.SetValue(Grid.ColumnProperty, 1);
			comboSize.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			comboSize.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			comboSize.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Source = themeFont.Size });
			comboSize.SelectionChanged += (s, args) =>
			{
				themeFont.Size = (int)comboSize.SelectedItem;
				UpdatePreview();
			};
			propertiesHost.Children.Add(comboSize);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock boldTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(boldTextBlock, "EditorTextLabel");
			boldTextBlock.Text = "Bold: ";
			boldTextBlock.SetValue(Grid.ColumnProperty, 0);
			boldTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			boldTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			boldTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(boldTextBlock);

			CheckBox chkBold = new CheckBox();
			ThemeManager.SetStyleKey(chkBold, "CheckBox");
			chkBold.SetValue(Grid.ColumnProperty, 1);
			chkBold.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			chkBold.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			chkBold.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Source = themeFont.Bold });
			// Checked and Unchecked share the same body. IsChecked == true turns an indeterminate
			// (null) state into false.
			chkBold.Checked += (s, args) => { themeFont.Bold = chkBold.IsChecked == true; UpdatePreview(); };
			chkBold.Unchecked += (s, args) => { themeFont.Bold = chkBold.IsChecked == true; UpdatePreview(); };			
			propertiesHost.Children.Add(chkBold);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock italicTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(italicTextBlock, "EditorTextLabel");
			italicTextBlock.Text = "Italic: ";
			italicTextBlock.SetValue(Grid.ColumnProperty, 0);
			italicTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			italicTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			italicTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(italicTextBlock);

			CheckBox chkItalic = new CheckBox();
			ThemeManager.SetStyleKey(chkItalic, "CheckBox");
			chkItalic.SetValue(Grid.ColumnProperty, 1);
			chkItalic.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			chkItalic.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Source = themeFont.Italic });
			chkItalic.Checked += (s, args) => { themeFont.Italic = chkItalic.IsChecked == true; UpdatePreview(); };
			chkItalic.Unchecked += (s, args) => { themeFont.Italic = chkItalic.IsChecked == true; UpdatePreview(); };
			chkItalic.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			propertiesHost.Children.Add(chkItalic);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock stretchTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(stretchTextBlock, "EditorTextLabel");
			stretchTextBlock.Text = "Stretch: ";
			stretchTextBlock.SetValue(Grid.ColumnProperty, 0);
			stretchTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			stretchTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			stretchTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(stretchTextBlock);

			ComboBox comboStretch = new ComboBox();
			ThemeManager.SetStyleKey(comboStretch, "ComboBox");

			// Each name here matches a public static property of FontStretches, which is what
			// GetFontStretch looks up by reflection.
			comboStretch.ItemsSource = new string[] { 
				"UltraCondensed",
				"ExtraCondensed",
				"Condensed",
				"SemiCondensed",
				"Normal",
				"SemiExpanded",
				"ExtraExpanded",
				"UltraExpanded" };
			comboStretch.SetValue(Grid.ColumnProperty, 1);
			comboStretch.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			comboStretch.SetBinding(ComboBox.SelectedItemProperty, new Binding(){ Source = themeFont.Stretch});
			comboStretch.SelectionChanged += (s, args) =>
			{
				themeFont.Stretch = (string)comboStretch.SelectedItem;
				UpdatePreview();
			};
			comboStretch.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			propertiesHost.Children.Add(comboStretch);

			// Only Labels have Foreground colors.
			if (!(themeFont is ThemeLabel))
				return;
			// Handlers in the label-only rows write through this local, which is captured when the
			// rows are built.
			var themeLabel = (ThemeLabel)themeFont;
			if (themeLabel == null)
				return;

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock colorTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(colorTextBlock, "EditorTextLabel");
			colorTextBlock.Text = "Foreground: ";
			colorTextBlock.SetValue(Grid.ColumnProperty, 0);
			colorTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			colorTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			colorTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(colorTextBlock);

			// The picker is limited to brush picking, so colors chosen here are usually resource
			// keys, the one type UpdateFontForeground writes back. It gets the context as it
			// stands now; changing EditorContext later does not reach this picker.
			var colorPicker = new SilverColorPicker() { PickColor = false, PickGradient = false , PickBrush = true, EditorContext = this.EditorContext};
			colorPicker.SetValue(Grid.ColumnProperty, 1);
			colorPicker.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			colorPicker.SetBinding(SilverColorPicker.DesignerColorProperty, new Binding() { Source = this.DesignerColor });
			// Order matters: DesignerColor is stored first, because both the write-back and the
			// preview read it rather than the picker.
			colorPicker.SelectedColorChanged += (s, args) =>
				{
					this.DesignerColor = colorPicker.DesignerColor;
					UpdateFontForeground(this.DesignerColor);
					UpdatePreview();
				};
			colorPicker.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			propertiesHost.Children.Add(colorPicker);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock underlinedTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(underlinedTextBlock, "EditorTextLabel");
			underlinedTextBlock.Text = "Undelined: ";
			underlinedTextBlock.SetValue(Grid.ColumnProperty, 0);
			underlinedTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			underlinedTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			underlinedTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(underlinedTextBlock);

			CheckBox chkUnderlined = new CheckBox();
			ThemeManager.SetStyleKey(chkUnderlined, "CheckBox");
			chkUnderlined.SetValue(Grid.ColumnProperty, 1);
			chkUnderlined.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			chkUnderlined.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			chkUnderlined.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Source = themeLabel.Underlined });
			// As with bold and italic, both events set Underlined from IsChecked == true, and
			// UpdatePreview then switches the preview between the Underline decoration and none.
			chkUnderlined.Checked += (s, args) => { themeLabel.Underlined = chkUnderlined.IsChecked == true; UpdatePreview(); };
			chkUnderlined.Unchecked += (s, args) => { themeLabel.Underlined = chkUnderlined.IsChecked == true; UpdatePreview(); };
			propertiesHost.Children.Add(chkUnderlined);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock textWrappingTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(textWrappingTextBlock, "EditorTextLabel");
			textWrappingTextBlock.Text = "Wrapping: ";
			textWrappingTextBlock.SetValue(Grid.ColumnProperty, 0);
			textWrappingTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			textWrappingTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			textWrappingTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(textWrappingTextBlock);

			ComboBox comboTextWrapping = new ComboBox();
			ThemeManager.SetStyleKey(comboTextWrapping, "ComboBox");

			// Only these two names are offered; the preview parses them as TextWrapping members.
			comboTextWrapping.ItemsSource = new string[] { "NoWrap",
				 "Wrap" };
			comboTextWrapping.SetValue(Grid.ColumnProperty, 1);
			comboTextWrapping.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			comboTextWrapping.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			comboTextWrapping.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Source = themeLabel.TextWrapping });
			comboTextWrapping.SelectionChanged += (s, args) =>
			{
				themeLabel.TextWrapping = (string)comboTextWrapping.SelectedItem;
				UpdatePreview();
			};
			propertiesHost.Children.Add(comboTextWrapping);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock textAlignmentTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(textAlignmentTextBlock, "EditorTextLabel");
			textAlignmentTextBlock.Text = "Alignment: ";
			textAlignmentTextBlock.SetValue(Grid.ColumnProperty, 0);
			textAlignmentTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			textAlignmentTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			textAlignmentTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(textAlignmentTextBlock);

			ComboBox comboTextAlignment = new ComboBox();
			ThemeManager.SetStyleKey(comboTextAlignment, "ComboBox");

			// These names are parsed as TextAlignment members by UpdatePreview, so a value outside
			// the enum would throw there.
			comboTextAlignment.ItemsSource = new string[] { 
				"Left",
				"Center",
				"Right" };
			comboTextAlignment.SetValue(Grid.ColumnProperty, 1);
			comboTextAlignment.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			comboTextAlignment.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			comboTextAlignment.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Source = themeLabel.TextAlignment });
			comboTextAlignment.SelectionChanged += (s, args) =>
			{
				themeLabel.TextAlignment = (string)comboTextAlignment.SelectedItem;
				UpdatePreview();
			};
			propertiesHost.Children.Add(comboTextAlignment);

			propertiesHost.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24) });
			TextBlock textTrimmingTextBlock = new TextBlock();
			ThemeManager.SetStyleKey(textTrimmingTextBlock, "EditorTextLabel");
			textTrimmingTextBlock.Text = "Trimming: ";
			textTrimmingTextBlock.SetValue(Grid.ColumnProperty, 0);
			textTrimmingTextBlock.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			textTrimmingTextBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			textTrimmingTextBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			propertiesHost.Children.Add(textTrimmingTextBlock);

			ComboBox comboTextTrimming = new ComboBox();
			ThemeManager.SetStyleKey(comboTextTrimming, "ComboBox");

			// Offered trimming values; each is parsed as a TextTrimming member by UpdatePreview.
			comboTextTrimming.ItemsSource = new string[] {
				 "None" ,
				 "WordEllipsis" };
			comboTextTrimming.SetValue(Grid.ColumnProperty, 1);
			comboTextTrimming.SetValue(Grid.RowProperty, propertiesHost.RowDefinitions.Count - 1);
			comboTextTrimming.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			comboTextTrimming.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Source = themeLabel.TextTrimming });
			comboTextTrimming.SelectionChanged += (s, args) =>
			{
				themeLabel.TextTrimming = (string)comboTextTrimming.SelectedItem;
				UpdatePreview();
			};
			propertiesHost.Children.Add(comboTextTrimming);
		}

		/// <summary>
		/// Looks up the public static property of FontStretches whose name equals the font's
		/// Stretch string and reads its value; "Condensed", for example, yields
		/// FontStretches.Condensed. The lookup is case-sensitive. A name with no matching property
		/// makes GetProperty return null, so the GetValue call throws.
		/// </summary>
		private static FontStretch GetFontStretch(ThemeFont themeFont)
		{
			var result = (FontStretch) typeof (FontStretches).GetProperty(themeFont.Stretch, BindingFlags.Public | BindingFlags.Static).GetValue(null, new object[0]);
			return result;
		}
	}
}
