/*
 * A templated popup menu for the Intellibox editor that shows ContextMenuItem entries inside an
 * IntelliboxContextMenuLayer attached to the editor. Show sizes the menu from the room around the
 * anchor point and opens the layer. When the layer's size changes, the height is shrunk to fit the
 * item count and the menu may be flipped above the point, with connector flags telling the
 * template which edge to draw. Keys and clicks coming from the PART_Items list, or passed to the
 * internal handlers, raise ItemSelected with the chosen item's DataContext and close the menu.
 * Editor must be set before Show, and closing the layer clears Editor and Range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
	/// <summary>
	/// Context Menu for Intellibox
	/// </summary>
	[TemplatePart(Name = "PART_Items", Type = typeof(IntelliboxMenuItems))]
	public class IntelliboxContextMenu : Control, INotifyPropertyChanged
	{
		private IntelliboxContextMenuLayer menuLayer;
		private IntelliboxMenuItems items;
		private SelectorSelectionAdapter selectionAdapter;

		public event EventHandler<IntelliboxMenuItemEventArgs> ItemSelected;

		/// <summary>
		/// Item Source of Menu
		/// </summary>
		public List<ContextMenuItem> ItemsSource { get; private set; }
		bool showTopConnector;
		public bool ShowTopConnector
		{
			get
			{
				return this.showTopConnector;
			}
			set
			{
				this.showTopConnector = value;
				this.OnPropertyChanged("ShowTopConnector");
			}
		}
		bool showBottomConnector;
		public bool ShowBottomConnector
		{
			get
			{
				
				return this.showBottomConnector;
			}
			set
			{
				this.showBottomConnector = value;
				this.OnPropertyChanged("ShowBottomConnector");
			}
		}

		/// <summary>
		/// The anchor from the last Show call, reused by RecomputeLayerPosition when the height
		/// changes.
		/// </summary>
		private Point currentPoint;

		public IntelliboxContextMenu()
		{
			this.ItemsSource = new List<ContextMenuItem>();
		}

		public IntelliboxContextMenu(IEnumerable<ContextMenuItem> items)
			: this()
		{
			this.ItemsSource.AddRange(items);
		}

		public Intellibox Editor { get; set; }
		public C1TextRange Range { get; set; }

		/// <summary>
		/// Shows Menu
		/// </summary>
		/// <param name="point">Point to attach Menu on</param>
		public void Show(Point point)
		{
			currentPoint = point; //retain values for computing when height dynamically changes
			if (this.Editor == null)
				return; //don't show menu if editor context is null
			else if (this.menuLayer != null && this.menuLayer.IsShown)
			{
				// The AfterClose handler is removed before closing the old layer so that closing
				// does not null Editor and Range while a new menu is opening.
				this.menuLayer.AfterClose -= OnLayerAfterClose;
				this.menuLayer.Close();
			}
			// Height becomes the larger of the space above and below the anchor, minus 25. With
			// the editor at Y 100, an anchor Y of 50 and a root height of 600, h1 is 150 and h2 is
			// 450, so Height is 425.
			if (Editor != null && !Editor.IsContextMenuStyleSet)
			{
				var vis = Editor.TransformToVisual(Application.Current.RootVisual);
				Point p = vis.Transform(new Point(0, 0));
				Rect visibleAreaRank = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
				double h1 = p.Y + currentPoint.Y; //height from source
				double h2 = visibleAreaRank.Height - h1; //height from point to screen bottom

				if (h2 > h1)
				{
					Height = h2 - 25;
				}
				else
				{
					Height = h1 - 25;
				}
				Width = 400;
			}
			// The editor's style flag is reset on every Show, so a skipped sizing step applies
			// only to the one call after the flag was set.
			Editor.ClearIsContextMenuStyleSet();

			// A new layer is made for each Show. The SizeChanged hook is what later triggers
			// fitting and flipping.
			this.menuLayer = new IntelliboxContextMenuLayer() { AutoClose = true, Content = this };
			this.menuLayer.SizeChanged += OnSizeChanged;
			this.menuLayer.SetLayout(Editor, point.X, point.Y, Double.NaN, Double.NaN, false, false, HorizontalAlignment.Left, VerticalAlignment.Top);
			this.menuLayer.AfterClose += OnLayerAfterClose;
			
			this.menuLayer.Show();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
		{
			double actualHeight = ((IntelliboxContextMenuLayer)sender).Content.ActualHeight;
			if (items != null)
			{
				int count = this.items.Items.Count;
				// Rows are assumed to be 19 pixels high with 20 pixels of padding, so 5 items give
				// 115. The menu only ever shrinks here, and shrinking forces the position to be
				// recomputed.
				double calcItems = count * 19 + 20;
				if (calcItems < this.Height)
				{
					this.Height = actualHeight = calcItems;
					this.isLayerRecomputed = false;
				}
			}
			RecomputeLayerPosition(actualHeight);

		}

		private void OnLayerAfterClose(object sender, SilverLayerEventArgs args)
		{
			// Clearing Editor and Range ends the menu's link to the editor; Show must be called
			// again with Editor set.
			this.menuLayer.AfterClose -= this.OnLayerAfterClose;
			this.Range = null;
			this.Editor = null;
		}
		/// <summary>
		/// Closes Context Menu
		/// </summary>
		public void Close()
		{
			if (this.menuLayer != null)
				this.menuLayer.Close();
		}

		/// <summary>
		/// Determines whether Context menu is visible
		/// </summary>
		public Boolean IsShown
		{
			get
			{
				return (this.menuLayer != null && this.menuLayer.IsShown);
			}
		}

		/// <summary>
		/// Handlers on a previous PART_Items are detached before the new template part is taken, so
		/// a replaced template never leaves two lists raising events.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (this.items != null)
			{
				this.items.Owner = null;
				this.selectionAdapter = null;
				this.items.SelectionChanged -= this.OnItemSelectionChanged;
				this.items.MouseLeftButtonUp -= this.OnItemLeftButtonUp;
			}

			this.items = (IntelliboxMenuItems)this.GetTemplateChild("PART_Items");

			if (this.items != null)
			{
				this.items.Owner = this;
				this.selectionAdapter = new SelectorSelectionAdapter(this.items);
				this.items.SelectionChanged += this.OnItemSelectionChanged;
				this.items.MouseLeftButtonUp += this.OnItemLeftButtonUp;
			}
		}

		internal void HandleKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Escape:
					{
						this.Close();
						e.Handled = true;
					}
					break;

				// Tab only moves selection to the first item when the menu is shown and has
				// entries; the key itself is left unhandled.
				case Key.Tab:
					{
						// have to set here for proper keyboard selection handling
						if (this.menuLayer.IsShown)
						{
							if (this.ItemsSource.Count > 0)
								this.items.SelectedIndex = 0;
						}
					}
					break;

				case Key.Enter:
					{
						// ItemSelected is raised before Close, while the selected container still
						// exists.
						this.OnItemSelected();
						this.Close();
						e.Handled = true;
					}
					break;

				default:
					{
						// Other keys, such as arrows, go to the selection adapter that wraps the
						// list.
						if (this.menuLayer.IsShown &&
							this.selectionAdapter != null)
							this.selectionAdapter.HandleKeyDown(e);
					}
					break;
			}
		}

		/// <summary>
		/// Called by the list for keys it did not handle. Only Escape acts here, closing the menu.
		/// </summary>
		internal void HandleKey(object sender, KeyEventArgs e)
		{
			if (!e.Handled)
			{
				switch (e.Key)
				{
					case Key.Escape:
						{
							this.Close();
							e.Handled = true;
						}
						break;
				}
			}
		}

		internal void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Raises ItemSelected but does not close the menu; closing on click is left to
			// OnItemLeftButtonUp.
			if (!e.Handled)
				this.OnItemSelected();
		}

		void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		void OnItemLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.OnItemSelected();
			this.Close();
		}

		void OnItemSelected()
		{
			// Nothing is raised when there are no subscribers or no item is selected.
			if (this.ItemSelected != null && this.items.SelectedMenuItem != null)
				this.ItemSelected(this, new IntelliboxMenuItemEventArgs() { ContextMenuItem = (ContextMenuItem)this.items.SelectedMenuItem.DataContext });
		}

		/// <summary>
		/// Marks that the layer has been placed for the current vertical anchor. It is reset when
		/// the anchor moves or the height shrinks.
		/// </summary>
		private bool isLayerRecomputed;
		private double layerOffsetTop;

		private void RecomputeLayerPosition(double actualHeight)
		{
			C1TextRange range = Range;
			Intellibox editor = Editor;
			// Editor and Range are captured first because reopening the layer below can clear
			// them.
			var vis = Editor.TransformToVisual(Application.Current.RootVisual);
			Point p = vis.Transform(new Point(0, 0));
			double pY = p.Y + currentPoint.Y;
			Rect visibleAreaRank = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
			if (!object.Equals(pY, this.layerOffsetTop))
			{
				// Adjust bubble position depending on source point relative to root visual point
				this.layerOffsetTop = pY;
				this.isLayerRecomputed = false;
			}

			if (!this.isLayerRecomputed)
			{
				// If the menu would run past the bottom of the root visual, it is moved above the
				// anchor by its height plus 25, and the bottom connector is shown instead of the
				// top one.
				if (pY + actualHeight > visibleAreaRank.Height)
				{
					menuLayer.SetLayout(Editor, currentPoint.X, currentPoint.Y - (actualHeight + 25), Double.NaN, Double.NaN, false, false,
									HorizontalAlignment.Left, VerticalAlignment.Top);
					this.ShowBottomConnector = true;
					this.ShowTopConnector = false;
				}
				else
				{
					this.ShowTopConnector = true;
					this.ShowBottomConnector = false;
				}
				
				// Range and Editor are restored after Close because OnLayerAfterClose, still
				// subscribed to this layer, nulls both.
				if (this.menuLayer.IsShown)
				{
					this.menuLayer.Close();
					this.Range = range;
					this.Editor = editor;
				}

				this.menuLayer.Show();
				this.isLayerRecomputed = true;
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;

		void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
