/*
 * Base for panels that float above the application. Show puts the layer into the visual tree,
 * either through a root that implements ISilverLayerManager or into the first Panel found
 * breadth-first from the root, and Close reverses this. The layer measures to the whole available
 * size, stretches an optional overlay across it and hands Content to a replaceable layout
 * strategy. Overlay and auto-close settings only act while the layer is shown, so their property
 * callbacks return early until Show sets the flag and calls them. A static root mouse handler
 * closes registered top-level layers when a click lands outside their content.
 */
using NorbeTix.UI;
using TorveNor;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Browser;
using NorbeTix.UI.Themes;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.LocalServices;
using TorveNor.SL;

namespace NorbeTix.UI.Controls.Layers
{
	public abstract class SilverLayer : Panel
	{
		protected static readonly Log log = new Log(typeof(SilverLayer));

		/// <summary>
		/// Overlays whose backgrounds were made transparent when this layer's opaque overlay
		/// appeared, each paired with its old brush so DestroyOverlayCanvas can put it back.
		/// </summary>
		private List<Tuple<SilverOverlay, Brush>> overlayBackgroundPair;
		private SilverOverlay overlay = null;
		private bool overlayVisible = false;
		private Panel parentVisual = null;
		private bool shown = false;

		public static DependencyProperty OverlayStyleProperty;
		public static DependencyProperty AutoCloseProperty;
		public static DependencyProperty ShowOverlayProperty;

		public SilverLayer()
		{
			// Each instance gets a fresh GUID string; a layer manager removes layers by this Id.
			Id = Guid.NewGuid().ToString();
			overlayBackgroundPair = new List<Tuple<SilverOverlay,Brush>> ();
		}

		private static void OnOverlayStylePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if (sender is SilverLayer)
			{
				SilverLayer layer = (SilverLayer)sender;

				// Before the overlay exists the new style is only stored; UpdateOverlay applies
				// OverlayStyle when it builds the overlay.
				if (layer.overlay == null)
					return;

				layer.overlay.Style = args.NewValue as Style;

				layer.InvalidateMeasure();
				layer.InvalidateArrange();
			}
		}
		public Style OverlayStyle
		{
			get
			{
				return (Style)GetValue(OverlayStyleProperty);
			}
			set
			{
				SetValue(OverlayStyleProperty, value);
			}
		}

		private static void OnAutoHidePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if (sender is SilverLayer) {
				SilverLayer silverLayer = (SilverLayer)sender;

				silverLayer.UpdateAutoClose();
			}
		}
		public bool AutoClose
		{
			get
			{
				return (bool)GetValue(AutoCloseProperty);
			}
			set
			{
				SetValue(AutoCloseProperty, value);
			}
		}
		/// <summary>
		/// Called from both the AutoClose callback and Show; while hidden the flag is only stored,
		/// and Close unregisters regardless of it.
		/// </summary>
		private void UpdateAutoClose()
		{
			if (!shown)
				return;

			if (AutoClose)
				RegisterForAutoClose(this);
			else
				UnregisterForAutoClose(this);
		}


		private static void OnShowOverlayPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if (sender is SilverLayer)
			{
				((SilverLayer)sender).UpdateOverlay();
			}
		}
		public bool ShowOverlay
		{
			get
			{
				return (bool)GetValue(ShowOverlayProperty);
			}
			set
			{
				SetValue(ShowOverlayProperty, value);
			}
		}


		private ISilverLayerLayoutStrategy layoutStrategy = new CenterLayoutStrategy();
		public ISilverLayerLayoutStrategy LayoutStrategy
		{
			get
			{
				return layoutStrategy;
			}
			set
			{
				// Null falls back to centering, which is also the strategy the field starts with.
				layoutStrategy = value ?? new CenterLayoutStrategy();
				InvalidateArrange();
			}
		}

		private FrameworkElement content = null;
		/// <summary>
		/// The old content is removed from Children before the new one is added, and setting the
		/// same instance again does nothing.
		/// </summary>
		public virtual FrameworkElement Content
		{
			get
			{
				return content;
			}
			set
			{
				if (content == value)
					return;

				if (content != null && Children.Contains(content))
					Children.Remove(content);

				content = value;

				if (content != null && !Children.Contains(content))
					Children.Add(content);

				InvalidateArrange();
			}
		}

		private string layerGroupId = "Window";
		private string id;
		public string Id
		{
			get => id;
			private set => id = value;
		}
		public string LayerGroupId
		{
			get
			{
				return layerGroupId;
			}
			set
			{
				if (layerGroupId == value)
					return;

				// The group is handed to the layer manager when the layer is added, so it stays
				// fixed while shown.
				if (shown)
					throw new InvalidOperationException("You cannot set the layer group of a visible layer.");

				layerGroupId = value;
			}
		}

		private bool autoFocusContent = false;
		/// <summary>
		/// The AutoFocusContent of the content, or of a SilverWindowContent's inner content, takes
		/// precedence when either implements ISilverWindowContent; the stored field is the
		/// fallback.
		/// </summary>
		public bool AutoFocusContent
		{
			get
			{
				bool? c = null;

				if (content is ISilverWindowContent)
					c = ((ISilverWindowContent)content).AutoFocusContent;
				else if ((content is SilverWindowContent) && (((SilverWindowContent)content).Content is ISilverWindowContent))
					c = ((ISilverWindowContent)((SilverWindowContent)content).Content).AutoFocusContent;

				return c ?? autoFocusContent;
			}
			set
			{
				autoFocusContent = value;
			}
		}

		private bool autoHideContextMenu = true;
		public bool AutoHideContextMenu
		{
			get
			{
				return autoHideContextMenu;
			}
			set
			{
				autoHideContextMenu = value;
			}
		}

		/// <summary>
		/// The overlay is arranged over the full final size and also given explicit Width and
		/// Height so it keeps covering the layer. Placing the content is left to the strategy, and
		/// returning finalSize makes the layer take all the room it is given.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (overlay != null)
			{
				overlay.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

				if (overlay.Width != finalSize.Width)
					overlay.Width = finalSize.Width;

				if (overlay.Height != finalSize.Height)
					overlay.Height = finalSize.Height;
			}

			if (content != null && layoutStrategy != null)
				layoutStrategy.ArrangeContent(content, finalSize);

			return finalSize;
		}
		/// <summary>
		/// Reports the whole available size as desired, so the parent gives the layer all of its
		/// space.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (overlay != null)
				overlay.Measure(availableSize);

			if (content != null)
				content.Measure(availableSize);

			return availableSize;
		}

		private void UpdateOverlay()
		{
			if (!shown)
				return;

			// The overlay is built only on a hidden-to-visible change. While it is visible, a
			// style change goes through OnOverlayStylePropertyChanged instead.
			if (!overlayVisible && ShowOverlay)
			{
				SilverOverlay overlayElement = overlay ?? new SilverOverlay()
				{
					Width = double.NaN,
					Height = double.NaN,
					HorizontalAlignment = HorizontalAlignment.Left,
					VerticalAlignment = VerticalAlignment.Top,
				};

				overlayElement.Style = OverlayStyle;

				// clear the background of overlays that are active.
				bool isBackgroundNotNull = false;
				// Only a SolidColorBrush with a non-transparent colour counts; a null or any other
				// brush type leaves the flag false, so other overlays keep their backgrounds.
				if (overlayElement.Background == null) isBackgroundNotNull = false;
				else if (overlayElement.Background is SolidColorBrush) isBackgroundNotNull = ((SolidColorBrush)overlayElement.Background).Color != Colors.Transparent;

				if (isBackgroundNotNull)
				{
					// Each SilverOverlay already under the root is made transparent and its brush
					// saved; the new overlay is not yet a child, so it keeps its own colour.
					foreach (SilverOverlay overlayControl in Application.Current.RootVisual.GetVisualDescendants().OfType<SilverOverlay>())
					{
						overlayBackgroundPair.Add(new Tuple<SilverOverlay,Brush>(overlayControl, overlayControl.Background));
						overlayControl.Background = new SolidColorBrush(Colors.Transparent);
					}
				}

				// Index 0 draws the overlay behind the content.
				if (!Children.Contains(overlayElement))
					Children.Insert(0, overlayElement);

				overlay = overlayElement;
				overlayVisible = true;
			}
			else if (overlayVisible && !ShowOverlay && overlay != null)
			{
				DestroyOverlayCanvas();
			}
		}
		/// <summary>
		/// Saved backgrounds are restored and the list is cleared, so each Show and Close cycle
		/// starts with an empty list.
		/// </summary>
		private void DestroyOverlayCanvas()
		{
			if (overlay == null)
				return;

			if (Children.Contains(overlay))
				Children.Remove(overlay);

			foreach (Tuple<SilverOverlay, Brush> overlayBG in overlayBackgroundPair)
				if (overlayBG.Item1 != null)
					overlayBG.Item1.Background = overlayBG.Item2;

			overlayBackgroundPair.Clear();
			overlay = null;
			overlayVisible = false;
		}

		/// <summary>
		/// Order matters: the layer is in the tree and marked shown before UpdateOverlay and
		/// UpdateAutoClose, which do nothing while not shown. If AddToVisualTree throws, shown
		/// stays false, and the error goes to OnError before being rethrown wrapped.
		/// </summary>
		public void Show()
		{
			if (shown)
				return;

			try
			{
				OnBeforeShow();

				LocalServicesHelper.HintService.HideHints(this);

				AddToVisualTree();
				shown = true;

				if (autoHideContextMenu)
					ContextMenuView.HideMenu();

				UpdateOverlay();
				UpdateAutoClose();

				this.Visibility = Visibility.Visible;

				InvalidateMeasure();
				InvalidateArrange();

				OnAfterShow();
			}
			catch (Exception ex)
			{
				OnError(ex);

				throw new Exception("Error showing silver layer.", ex);
			}
		}
		/// <summary>
		/// A Closing handler can cancel, which leaves the layer shown. Otherwise the auto-close
		/// registration and overlay are undone before the layer leaves the tree, and the context
		/// menu is hidden whatever AutoHideContextMenu says.
		/// </summary>
		public void Close()
		{
			if (!shown)
			{
				return;
			}

			try
			{
				if (!CanBeClosed())
					return;

				OnBeforeClose();

				UnregisterForAutoClose(this);

				DestroyOverlayCanvas();

				RemoveFromVisualTree();

				shown = false;

				//call hide context menu
				ContextMenuView.HideMenu();

				OnAfterClose();
			}
			catch (Exception ex)
			{
				OnError(ex);

				throw new Exception("Error closing silver layer.", ex);
			}
		}

		/// <summary>
		/// parentVisual is set only on the fallback path, so the early return guards only that
		/// path; with a layer manager, the manager receives the layer and its group.
		/// </summary>
		private void AddToVisualTree()
		{
			if (parentVisual != null)
				return;

			//if root visual is a ISilverLayerManager, call AddLayer
			if (Application.Current.RootVisual is ISilverLayerManager)
			{
				ISilverLayerManager mgr = (ISilverLayerManager)Application.Current.RootVisual;
				mgr.AddLayer(LayerGroupId, this);
			}
			else
			{
				// find the first suitable panel.
				Queue<DependencyObject> visualQueue = new Queue<DependencyObject>();
				// The breadth-first search stops at the first Panel, which may be the root itself;
				// a node's children are queued only when it is not a Panel.
				visualQueue.Enqueue(Application.Current.RootVisual);

				while (visualQueue.Count > 0)
				{
					DependencyObject visual = visualQueue.Dequeue();

					if (visual == null) continue;

					if (visual is Panel)
					{
						parentVisual = (Panel)visual;
						break;
					}

					for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
					{
						visualQueue.Enqueue(VisualTreeHelper.GetChild(visual, i));
					}
				}

				if (parentVisual == null)
				{
					Exception ex = new Exception("No suitable panel found in visual tree.");
					OnError(ex);
					throw ex;
				}

				if (parentVisual is Grid)
				{
					Grid grid = (Grid)parentVisual;

					// Spanning every row and column (at least one of each) lets the layer cover
					// the whole Grid; a Canvas places it at the origin instead.
					Grid.SetColumn(this, 0);
					Grid.SetColumnSpan(this, Math.Max(1, grid.ColumnDefinitions.Count));

					Grid.SetRow(this, 0);
					Grid.SetRowSpan(this, Math.Max(1, grid.RowDefinitions.Count));
				}
				else if (parentVisual is Canvas)
				{
					Canvas.SetLeft(this, 0);
					Canvas.SetTop(this, 0);
				}

				if (!parentVisual.Children.Contains(this))
					parentVisual.Children.Add(this);
			}

		}
		/// <summary>
		/// Mirrors AddToVisualTree: a manager removes the layer by Id; otherwise the attached
		/// layout values are cleared and the layer leaves the panel it was added to.
		/// </summary>
		private void RemoveFromVisualTree()
		{
			//if root visual is a ISilverLayerManager, call RemoveLayer
			if (Application.Current.RootVisual is ISilverLayerManager)
			{
				ISilverLayerManager mgr = (ISilverLayerManager)Application.Current.RootVisual;
				mgr.RemoveLayer(Id);
			}
			else
			{
				if (parentVisual == null)
					return;

				if (parentVisual is Grid)
				{
					this.ClearValue(Grid.ColumnProperty);
					this.ClearValue(Grid.ColumnSpanProperty);
					this.ClearValue(Grid.RowProperty);
					this.ClearValue(Grid.RowSpanProperty);
				}
				else if (parentVisual is Canvas)
				{
					this.ClearValue(Canvas.LeftProperty);
					this.ClearValue(Canvas.TopProperty);
				}

				if (parentVisual.Children.Contains(this))
					parentVisual.Children.Remove(this);

				parentVisual = null;
			}
		}


		public event SilverLayerCancelableEventHandler Closing;
		public event SilverLayerEventHandler BeforeClose;
		public event SilverLayerEventHandler AfterClose;

		public event SilverLayerEventHandler BeforeShow;
		public event SilverLayerEventHandler AfterShow;

		public event SilverLayerExceptionEventHandler Error;

		private bool CanBeClosed()
		{
			return CanBeClosed(true);
		}
		/// <summary>
		/// With canCancel false, Closing handlers still run, but their Canceled flag is ignored and
		/// the result is true.
		/// </summary>
		protected virtual bool CanBeClosed(bool canCancel)
		{
			SilverLayerCancelableEventArgs e = new SilverLayerCancelableEventArgs(this, canCancel);

			if (Closing != null)
			{
				Closing(this, e);
			}

			return canCancel ? !e.Canceled : true;
		}

		protected virtual void OnBeforeShow()
		{
			if (BeforeShow != null)
			{
				BeforeShow(this, new SilverLayerEventArgs(this));
			}

			//Try to call the onBeforeRunningAction which is defined in the UI page for blocking new mouse events on the IFRAME
			try
			{
				HtmlPage.Window.Invoke("onBeforeRunningAction");
			}
			catch
			{ 
			/* If the method is not found, this means that the dialog is shown but the user left so do not throw exception */ 
			}

		}
		protected virtual void OnAfterShow()
		{
			if (AfterShow != null)
			{
				AfterShow(this, new SilverLayerEventArgs(this));
			}

			if (AutoFocusContent)
			{ 
				// Let the current operation get past content focus attempts.
				SilverDispatcher.StartThread(new Action( () => {
					// The wait runs on a separate thread started by SilverDispatcher, and
					// FocusContent is then passed back through SilverDispatcher.Send.
					System.Threading.Thread.Sleep(500);

					// Do the content focus.
					SilverDispatcher.Send( new Action(FocusContent) );
				}));
			}
		}

		protected virtual void OnBeforeClose()
		{
			if (BeforeClose != null)
			{
				BeforeClose(this, new SilverLayerEventArgs(this));
			}
		}
		protected virtual void OnAfterClose()
		{
			if (AfterClose != null)
			{
				AfterClose(this, new SilverLayerEventArgs(this));
			}

			//Try to call the onBeforeClosingRunningAction which is defined in the UI page for enabling again new mouse events on the IFRAME
			try
			{
				HtmlPage.Window.Invoke("onBeforeClosingRunningAction");
			}
			catch
			{
			/* If the method is not found, this means that the dialog is shown but the user left so do not throw exception */ 
			}
		}

		private void OnError(Exception ex)
		{
			log.LogException(this, ex);

			if (Error != null)
				Error(this, new SilverLayerExceptionEventArgs(this, ex));
		}

		/// <summary>
		/// Runs on first use of SilverLayer, so Application.Current.RootVisual must already be set.
		/// The root handler is added with handledEventsToo set, so clicks that controls have
		/// already handled still reach it.
		/// </summary>
		static SilverLayer()
		{
			OverlayStyleProperty = DependencyProperty.Register("OverlayStyle", typeof(Style), typeof(SilverLayer), new PropertyMetadata(null, OnOverlayStylePropertyChanged));
			AutoCloseProperty = DependencyProperty.Register("AutoClose", typeof(bool), typeof(SilverLayer), new PropertyMetadata(false, OnAutoHidePropertyChanged));
			ShowOverlayProperty = DependencyProperty.Register("ShowOverlay", typeof(bool), typeof(SilverLayer), new PropertyMetadata(false, OnShowOverlayPropertyChanged));

			registeredAutoCloseLayers = new List<SilverLayer>();
			Application.Current.RootVisual.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnRootMouseLeftButtonDown), true);
		}




		private static List<SilverLayer> registeredAutoCloseLayers;
		/// <summary>
		/// One static list is shared by all layers; adding a layer twice is ignored, so each layer
		/// appears in it at most once.
		/// </summary>
		private static void RegisterForAutoClose(SilverLayer layer)
		{
			if (registeredAutoCloseLayers.Contains(layer))
				return;

			registeredAutoCloseLayers.Add(layer);
		}
		private static void UnregisterForAutoClose(SilverLayer layer)
		{
			if (!registeredAutoCloseLayers.Contains(layer))
				return;

			registeredAutoCloseLayers.Remove(layer);
		}

		private static void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
		{
			// Converts the event args to a GlobalPoint to test the click against each content's
			// bounds.
			GlobalPoint globalPoint = (GlobalPoint)args;

			// ToArray copies the matches first, because Close unregisters layers and would
			// otherwise change the list during enumeration. A layer with null content is never
			// auto-closed.
			foreach (SilverLayer layer in registeredAutoCloseLayers.Where(l => (l.content != null) && !globalPoint.IsInside(l.content) && IsTopLevel(l)).ToArray())
				layer.Close();
		}
		/// <summary>
		/// Without a layer manager every layer counts as top-level, so one click closes every
		/// registered layer whose content it misses.
		/// </summary>
		private static bool IsTopLevel(SilverLayer layer)
		{
			if (Application.Current.RootVisual is ISilverLayerManager)
			{
				ISilverLayerManager mgr = (ISilverLayerManager)Application.Current.RootVisual;
				return mgr.IsTopLevel(layer);
			}

			return true;
		}

		public bool IsShown
		{
			get
			{
				return shown;
			}
		}

		/// <summary>
		/// FindFirstChild picks the first Control under content; when none is found, focus is left
		/// unchanged.
		/// </summary>
		private void FocusContent()
		{
			Control controlToFocus =  this.content.FindFirstChild<Control>();

			if (controlToFocus != null)
				controlToFocus.Focus();
		}

	}
}
