/*
 * A card control that shows one designer folder item, taken from its DataContext, with a
 * thumbnail, tags and edit and preview buttons, and opens an action menu when clicked. The
 * thumbnail is read from the local cache under "thumb_<EntityId>". If it is not cached, a worker
 * thread fetches it from configuration storage and caches it, and the PNG is then decoded on the
 * UI thread. Mouse-over and menu visibility together drive AreActionsVisible and the Hover/Normal
 * visual state. Menu and preview code hops threads: action headers are fetched off the UI thread,
 * and menus are built and actions run back on it. OnApplyTemplate rewires template parts,
 * detaching handlers from old parts before attaching to new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using TorveNor.SL;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Actions;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.LocalServices;
using ImageTools;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = "PreviewButton", Type = typeof(Button))]
	[TemplateVisualState(Name = VisualState_Hover, GroupName = "Common")]
	[TemplatePart(Name = "Tags", Type = typeof(CompactTagsView))]
	[TemplatePart(Name = "Top", Type = typeof(FrameworkElement))]
	[TemplateVisualState(Name = VisualState_Normal, GroupName = "Common")]
	[TemplatePart(Name = "LayoutRoot", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "EditButton", Type = typeof(Button))]
	public sealed class DesignerElementView : ContentControl, INotifyPropertyChanged
	{
		private const string VisualState_Normal = "Normal";
		private const string VisualState_Hover = "Hover";

		/// <summary>
		/// Starts empty so the first UpdateVisualState always calls GoToState; OnApplyTemplate
		/// clears it again so a new template gets its state applied.
		/// </summary>
		private string lastVisualState = string.Empty;

		private BitmapSource thumbnail;

		private FrameworkElement layoutRoot;
		private FrameworkElement top;
		private CompactTagsView tags;

		private Button editButton;
		private Button previewButton;

		private bool mouseOver = false;
		private bool menuVisible = false;
		private bool showThumbnail = true;

		/// <summary>
		/// Set when a button is pressed on LayoutRoot and cleared on a matching release; a release
		/// with no recorded press is ignored.
		/// </summary>
		private GlobalPoint mouseDownLocation = null;
		private GlobalPoint mouseRightDownLocation = null;

		public DesignerElementView()
		{
			// Matches the initial showThumbnail value of true; ShowThumbnail switches between this
			// style and the small one.
			ThemeManager.SetStyleKey(this, "DefaultDesignerElementViewStyle");

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		public bool ShowThumbnail
		{
			get { return this.showThumbnail; }
			set
			{
				if (this.showThumbnail == value)
					return;

				// The assignment inside the condition stores the new value and selects the style:
				// true gives the default style, false the small one.
				if (this.showThumbnail = value)
					ThemeManager.SetStyleKey(this, "DefaultDesignerElementViewStyle");
				else
					ThemeManager.SetStyleKey(this, "SmallDesignerElementViewStyle");

				this.OnPropertyChanged("ShowThumbnail");
			}
		}

		/// <summary>
		/// Cached bytes are decoded at once on the UI thread; only a cache miss starts
		/// LoadThumbnail on a worker thread. Nothing happens when the DataContext is not a
		/// DesignerFolderItem.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			DesignerFolderItem folderItem = DesignerItem;
			if (folderItem == null)
				return;

			string thumbFileName = string.Format("thumb_{0}", folderItem.EntityId);
			byte[] bits = LocalServicesHelper.CachingService.GetData<byte[]>(thumbFileName);
			if (bits == null || bits.Length == 0)
			{
				SilverDispatcher.StartSafeThread(this.LoadThumbnail);
			}
			else
			{
				this.SetThumbnail(bits);
			}
		}

		/// <summary>
		/// Can be called from any thread: off the UI thread it re-sends itself with the same bytes
		/// and returns. Null or empty data leaves the current thumbnail unchanged. Data that fails
		/// to decode as PNG sets Thumbnail to null.
		/// </summary>
		private void SetThumbnail(byte[] data)
		{
			if (data == null || data.Length == 0)
				return;

			// this causes a violation when called from a worker thread
			if(!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(SetThumbnail, data);
				return;
			}

			ImageTools.IO.Png.PngDecoder decoder = new ImageTools.IO.Png.PngDecoder();
			ImageTools.ExtendedImage image = new ImageTools.ExtendedImage();
			using (System.IO.MemoryStream readStream = new System.IO.MemoryStream(data, false))
			{
				try
				{
					decoder.Decode(image, readStream);
				}
				catch (Exception)
				{
					image = null;
				}
			}
			this.Thumbnail = (image != null) ? image.ToBitmap() : null;
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Drops the bitmap while the control is out of the tree; the next Loaded reloads it
			// from the cache or the service.
			Thumbnail = null;
		}

		public DesignerFolderItem DesignerItem
		{
			// Null whenever the DataContext is not a DesignerFolderItem, so callers that
			// dereference it assume a bound item.
			get { return base.DataContext as DesignerFolderItem; }
		}
		public string DesignerItemType
		{
			get { return this.DesignerItem == null ? string.Empty : GetDesignerItemType(this.DesignerItem.ElementType); }
		}

		/// <summary>
		/// Joins the type names with a comma and a space, e.g. {"Form","Report"} gives "Form,
		/// Report"; null or empty input gives an empty string.
		/// </summary>
		public static string GetDesignerItemType(string[] types)
		{
			return (types == null || types.Length == 0) ? string.Empty : string.Join(", ", types);
		}

		public BitmapSource Thumbnail
		{
			get { return thumbnail; }
			set
			{
				thumbnail = value;
				this.OnPropertyChanged("Thumbnail");
			}
		}

		/// <summary>
		/// Runs on a worker thread. DesignerItem is read through Send because the DataContext
		/// belongs to the UI thread. The cache is checked again before the service call, and
		/// fetched bytes are stored under the key OnLoaded reads, so later loads skip the service.
		/// Items whose HasThumbnail is false are never fetched.
		/// </summary>
		private void LoadThumbnail()
		{
			DesignerFolderItem designerItem = null;
			SilverDispatcher.Send(() => designerItem = this.DesignerItem);

			if (designerItem != null && designerItem.HasThumbnail)
			{
				string thumbFileName = string.Format("thumb_{0}", designerItem.EntityId);
				byte[] bits = LocalServicesHelper.CachingService.GetData<byte[]>(thumbFileName);
				if (bits == null || bits.Length == 0)
				{
					IConfigurationStorageService service = ConfigurationStorageService.Instance;
					bits = service.GetThumbnail(SilverServices.Context, designerItem.EntityId);

					LocalServicesHelper.CachingService.StoreData(thumbFileName, bits);
				}

				SetThumbnail(bits);
			}
		}

		/// <summary>
		/// Also raises AreActionsVisible, which is derived from this flag and IsMenuVisible, and
		/// refreshes the visual state; setting the same value does nothing.
		/// </summary>
		public bool IsMouseOver
		{
			get { return this.mouseOver; }
			set
			{
				if (this.mouseOver == value)
					return;

				this.mouseOver = value;
				this.OnPropertyChanged("IsMouseOver");
				this.OnPropertyChanged("AreActionsVisible");
				UpdateVisualState();
			}
		}

		public bool IsMenuVisible
		{
			get { return this.menuVisible; }
			set
			{
				if (this.menuVisible == value)
					return;

				this.menuVisible = value;
				this.OnPropertyChanged("IsMenuVisible");
				this.OnPropertyChanged("AreActionsVisible");
				UpdateVisualState();
			}
		}

		public bool HasThumbnail
		{
			get { return this.DesignerItem != null && this.DesignerItem.HasThumbnail; }
		}
		public bool AreActionsVisible
		{
			get { return this.IsMouseOver || this.IsMenuVisible; }
		}
		public bool HasEditAction
		{
			get { return this.DesignerItem.EditAction != null; }
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		/// <summary>
		/// Case-insensitive substring match on the item name: a filter of "rep" keeps "Monthly
		/// Report". A blank filter keeps every element, and an element with no bound item is
		/// collapsed by any non-blank filter. Visibility is written only when it changes.
		/// </summary>
		internal void Filter(string nameFilter)
		{
			bool keep = false;
			if (string.IsNullOrWhiteSpace(nameFilter)
				|| ((this.DesignerItem != null)
					&& (this.DesignerItem.Name ?? string.Empty).ToLowerInvariant().Contains(nameFilter.ToLowerInvariant())))
				keep = true;

			if (keep && this.Visibility != System.Windows.Visibility.Visible)
				this.Visibility = System.Windows.Visibility.Visible;
			else if (!keep && this.Visibility != System.Windows.Visibility.Collapsed)
				this.Visibility = System.Windows.Visibility.Collapsed;
		}

		#region Events and Overrides

		/// <summary>
		/// LayoutRoot and Tags are rewired only when the template returns a different instance. The
		/// two buttons are always detached and then attached again, so handlers never stack up over
		/// repeated template applications.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			FrameworkElement temp = this.GetTemplateChild("LayoutRoot") as FrameworkElement;
			if (temp != this.layoutRoot)
			{
				if (this.layoutRoot != null)
				{
					this.layoutRoot.MouseEnter -= OnLayoutRootMouseEnter;
					this.layoutRoot.MouseLeftButtonUp -= OnMouseLeftButtonUp;
					this.layoutRoot.MouseLeftButtonDown -= OnMouseLeftButtonDown;
					this.layoutRoot.MouseRightButtonDown -= OnMouseRightButtonDown;
					this.layoutRoot.MouseRightButtonUp -= OnMouseRightButtonUp;
					this.layoutRoot.MouseLeave -= OnLayoutRootMouseLeave;
					
				}

				this.layoutRoot = temp;

				if (this.layoutRoot != null)
				{
					this.layoutRoot.MouseEnter += OnLayoutRootMouseEnter;
					this.layoutRoot.MouseLeftButtonDown += OnMouseLeftButtonDown;
					this.layoutRoot.MouseLeftButtonUp += OnMouseLeftButtonUp;
					this.layoutRoot.MouseRightButtonUp += OnMouseRightButtonUp;
					this.layoutRoot.MouseRightButtonDown += OnMouseRightButtonDown;
					this.layoutRoot.MouseLeave += OnLayoutRootMouseLeave;
				}
			}

			this.top = this.GetTemplateChild("Top") as FrameworkElement;
			var temp3 = this.GetTemplateChild("Tags") as CompactTagsView;
			if (temp3 != this.tags)
			{
				if (this.tags != null)
				{
					this.tags.TagsChanged -= OnTagsChanged;
				}

				this.tags = temp3;

				if (this.tags != null)
				{
					// Tags are initialized only if the item is already bound when the template is
					// applied.
					DesignerFolderItem folderItem = this.DesignerItem;
					if (folderItem != null)
						this.tags.Initialize(folderItem.EntityId, folderItem.EntityTypeName, folderItem.EntityShortTypeName, folderItem.Tags);
					this.tags.TagsChanged += OnTagsChanged;
				}
			}

			if (this.editButton != null)
				this.editButton.Click -= OnEditButtonClick;
			this.editButton = this.GetTemplateChild("EditButton") as Button;
			if (this.editButton != null)
				this.editButton.Click += OnEditButtonClick;

			if (this.previewButton != null)
				this.previewButton.Click -= OnPreviewButtonClick;
			this.previewButton = this.GetTemplateChild("PreviewButton") as Button;
			if (this.previewButton != null)
				this.previewButton.Click += OnPreviewButtonClick;

			// force the visual state to reset
			this.lastVisualState = string.Empty;
			UpdateVisualState();
		}

		/// <summary>
		/// Writes the new tags back onto the bound item, then notifies the enclosing
		/// IDesignerElementContainer if the provider lookup finds one.
		/// </summary>
		private void OnTagsChanged(CompactTagsView sender, CompactTagsViewEventArgs args)
		{
			this.DesignerItem.Tags = args.NewTags;

			IDesignerElementContainer container = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<IDesignerElementContainer>(this);
			if (container != null)
				container.ElementTagsChanged(this, args);
		}

		private void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
		{
			this.IsMouseOver = true;
		}

		private void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
		{
			this.IsMouseOver = false;
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Records where the press happened and which element it started on, so the release can
			// be checked against it.
			this.mouseDownLocation = (GlobalPoint)e;
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.mouseDownLocation == null)
				return;

			// Presses that begin inside the tags view are left to that view and do not open a
			// menu.
			UIElement source = mouseDownLocation.SourceElement;
			if (this.tags != null && Extenders.IsChildOf(source, this.tags))
				return;

			Point downPoint = this.mouseDownLocation.GetPoint(this);
			Point currentPoint = e.GetPosition(this);
			this.mouseDownLocation = null;

			// A release counts as a click only when it lands on exactly the same point as the
			// press in this control's coordinates, so any drag cancels it.
			if (downPoint.X == currentPoint.X && downPoint.Y == currentPoint.Y)
			{
				// In the thumbnail style a click opens the menu. In the small style it runs the
				// default grid action if there is one, and otherwise opens the menu.
				this.ShowMenu(!this.ShowThumbnail);
			}
		}

		private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.mouseRightDownLocation = (GlobalPoint)e;
			// Marking the right press handled is what lets Silverlight raise MouseRightButtonUp
			// for this element, instead of showing its own context menu.
			e.Handled = true;
		}

		private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.mouseRightDownLocation == null)
				return;

			UIElement source = mouseRightDownLocation.SourceElement;
			if (this.tags != null && Extenders.IsChildOf(source, this.tags))
				return;

			Point downPoint = this.mouseRightDownLocation.GetPoint(this);
			Point currentPoint = e.GetPosition(this);
			this.mouseRightDownLocation = null;

			if (downPoint.X == currentPoint.X && downPoint.Y == currentPoint.Y)
			{
				// A right click never runs the default action; the menu is anchored at the cursor
				// and opens to the right and below.
				this.ShowMenu(this.DesignerItem, false, (x) =>
				{
					x.StickTo = (GlobalPoint) e;
					x.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					x.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				});
				e.Handled = true;
			}
		}

		private void OnEditButtonClick(object sender, RoutedEventArgs e)
		{
			ActionHelper.ExecuteCommand(this.DesignerItem.EditAction, SilverServices.Context, this.DesignerItem.EntityTypeName, this.DesignerItem.EntityId, this.DesignerItem.EntityFolderId);
		}

		private void OnPreviewButtonClick(object sender, RoutedEventArgs e)
		{
			this.ShowPreview(this.DesignerItem);
		}

		/// <summary>
		/// When called on the UI thread, restarts itself on a worker thread and returns. The worker
		/// fetches the action headers and takes the first preview action, which then runs back on
		/// the UI thread through Send. With no preview action, nothing happens.
		/// </summary>
		private void ShowPreview(DesignerFolderItem folderItem)
		{
			if(SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread<DesignerFolderItem>(this.ShowPreview, folderItem);
				return;
			}

			var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new TorveNor.ServiceLayer.Actions.EntityActionType[1], folderItem.EntityTypeName, folderItem.EntityId) ?? new TorveNor.ServiceLayer.Actions.ActionHeader[] { };
			TorveNor.ServiceLayer.Actions.ActionHeader action = actions.FirstOrDefault(a => a.IsViewElementPreviewAction);
			if(action != null)
			{
				SilverDispatcher.Send(ActionHelper.ExecuteCommand, action, SilverServices.Context, folderItem.EntityTypeName, folderItem.EntityId, folderItem.EntityFolderId);
			}
		}

		/// <summary>
		/// Together the three ShowMenu overloads hop threads: this one reads DesignerItem on the UI
		/// thread, the next fetches action headers on a worker thread, and the last builds and
		/// shows the menu on the UI thread.
		/// </summary>
		private void ShowMenu(bool runDefault)
		{
			if(!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.SafeSend(this.ShowMenu, runDefault);
				return;
			}

			this.ShowMenu(this.DesignerItem, runDefault, null);
		}

		private void ShowMenu(DesignerFolderItem folderItem, bool runDefault, Action<ContextMenuView> menuSetupCallback)
		{
			if(SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread<DesignerFolderItem, bool, Action<ContextMenuView>>(this.ShowMenu, folderItem, runDefault, menuSetupCallback);
				return;
			}

			var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new TorveNor.ServiceLayer.Actions.EntityActionType[1], folderItem.EntityTypeName, folderItem.EntityId) ?? new TorveNor.ServiceLayer.Actions.ActionHeader[] { };

			this.ShowMenu(actions, runDefault, menuSetupCallback);
		}

		private void ShowMenu(TorveNor.ServiceLayer.Actions.ActionHeader[] actions, bool runDefault, Action<ContextMenuView> menuSetupCallback)
		{
			if(!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.SafeSend(this.ShowMenu, actions, runDefault, menuSetupCallback);
				return;
			}

			// When a default grid action exists it runs and no menu is shown; otherwise control
			// falls through to the menu.
			if (runDefault)
			{
				var action = actions.FirstOrDefault(a => a.IsDefaultGridAction);
				if (action != null)
				{
					ActionHelper.ExecuteCommand(action, SilverServices.Context, this.DesignerItem.EntityTypeName, this.DesignerItem.EntityId, this.DesignerItem.EntityFolderId);
					return;
				}
			}

			List<ContextMenuItem> items = new List<ContextMenuItem>();

			// The preview action, if present, goes first followed by a separator, and the
			// remaining actions are listed after it without repeating it.
			var previewAction = actions.FirstOrDefault(a => a.IsViewElementPreviewAction);
			if (previewAction != null)
			{
				items.AddRange(ContextMenuItemsBuilder.BuildActions(new TorveNor.ServiceLayer.Actions.ActionHeader[] { previewAction }, this.DesignerItem.EntityTypeName, this.DesignerItem.EntityId, this.DesignerItem.EntityFolderId, true, false, false));
				items.Add(ContextMenuItem.SeparatorItem);
			}

			items.AddRange(ContextMenuItemsBuilder.BuildActions(actions.Where(a => !a.IsViewElementPreviewAction), this.DesignerItem.EntityTypeName, this.DesignerItem.EntityId, this.DesignerItem.EntityFolderId, this.DesignerItem == null, false, false));

			ContextMenuView menu = new ContextMenuView(items);
			menu.AutoCloseMenu = true;
			menu.AutoHideMenu = true;
			// The handler detaches itself and clears IsMenuVisible, which ends the Hover state
			// kept while the menu was open.
			menu.MenuHidden += this.OnContextMenuHidden;
			menu.Highlighted = true;
			if(menuSetupCallback == null)
			{
				// Without a setup callback the menu is anchored to the Top part, else LayoutRoot,
				// else the control itself, with the third offset argument 5 in the thumbnail style
				// and -1 in the small style.
				menu.StickTo = GlobalRelativePoint.Create(this.top ?? this.layoutRoot ?? this, double.NaN, double.NaN, this.ShowThumbnail ? 5 : -1, double.NaN);
				menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				menu.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				menu.HasLeftConnector = true;
			}
			else
				menuSetupCallback(menu);

			// Set before Show, so the element stays in Hover while the menu is open even after the
			// mouse leaves it.
			this.IsMenuVisible = true;
			menu.Show();
		}

		private void OnContextMenuHidden(object sender, EventArgs e)
		{
			if(sender is ContextMenuView)
				((ContextMenuView)sender).MenuHidden -= this.OnContextMenuHidden;
			this.IsMenuVisible = false;
		}

		#endregion

		#region UpdateVisualState

		/// <summary>
		/// Hover applies while either the mouse is over the element or its menu is open. GoToState
		/// runs only when the state differs from the last one applied.
		/// </summary>
		private void UpdateVisualState()
		{
			string newVisualState = string.Empty;
			if (this.IsMouseOver || this.IsMenuVisible)
				newVisualState = VisualState_Hover;
			else
				newVisualState = VisualState_Normal;

			if (this.lastVisualState != newVisualState)
			{
				VisualStateManager.GoToState(this, this.lastVisualState = newVisualState, true);
			}
		}
		#endregion
	}
}
