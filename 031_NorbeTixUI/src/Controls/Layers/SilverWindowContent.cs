/*
 * Turns a content element into a window body inside a SilverWindowBase layer that the user can
 * move, resize, maximize and close. The constructor subscribes to the window's BeforeShow and
 * AfterClose events and to the content's size and property changes. It also copies the title and
 * capability flags from content that implements ISilverWindowContent. The template parts found in
 * OnApplyTemplate drive the interaction: chrome drags change the stored offsets, size grip drags
 * change Width and Height, and the buttons switch between Normal and Maximized, each change asking
 * the window to re-arrange. GetArrangeArea turns the offsets and state into the rectangle the
 * window is placed in. Layout is restored before showing and saved after closing for
 * IPersistPopupSize content, and then this object disposes itself.
 */
namespace NorbeTix.UI.Controls.Layers
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Windows.Threading;
    using NorbeTix.UI.Providers;

    [TemplatePart(Name = "SizeGrip", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "MaximizeButton", Type = typeof(ButtonBase))]
	[TemplatePart(Name="Chrome", Type=typeof(FrameworkElement))]
	[TemplatePart(Name="CloseButton", Type=typeof(ButtonBase))]
    [TemplatePart(Name = "RestoreButton", Type = typeof(ButtonBase))]
	public class SilverWindowContent : ContentControl, INotifyPropertyChanged, IDisposable, IProvider<SilverWindowContent>
	{
        //
        // Constants
        //
        public const bool DEFAULT_CAN_MOVE = true;
        public const bool DEFAULT_CAN_MAXIMIZE = false;
        public const bool DEFAULT_CAN_RESIZE = false;
        public const bool DEFAULT_CAN_CLOSE = true;

		//
		// Fields
		//
		private double offsetLeft = double.NaN;

		/// <summary>
		/// offsetLeft and offsetTop are the window's top-left position inside the layer; NaN means
		/// no position has been set yet, and GetArrangeArea then centres the window.
		/// </summary>
		private double offsetTop = double.NaN;
        /// <summary>
        /// Position last computed by GetArrangeArea, which FixTopLeftPosition copies back into the
        /// offsets.
        /// </summary>
        private double lastLeft = double.NaN;
        private double lastTop = double.NaN;
        private SilverWindowBase window;

        private FrameworkElement chrome = null;
        private FrameworkElement sizeGrip = null;
        private ButtonBase btnClose = null;
        private ButtonBase btnMaximize = null;
        private ButtonBase btnRestore = null;

        private string title = string.Empty;
        private bool canMaximize = false;
        private bool canResize = false;
        private bool canMove = true;
        private bool canClose = true;

        /// <summary>
        /// Size to go back to when leaving Maximized, captured by MaximizeWindow from the current
        /// Width and Height.
        /// </summary>
        private double restoreWidth = double.NaN;
        private double restoreHeight = double.NaN;
        private SilverWindowState windowState = SilverWindowState.Normal;

        /// <summary>
        /// Runs for 250 ms after a chrome button release; a second release while it is running
        /// counts as a double click.
        /// </summary>
        private readonly DispatcherTimer doubleClickTimer;
        private GlobalPoint lastChromeMousePosition = null;
        /// <summary>
        /// Set on the first MouseMove after a press so the starting offsets or size are captured
        /// once per drag; shared by chrome drags and size grip drags.
        /// </summary>
        private bool moveStarted = false;
        /// <summary>
        /// Start values of a drag; each move computes the new value from these plus the total mouse
        /// travel instead of adding up per-move deltas.
        /// </summary>
        private double initialOffsetLeft;
        private double initialOffsetTop;
        private GlobalPoint initialSizeGripMousePosition = null;
        private double initialWidth;
        private double initialHeight;
        /// <summary>
        /// Result of CaptureMouse on the size grip; resize moves are ignored unless capture
        /// succeeded.
        /// </summary>
        private bool isMouseCaptured;

		//
		// Constructors
		//
		internal SilverWindowContent(SilverWindowBase window, FrameworkElement content)
		{
			if (window == null)
				throw new ArgumentNullException("window");
			if (content == null)
				throw new ArgumentNullException("content");

            this.window = window;
            // BeforeShow restores saved layout and AfterClose saves it and disposes this object,
            // so these subscriptions tie the object's life to the window.
            this.window.BeforeShow += OnWindowBeforeShow;
            this.window.AfterClose += OnWindowAfterClose;

			base.Content = content;
            // Lets an auto-sized window follow its content's size; see OnContentSizeChanged.
            content.SizeChanged += OnContentSizeChanged;

            if (content is ISilverWindowContent)
            {
                // Property changes are followed only for ISilverWindowContent, because the handler
                // reads the new values through that interface.
                if (content is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)content).PropertyChanged += OnContentPropertyChanged;

                ISilverWindowContent c = (ISilverWindowContent)content;

                this.WindowTitle = c.WindowTitle;
                // A null flag from the content keeps the current value, which here is the field
                // initialiser: maximize false, resize false, move true, close true.
                this.CanMaximize = c.CanMaximize ?? this.CanMaximize;
                this.CanResize = c.CanResize ?? this.CanResize;
                this.CanMove = c.CanMove ?? this.CanMove;
                this.CanClose = c.CanClose ?? this.CanClose;
            }

            if (content is ISilverWindowAwareContent)
            {
                ((ISilverWindowAwareContent)content).SetWindow(this.window);
            }

            // NaN width and height mean auto size, so MeasureOverride falls back to the content's
            // DefaultWindowSize or its measured size.
            base.Width = base.Height = double.NaN;

            doubleClickTimer = new DispatcherTimer();
            doubleClickTimer.Interval = TimeSpan.FromMilliseconds(250);
            doubleClickTimer.Tick += OnDoubleClickTimerTick;
		}

		//
		// Properties
		//
		public string WindowTitle
        {
			get
			{
				return this.title;
			}
			set
			{
				if (this.title == value)
					return;
				this.title = value;
				this.OnPropertyChanged("WindowTitle");
				// FinalWindowTitle is derived from the title, so bindings to it are told to
				// refresh too.
				this.OnPropertyChanged("FinalWindowTitle");
			}
		}

		public string FinalWindowTitle
        {
			get
			{
				string localTitle = WindowTitle;
				// The stored title goes through the translation service on every read, so the
				// shown text is the translated form.
				localTitle =  LocalServices.LocalServicesHelper.TranslationService.GetTranslation(localTitle);
				return localTitle;
			}
		}

		public bool CanMaximize
        {
			get
			{
				return this.canMaximize;
			}
			set
			{
				if (this.canMaximize == value)
					return;
				this.canMaximize = value;
                // Turning maximizing off while maximized drops the window back to Normal;
                // RestoreWindow does nothing if the window is already Normal.
                if (!this.canMaximize)
                    RestoreWindow();

				this.OnPropertyChanged("CanMaximize");
                // Each Has* flag depends on CanMaximize or on the state RestoreWindow may just
                // have changed, so all are re-announced.
                this.OnPropertyChanged("HasRestoreButton");
                this.OnPropertyChanged("HasMaximizeButton");
                this.OnPropertyChanged("HasSizeGrip");
			}
		}

        public bool HasRestoreButton
        {
            get
            {
                // Restore shows only outside Normal and maximize only in Normal, so with
                // CanMaximize on exactly one of the two buttons is visible.
                return CanMaximize && this.windowState != SilverWindowState.Normal;
            }
        }

        public bool HasMaximizeButton
        {
            get
            {
                return CanMaximize && this.windowState == SilverWindowState.Normal;
            }
        }

		public bool CanResize
        {
			get
			{
				return this.canResize;
			}
			set
			{
				if (this.canResize == value)
					return;
				this.canResize = value;

				this.OnPropertyChanged("CanResize");
                this.OnPropertyChanged("HasSizeGrip");
			}
		}

        public bool HasSizeGrip
        {
            get
            {
                // The grip is hidden while maximized even if resizing is allowed, matching
                // OnSizeGripMouseLeftButtonDown, which starts no resize outside Normal.
                return this.CanResize && this.windowState == SilverWindowState.Normal;
            }
        }

		public bool CanMove
        {
			get
			{
				return this.canMove;
			}
			set
			{
				if (this.canMove == value)
					return;
				this.canMove = value;

				this.OnPropertyChanged("CanMove");
			}
		}

		public bool CanClose
        {
			get
			{
				return this.canClose;
			}
			set
			{
				if (this.canClose == value)
					return;
				this.canClose = value;

				this.OnPropertyChanged("CanClose");
                this.OnPropertyChanged("HasCloseButton");
			}
		}

        public bool HasCloseButton
        {
            get
            {
                return this.CanClose;
            }
        }

		//
		// Methods
		//
        private void OnContentPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The values are read only if the sender is still the hosted content and implements
            // ISilverWindowContent.
            if (this.Content == sender && this.Content is ISilverWindowContent)
            {
                ISilverWindowContent c = (ISilverWindowContent)this.Content;

                if (args.PropertyName == "WindowTitle")
                    this.WindowTitle = c.WindowTitle;
                else if (args.PropertyName == "CanMaximize")
                    this.CanMaximize = c.CanMaximize ?? false;
                else if (args.PropertyName == "CanResize")
                    this.CanResize = c.CanResize ?? false;
                else if (args.PropertyName == "CanMove")
                    this.CanMove = c.CanMove ?? DEFAULT_CAN_MOVE;
                else if (args.PropertyName == "CanClose")
                    this.CanClose = c.CanClose ?? DEFAULT_CAN_CLOSE;
            }
        }

        private void OnContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Execution continues only in Normal state without resizing; otherwise the size
            // belongs to the grip or to the maximized layout.
            if (this.HasSizeGrip || this.windowState != SilverWindowState.Normal)
                return;

            // Clearing Width and Height returns the window to auto sizing, so the next measure
            // follows the content's new size.
            this.Width = this.Height = double.NaN;

            window.InvalidateArrange();
        }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

            FrameworkElement tmpChrome = GetTemplateChild("Chrome") as FrameworkElement;
            // Handlers are moved only when the part is a different element, so re-applying the
            // same template adds no duplicate subscriptions.
            if (tmpChrome != this.chrome)
            {
                UnsubscribeFromChromeEvents();

                this.chrome = tmpChrome;
                if (this.chrome != null)
                {
                    this.chrome.MouseLeftButtonDown += OnChromeMouseLeftButtonDown;
                    this.chrome.MouseMove += OnChromeMouseMove;
                    this.chrome.MouseLeftButtonUp += OnChromeMouseLeftButtonUp;
                    // A pending double-click window from the previous chrome is cancelled, so the
                    // first click on the new chrome is not taken as a second click.
                    if (doubleClickTimer != null && doubleClickTimer.IsEnabled)
                    {
                        doubleClickTimer.Stop();
                    }
                }
            }

            FrameworkElement tmpSizeGrip = GetTemplateChild("SizeGrip") as FrameworkElement;
            if (tmpSizeGrip != this.sizeGrip)
            {
                UnsubscribeFromSizeGripEvents();

                this.sizeGrip = tmpSizeGrip;
                if (this.sizeGrip != null)
                {
                    this.sizeGrip.MouseLeftButtonDown += OnSizeGripMouseLeftButtonDown;
                    this.sizeGrip.MouseMove += OnSizeGripMouseMove;
                    this.sizeGrip.MouseLeftButtonUp += OnSizeGripMouseLeftButtonUp;
                }
            }

            // Buttons are always unhooked before being looked up again, so a repeated call does
            // not stack Click handlers on the same button.
            UnsubscribeFromButtonEvents();
			this.btnClose = GetTemplateChild("CloseButton") as ButtonBase;
			if (this.btnClose != null)
				this.btnClose.Click += OnCloseButtonClick;
            
			this.btnMaximize = GetTemplateChild("MaximizeButton") as ButtonBase;
            if (this.btnMaximize != null)
                this.btnMaximize.Click += OnMaximizeButtonClick;

			this.btnRestore = GetTemplateChild("RestoreButton") as ButtonBase;
			if (this.btnRestore != null)
				this.btnRestore.Click += OnRestoreButtonClick;
		}

        private void UnsubscribeFromButtonEvents()
        {
            if (this.btnClose != null)
                this.btnClose.Click -= OnCloseButtonClick;

            if (this.btnMaximize != null)
                this.btnMaximize.Click -= OnMaximizeButtonClick;

            if (this.btnRestore != null)
                this.btnRestore.Click -= OnRestoreButtonClick;
        }

        private void UnsubscribeFromSizeGripEvents()
        {
            if (this.sizeGrip == null)
                return;

            sizeGrip.MouseLeftButtonDown -= OnSizeGripMouseLeftButtonDown;
            sizeGrip.MouseMove -= OnSizeGripMouseMove;
            sizeGrip.MouseLeftButtonUp -= OnSizeGripMouseLeftButtonUp;
        }

        private void UnsubscribeFromChromeEvents()
        {
            if (this.chrome == null)
                return;

            chrome.MouseLeftButtonDown -= OnChromeMouseLeftButtonDown;
            chrome.MouseMove -= OnChromeMouseMove;
            chrome.MouseLeftButtonUp -= OnChromeMouseLeftButtonUp;
        }
        private void OnDoubleClickTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer ends the double-click window, so the next release starts a new
            // one.
            doubleClickTimer.Stop();
        }

        private void OnChromeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts only with CanMove in Normal state; without lastChromeMousePosition
            // set here, OnChromeMouseMove ignores movement.
            if (this.chrome == null || !this.canMove || this.windowState != SilverWindowState.Normal)
                return;

            this.lastChromeMousePosition = e.GetRootVisualPoint();
            this.moveStarted = false;

            // Capture keeps MouseMove and the button-up going to the chrome even when a fast drag
            // leaves it.
            chrome.CaptureMouse();
        }

        private void OnChromeMouseMove(object sender, MouseEventArgs e)
        {
            if (chrome == null || this.lastChromeMousePosition == null)
                return;

            GlobalPoint lastChromeMousePosition = this.lastChromeMousePosition.GetRootVisualPoint();
            GlobalPoint chromeMousePosition = e.GetRootVisualPoint();

            if (!this.moveStarted)
            {
                // On the first move of a drag, a NaN (centred) position is resolved to the
                // control's actual place in root coordinates, so the drag starts from where the
                // window is drawn.
                if (double.IsNaN(this.offsetLeft) || double.IsNaN(this.offsetTop))
                {
                    Point point = base.TransformToVisual(null).Transform(new Point(0, 0));
                    this.offsetLeft = point.X;
                    this.offsetTop = point.Y;
                }

                this.initialOffsetLeft = this.offsetLeft;
                this.initialOffsetTop = this.offsetTop;

                this.moveStarted = true;
            }

            // Both points are converted into this control's coordinates before their difference is
            // taken.
            Point lastPoint = lastChromeMousePosition.GetPoint(this);
            Point newPoint = chromeMousePosition.GetPoint(this);

            double maxLeft = window.ActualWidth - base.Width;
            double maxTop = window.ActualHeight - base.Height;
            // New offset = start offset + mouse travel, clamped between 0 and layer size minus
            // window size. Example: start 100, press at x 50, now at x 80, layer 800 wide, window
            // 300 wide: 100 - 50 + 80 = 130, within 0..500, so offsetLeft becomes 130.
            this.offsetLeft = Math.Min(maxLeft, Math.Max(0, this.initialOffsetLeft - lastPoint.X + newPoint.X));
            this.offsetTop = Math.Min(maxTop, Math.Max(0, this.initialOffsetTop - lastPoint.Y + newPoint.Y));

            window.InvalidateArrange();
        }

        private void OnChromeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Every release, including a click with no movement, counts toward the double-click
            // check.
            chrome.ReleaseMouseCapture();
            this.lastChromeMousePosition = null;

            // The first release starts the 250 ms timer; a second release before it ticks stops
            // the timer and toggles between Maximized and Normal.
            if (!doubleClickTimer.IsEnabled) {
                doubleClickTimer.Start();
            } else {
                doubleClickTimer.Stop();

                if (windowState == SilverWindowState.Normal) {
                    // force is false, so a double click maximizes only when CanMaximize is on.
                    MaximizeWindow(false);
                } else {
                    RestoreWindow();
                }
            }
        }

        private void OnSizeGripMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resizing starts only with CanResize in Normal state, the same cases in which
            // HasSizeGrip is true.
            if (this.sizeGrip == null || !this.CanResize || this.windowState != SilverWindowState.Normal)
                return;

            this.initialSizeGripMousePosition = e.GetRootVisualPoint();
            this.moveStarted = false;

            this.isMouseCaptured = sizeGrip.CaptureMouse();
        }

        private void OnSizeGripMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.isMouseCaptured)
                return;

            if (this.sizeGrip == null || this.initialSizeGripMousePosition == null)
                return;

            GlobalPoint lastMousePosition = this.initialSizeGripMousePosition.GetRootVisualPoint();
            GlobalPoint currentMousePosition = e.GetRootVisualPoint();

            if (!this.moveStarted)
            {
                if (double.IsNaN(this.offsetLeft) || double.IsNaN(this.offsetTop))
                {
                    // The offsets must be real numbers here because they bound the maximum width
                    // and height below.
                    Point point = base.TransformToVisual(null).Transform(new Point(0, 0));
                    this.offsetLeft = point.X;
                    this.offsetTop = point.Y;
                }

                // Width and Height normally hold the size last written by GetArrangeArea, so the
                // drag starts from the arranged size.
                this.initialWidth = base.Width;
                this.initialHeight = base.Height;

                this.moveStarted = true;
            }

            Point lastPoint = lastMousePosition.GetPoint(this);
            Point newPoint = currentMousePosition.GetPoint(this);

            double maxWidth = window.ActualWidth - this.offsetLeft;
            double maxHeight = window.ActualHeight - this.offsetTop;
            // Size = start size + mouse travel, at least 100 by 30 and at most the space right of
            // and below the top-left corner. Example: width 300, offsetLeft 200, layer 800,
            // dragging 600 to the right: 900, capped at 600.
            base.Width = Math.Min(maxWidth, Math.Max(100, initialWidth - lastPoint.X + newPoint.X));
            base.Height = Math.Min(maxHeight, Math.Max(30, initialHeight - lastPoint.Y + newPoint.Y));

            window.InvalidateArrange();
        }

        private void OnSizeGripMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sizeGrip.ReleaseMouseCapture();

            // Clearing the start point and the capture flag makes later MouseMove events do
            // nothing until the next press.
            this.initialSizeGripMousePosition = null;
            this.isMouseCaptured = false;
        }

        private void OnWindowBeforeShow(object sender, SilverLayerEventArgs args)
        {
            // Saved layout is applied only for IPersistPopupSize content with a stored entry for
            // its WindowId; otherwise the window keeps auto size and, with NaN offsets, a centred
            // position.
            if (this.Content is IPersistPopupSize)
            {
                WindowLayoutInformation info = WindowLayoutHelper.RestoreSizeAndPosition(
                    ((IPersistPopupSize)this.Content).WindowId
                    );

                if (info != null)
                {
                    this.Width = info.Width;
                    this.Height = info.Height;

                    this.restoreWidth = info.RestoreSizeWidth;
                    this.restoreHeight = info.RestoreSizeHeight;

                    this.offsetLeft = info.Left;
                    this.offsetTop = info.Top;
                    // The state is stored as an int and cast back here.
                    this.windowState = (SilverWindowState)info.WindowState;

                    // windowState was set directly rather than through MaximizeWindow, so the
                    // derived flags are raised here.
                    this.OnPropertyChanged("HasRestoreButton");
                    this.OnPropertyChanged("HasMaximizeButton");
                    this.OnPropertyChanged("HasSizeGrip");
                }
            }

            // saving min width and min height
            if (this.Content is FrameworkElement)
            {
                FrameworkElement c = (FrameworkElement)this.Content;

                // The content's minimums move onto this control and are cleared on the content, so
                // MeasureOverride and GetArrangeArea apply them at the window level.
                this.MinWidth = c.MinWidth;
                c.MinWidth = 0;

                this.MinHeight = c.MinHeight;
                c.MinHeight = 0;
            }
        }

        private void OnWindowAfterClose(object sender, SilverLayerEventArgs args)
        {
            if (this.Content is IPersistPopupSize)
            {
                // The layout is saved before Dispose, because Dispose sets Content to null and the
                // WindowId could no longer be read.
                WindowLayoutHelper.SaveSizeAndPosition(
                    ((IPersistPopupSize)this.Content).WindowId,
                    this.offsetLeft,
                    this.offsetTop,
                    this.Width,
                    this.Height,
                    this.restoreWidth,
                    this.restoreHeight,
                    this.windowState
                    );
            }

            // After closing, handlers are removed and the content is disposed and detached.
            this.Dispose();
        }

		private void OnCloseButtonClick(object sender, EventArgs args)
        {
			this.window.Close();
		}

		private void OnMaximizeButtonClick(object sender, EventArgs args)
        {
			this.MaximizeWindow(false);
		}

		private void OnRestoreButtonClick(object sender, EventArgs args)
        {
            this.RestoreWindow();
		}

        internal void MaximizeWindow(bool force)
        {
            // force maximizes even when CanMaximize is off; an already maximized window is left
            // alone, so restoreWidth and restoreHeight keep the Normal size.
            if ((!this.CanMaximize && !force) || this.windowState == SilverWindowState.Maximized)
                return;

            this.windowState = SilverWindowState.Maximized;
            // The current Width and Height become the size to restore to; they can still be NaN if
            // no arrange has run yet.
            this.restoreWidth = base.Width;
            this.restoreHeight = base.Height;

            // Both measure and arrange are invalidated because size and position in GetArrangeArea
            // depend on the state.
            this.window.InvalidateMeasure();
            this.window.InvalidateArrange();

            this.OnPropertyChanged("HasRestoreButton");
            this.OnPropertyChanged("HasMaximizeButton");
            this.OnPropertyChanged("HasSizeGrip");
        }

        internal void RestoreWindow()
        {
            if (this.windowState == SilverWindowState.Normal)
                return;

            this.windowState = SilverWindowState.Normal;
            // Restoring a NaN size puts the window back on auto sizing.
            base.Width = this.restoreWidth;
            base.Height = this.restoreHeight;

            this.window.InvalidateMeasure();
            this.window.InvalidateArrange();

            this.OnPropertyChanged("HasRestoreButton");
            this.OnPropertyChanged("HasMaximizeButton");
            this.OnPropertyChanged("HasSizeGrip");
        }

        internal SilverWindowState WindowState
        {
            get
            {
                return windowState;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size? defaultSize = null;

            // The content's DefaultWindowSize replaces the available size only when neither
            // dimension is set, and it is then also returned as the desired size.
            if (double.IsNaN(base.Width) && double.IsNaN(base.Height))
            {
                if (base.Content is ISilverWindowContent)
                {
                    ISilverWindowContent c = (ISilverWindowContent)base.Content;

                    defaultSize = c.DefaultWindowSize;
                    availableSize = defaultSize ?? availableSize;
                }
            }

            // An explicit Width or Height overrides the available size, and positive minimums then
            // raise it. Example: Width NaN, Height 200, MinHeight 300, available 800x600: the
            // child is measured with 800x300.
            if (!double.IsNaN(base.Width))
                availableSize.Width = base.Width;

            if (!double.IsNaN(base.Height))
                availableSize.Height = base.Height;

            if (base.MinWidth > 0)
                availableSize.Width = Math.Max(base.MinWidth, availableSize.Width);

            if (base.MinHeight > 0)
                availableSize.Height = Math.Max(base.MinHeight, availableSize.Height);

            // The first visual child that is a UIElement is measured with the adjusted size.
            UIElement element = this.GetVisualChildren().FirstOrDefault(c => c is UIElement) as UIElement;

            element.Measure(availableSize);

            return defaultSize ?? element.DesiredSize;
        }

		internal Rect GetArrangeArea(Size finalSize)
        {
			Size desiredSize;
			// Maximized fills the whole final size; Normal uses the desired size raised to the
			// minimums.
			if (this.windowState == SilverWindowState.Maximized)
            {
				desiredSize = finalSize;
			}
            else
            {
				desiredSize = base.DesiredSize;
				if (!double.IsNaN(base.MinWidth))
					desiredSize.Width = Math.Max(base.MinWidth, desiredSize.Width);
				if (!double.IsNaN(base.MinHeight))
					desiredSize.Height = Math.Max(base.MinHeight, desiredSize.Height);
			}

            // The chosen size is written back, fixing the window at its arranged size so later
            // measures and drags start from it.
            if (base.Width != desiredSize.Width)
				base.Width = desiredSize.Width;

            if (base.Height != desiredSize.Height)
				base.Height = desiredSize.Height;

            double left = 0, top = 0;

			if (this.windowState == SilverWindowState.Normal)
            {
				left = this.offsetLeft;
				top = this.offsetTop;

                // A NaN offset centres the window: layer 800 wide and window 300 wide give left
                // 250.
                if (double.IsNaN(left))
                    left = (finalSize.Width - desiredSize.Width) / 2;
				if (double.IsNaN(top))
					top = (finalSize.Height - desiredSize.Height) / 2;

				// A window reaching past the right or bottom edge is shifted back so its far edge
				// meets that edge. Example: left 600, width 300, layer 800: 600 - (900 - 800) =
				// 500.
				if (finalSize.Width < left + desiredSize.Width)
					left -= (left + desiredSize.Width) - finalSize.Width;
				if (finalSize.Height < top + desiredSize.Height)
					top -= (top + desiredSize.Height) - finalSize.Height;
			}
			else if (this.windowState == SilverWindowState.Maximized)
            {
				left = top = 0;
			}

            // Remembered so FixTopLeftPosition can pin a centred window where it was last drawn.
            this.lastLeft = left;
			this.lastTop = top;

            return new Rect(left, top, desiredSize.Width, desiredSize.Height);
		}

		//
		// Events
		//
		public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
			if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

        //
        // Destructors
        //
        ~SilverWindowContent()
        {
            this.Dispose(false);
        }

        private bool disposed;
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }
        protected void Dispose(bool disposing)
        {
            // Once disposed, later calls return at once.
            if (disposed)
                return;

            if (disposing)
            {
                UnsubscribeFromChromeEvents();
                UnsubscribeFromSizeGripEvents();
                UnsubscribeFromButtonEvents();
                if (doubleClickTimer.IsEnabled)
                {
                    doubleClickTimer.Stop();
                }

                if (this.Content is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)this.Content).PropertyChanged -= OnContentPropertyChanged;

                if (this.Content is FrameworkElement)
                    ((FrameworkElement)this.Content).SizeChanged -= OnContentSizeChanged;

                // The content is disposed together with this window and then detached.
                if (this.Content is IDisposable)
                    ((IDisposable)this.Content).Dispose();

                this.Content = null;
                this.disposed = true;
            }
        }

        #region IProvider<SilverWindowContent> Members

        public SilverWindowContent GetProvidedStuff()
        {
            return this;
        }

        internal void FixTopLeftPosition()
        {
            // Turns a centred (NaN) or earlier position into the last arranged one, so later
            // arranges keep the window there.
            this.offsetLeft = this.lastLeft;
            this.offsetTop = this.lastTop;
        }

        internal void ResetTopLeftPosition()
        {
            // NaN offsets make the next GetArrangeArea centre the window again.
            this.offsetLeft = double.NaN;
            this.offsetTop = double.NaN;
        }

        #endregion
    }
}
