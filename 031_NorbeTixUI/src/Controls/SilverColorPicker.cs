/*
 * Shows a SilverColorDialog in a drop-down layer anchored to the template's root element, and
 * keeps a brush preview of the chosen DesignerColor. Clicking the template button, or the preview
 * when there is no button, toggles the dialog. Before the dialog opens, ApplyLogic copies the
 * picker's options and current color into it and picks offsets from the picker's position on
 * screen. When the dialog closes with a positive result, its color is copied back, which refreshes
 * the preview through the property callback, and SelectedColorChanged is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = ElementButton, Type = typeof(ButtonBase))]
	[TemplatePart(Name = "brushPreview", Type = typeof(BrushPreview))]
	[TemplatePart(Name = ElementRoot, Type = typeof(FrameworkElement))]
	public class SilverColorPicker : SilverDropDown
	{
		private const string ElementRoot = "PickerRoot";
		private const string ElementButton = "Button";
		private const string ElementBrushPreview = "brushPreview";

		private FrameworkElement rootElement;
		private ButtonBase dropDownButton;
		private SilverColorDialog dialog;
		private BrushPreview brushPreview;

		/// <summary>
		/// Raised only when the dialog closes with DialogResult true, after DesignerColor has been
		/// updated.
		/// </summary>
		public event EventHandler SelectedColorChanged;


		public SilverColorPicker()
		{
			// All three pick modes start enabled. ApplyLogic copies them to the dialog on every
			// opening, so later changes take effect the next time it opens.
			PickBrush = PickGradient = PickColor = true;
			ThemeManager.SetStyleKey(this, "SilverColorPicker");
		}


		public bool PickColor
		{
			get;
			set;
		}

		public bool PickGradient
		{
			get;
			set;
		}

		public bool PickBrush
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets a value indicating whether to show a button
        /// to delete the existing gradient.  Defaults to <c>False</c>.
        /// </summary>
        public bool ShowClearButton
        {
            get;
            set;
        }

        /// <summary>
        /// When set, colors are passed through its ResolveColors before the preview brush is built.
        /// </summary>
        public ThemeEditorContext EditorContext
        {
            get;
            set;
        }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Handlers are detached from the previous template's parts before the new parts are
			// looked up, so re-applying a template leaves no duplicate subscriptions.
			if (rootElement != null)
			{
				rootElement.MouseEnter -= OnRootElementMouseEnter;
				rootElement.MouseLeave -= OnRootElementMouseLeave;
			}

			rootElement = GetTemplateChild(ElementRoot) as FrameworkElement;

			if (rootElement != null)
			{
				rootElement.MouseEnter += OnRootElementMouseEnter;
				rootElement.MouseLeave += OnRootElementMouseLeave;
			}

            if(dropDownButton != null)
            {
                dropDownButton.Click -= OnDropDownButtonClick;         
            }

            dropDownButton = GetTemplateChild(ElementButton) as ButtonBase;


			if (dropDownButton != null)
			{
				dropDownButton.Click += OnDropDownButtonClick;
				dropDownButton.IsTabStop = false;
			}


            if (brushPreview != null)
            {
                brushPreview.MouseLeftButtonUp -= OnBrushPreviewMouseLeftButtonUp;
            }
			brushPreview = GetTemplateChild(ElementBrushPreview) as BrushPreview;

			if (brushPreview != null)
			{
                // The preview toggles the dialog only if the template has no drop-down button and
                // the preview accepts hit testing.
                if ((dropDownButton == null) && brushPreview.IsHitTestVisible)
					brushPreview.MouseLeftButtonUp += OnBrushPreviewMouseLeftButtonUp;
			}

			// Draws the current DesignerColor into the new preview at once, because the property
			// callback may have run before the template existed.
			UpdateBrushPreview();
		}

		/// <summary>
		/// True from the layer's AfterShow until its AfterClose.
		/// </summary>
		public bool DialogShown
		{
			get
			{
				return shown;
			}
		}

		public DesignerColor DesignerColor
		{
			get { return (DesignerColor)GetValue(DesignerColorProperty); }
			set { SetValue(DesignerColorProperty, value); }
		}

		public static readonly DependencyProperty DesignerColorProperty =
			DependencyProperty.Register(
				"DesignerColor",
				typeof (DesignerColor),
				typeof (SilverColorPicker),
				new PropertyMetadata(new DesignerColor(), OnDesignerColorChanged));

		private static void OnDesignerColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var picker = d as SilverColorPicker;
			if (picker != null) picker.UpdateBrushPreview();
		}

		/// <summary>
		/// The SilverDropDown constructor calls this, so it runs before this class's constructor
		/// body. It replaces the base defaults: anchored top-right, NaN left and top offsets, and
		/// AutoClose false passed to the layer.
		/// </summary>
		protected override void InitializeContent()
		{
            offsetLeft = offsetTop = double.NaN ;
            offsetRight = offsetBottom = 0;
            verticalAlignment = VerticalAlignment.Top;
            horizontalAlignment = HorizontalAlignment.Right;
            this.autoClose = false;
			dialog = new SilverColorDialog();
            dialog.ShowRecentColorOption = true;
            dialog.ShowGradientsCopyButton = true;
			
			// The dialog is created once and reused for every opening. Its close event drives
			// OnDialogClosed.
			dialog.DialogClosed += OnDialogClosed;
		}

		protected override FrameworkElement ContentElement
		{
			get { return dialog; }
		}

		protected override FrameworkElement RootElement
		{
			get { return rootElement; }
		}

		private void ApplyLogic()
		{
			dialog.ShowColors = PickColor;
			dialog.ShowGradients = PickGradient;
			dialog.ShowBrushes = PickBrush;
			dialog.DesignerColor = DesignerColor;
            dialog.ShowClearButton = ShowClearButton;

			dialog.Focus();

			// Any exception while locating the picker leaves the reset offsets in place, and
			// opening continues.
			try
			{
				// check the next edge when the dialog shows
				GeneralTransform relativePos = TransformToVisual(Application.Current.RootVisual);
				Point myOrigin = relativePos.Transform(new Point(0, 0));

				double y = myOrigin.Y;
				double x = myOrigin.X;

                // The offsets are reset on every opening, so a previous position does not carry
                // over.
                offsetTop = offsetLeft = double.NaN;
                offsetRight = offsetBottom = 0;

				// For example, an origin at (100, 500) sets offsetLeft to 280 and offsetTop to
				// 400. At (300, 200) both keep their reset value of NaN.
				if (x < 280)
				{
					offsetLeft = 280;
				}
				if (y > 400) offsetTop = 400;

			}
			catch (Exception)
			{
			}
		}

		private void UpdateBrushPreview()
		{
			if (brushPreview == null)
				return;
			if (DesignerColor == null)
				return;
			brushPreview.Brush = EditorContext == null ? ColorUtilities.GetBrush(DesignerColor) : ColorUtilities.GetBrush(EditorContext.ResolveColors(DesignerColor));
		}

		private void OnBrushPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ToggleOpenState();
		}

		private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
		{
			ToggleOpenState();
		}

		private void ToggleOpenState()
		{
			// Relies on the base class's shown flag, which changes only when the layer reports
			// that it has shown or closed.
			if (!shown)
			{
				ApplyLogic();
				OpenDropDown();
			}
			else
			{
				CloseDropDown();
			}
		}

		private void OnDialogClosed(object sender, RoutedEventArgs e)
		{
            this.Focus(); // drops focus on text area to force Textchanged event to fire
			CloseDropDown();

			// A false DialogResult leaves DesignerColor unchanged and raises no event. When it is
			// true, the assignment runs UpdateBrushPreview through OnDesignerColorChanged before
			// SelectedColorChanged fires.
			if (dialog.DialogResult)
			{
				DesignerColor = dialog.DesignerColor;
				OnSelectedColorChanged();
			}
		}

		private void OnSelectedColorChanged()
		{
			if (SelectedColorChanged != null)
				SelectedColorChanged(this, EventArgs.Empty);
		}

		private void OnRootElementMouseEnter(object sender, MouseEventArgs e)
		{
			VisualStateManager.GoToState(this, "MouseOver", true);
		}

		private void OnRootElementMouseLeave(object sender, MouseEventArgs e)
		{
			VisualStateManager.GoToState(this, "Normal", true);
		}
	}
}
