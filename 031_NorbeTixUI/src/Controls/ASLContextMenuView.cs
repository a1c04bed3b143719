using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Themes;
using TorveNor.SL;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using NorbeTix.UI.Actions;

namespace NorbeTix.UI.Controls
{
    #region ContextMenuItemView
    /// <summary>
    /// The visual states are mutually exclusive. Disabled overrides MouseOver, which overrides
    /// Normal.
    /// </summary>
    [TemplatePart(Name = "Selector", Type = typeof(FrameworkElement))]
    [TemplateVisualState(GroupName = "Common", Name = "Normal")]
    [TemplateVisualState(GroupName = "Common", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "Common", Name = "Disabled")]
	public class ContextMenuItemView : ContentControl, INotifyPropertyChanged, IDisposable
	{
		ContextMenuItem item;
		FrameworkElement selector;
		ContextMenuView menu;
		SilverTextBlock label;
		Button addToFavButton, editFavButton;
		
		string lastVisualState = string.Empty;
		bool isMouseOver = false;

		/// <summary>
		/// Subscribes to both the item and the menu. Unloaded disposes the view, which detaches
		/// those handlers and clears both references.
		/// </summary>
		internal ContextMenuItemView(ContextMenuView view, ContextMenuItem item)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (item == null)
				throw new ArgumentNullException("item");

			this.item = item;
			this.item.PropertyChanged += OnItemPropertyChanged;
			this.menu = view;

			// An overridden style key is applied once here and marks the view so RefreshStyleKey
			// never replaces it later.
			if (item.OverridenStyleKey != null)
			{
				StyleOverriden = true;
				ThemeManager.SetStyleKey(this, item.OverridenStyleKey);
			}

			RefreshStyleKey();
			menu.PropertyChanged += OnMenuPropertyChanged;
			// The style key is refreshed again on Loaded, after the menu's style keys are
			// available.
			Loaded += delegate { RefreshStyleKey(); };
			Unloaded += delegate { Dispose(); };
		}

		#region Control Implementation

		/// <summary>
		/// Template parts can change when the template is reapplied. Handlers are moved from the
		/// old parts to the new ones so clicks are never counted twice.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// unsubscribe the events on the previous instance of the control part
			if (selector != null)
			{
				selector.MouseLeftButtonDown -= OnSelectorMouseLeftButtonDown;
				selector.MouseMove -= OnSelectorMouseMove;
				selector.MouseLeftButtonUp -= OnSelectorMouseLeftButtonUp;
			}

			// get the new control part and subscribe its events
			selector = GetTemplateChild("Selector") as FrameworkElement;
			if (selector != null)
			{
				selector.MouseLeftButtonDown += OnSelectorMouseLeftButtonDown;
				selector.MouseMove += OnSelectorMouseMove;
				selector.MouseLeftButtonUp += OnSelectorMouseLeftButtonUp;
			}

			// The label gets down/up handlers but no MouseMove, so hovering is tracked only
			// through the selector.
			if (label != null)
			{
				label.MouseLeftButtonDown -= OnSelectorMouseLeftButtonDown;
				label.MouseLeftButtonUp -= OnSelectorMouseLeftButtonUp;
			}
			label = GetTemplateChild("Label") as SilverTextBlock;
			if (label != null)
			{
				label.MouseLeftButtonDown += OnSelectorMouseLeftButtonDown;
				label.MouseLeftButtonUp += OnSelectorMouseLeftButtonUp;
			}

			if (addToFavButton != null)
				addToFavButton.Click -= OnAddToFavButtonClick;
			addToFavButton = GetTemplateChild("addToFavButton") as Button;
			if (addToFavButton != null)
				addToFavButton.Click += OnAddToFavButtonClick;

			if (editFavButton != null)
				editFavButton.Click -= OnEditFavButtonClick;
			editFavButton = GetTemplateChild("editFavButton") as Button;
			if (editFavButton != null)
				editFavButton.Click += OnEditFavButtonClick;

			// force the state to change
			lastVisualState = string.Empty;
			RefreshVisualState();
		}

		// route the mouse events to the view control
		private void OnSelectorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			((UIElement)e.OriginalSource).CaptureMouse();
		}

		private void OnSelectorMouseMove(object sender, MouseEventArgs e)
		{
			if (selector == null || item.IsSeparator)
				return;

			// Mouse capture keeps events coming after the pointer leaves, so the hit test decides
			// whether the pointer is really inside.
			if (((GlobalPoint)e).IsInside(selector))
			{
				menu.ItemHovered(this);
			}
		}

		private void OnSelectorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			((UIElement)e.OriginalSource).ReleaseMouseCapture();

			if (selector == null || item.IsSeparator)
				return;

			// The first release over a not-yet-hovered item only hovers it. A release on an item
			// already hovered selects it.
			if (((GlobalPoint)e).IsInside(selector))
			{
				if (!MouseOver)
					menu.ItemHovered(this);
				else
					menu.ItemSelected(this);
			}
		}
		/// <summary>
		/// Both favorite buttons run the same lookup and execute the first action returned.
		/// </summary>
		private void OnAddToFavButtonClick(object sender, RoutedEventArgs e)
		{
			ExecuteFavoriteActionOnAction();
		}
		private void OnEditFavButtonClick(object sender, RoutedEventArgs e)
		{
			
			ExecuteFavoriteActionOnAction();
		}

		/// <summary>
		/// Runs on a background thread. The item is read inside the delegate, so a Dispose before
		/// it runs leaves item null.
		/// </summary>
		private void ExecuteFavoriteActionOnAction()
		{
			SilverDispatcher.StartThread(delegate
			{
				IFolderService serviceClient = SilverServices.FolderService;
				var context = SilverServices.Context;
				BaseActionType[] actions = serviceClient.GetActionsForAnyEntity(context, new EntityActionType[1], typeof(ActionsForActionHeader).FullName, item.ActionReferenceId);



				// When no action is returned, nothing happens.
				if (actions != null && actions.Length > 0)
					ActionHelper.ExecuteCommand(actions[0], SilverServices.Context, null, null, null);

			});
		}

		private void RefreshVisualState()
		{
			string state = "Normal";

			if (isMouseOver)
				state = "MouseOver";

			if (item != null && item.Disabled)
				state = "Disabled";

			// Skips redundant transitions. The assignment inside the call updates the cache before
			// the state change.
			if (lastVisualState != state)
			{
				VisualStateManager.GoToState(this, lastVisualState = state, true);
			}
		}

		/// <summary>
		/// On menu property changed
		/// </summary>
		private void OnMenuPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Highlighted")
				RefreshStyleKey();

			// HasIcon depends on the menu's HasIcons, so its change is re-announced for this view.
			if (e.PropertyName == "HasIcons")
			{
				RefreshStyleKey();
				OnPropertyChanged("HasIcon");
			}
		}
		/// <summary>
		/// On item property changed
		/// </summary>
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Disabled")
			{
				RefreshVisualState();
				OnPropertyChanged("Disabled");
			}
			else if (e.PropertyName == "Items")
			{
				OnPropertyChanged("HasSubItems");
			}
			else if (e.PropertyName == "IsFavorite" || e.PropertyName == "CanBeFavorite")
			{
				OnPropertyChanged("ShowAddFavorite");
				OnPropertyChanged("ShowEditFavorite");
				OnPropertyChanged("IsFavorite");
				OnPropertyChanged("IsRootFavorite");
			}

			// if there is any change in the item the UI will be refreshed completelly
			OnPropertyChanged("Item");
		}

		/// <summary>
		/// Separator, then section title, then ordinary item: the first matching kind picks the
		/// style key. Sibling position and corner properties are re-raised each time because they
		/// depend on the menu's current items.
		/// </summary>
		private void RefreshStyleKey()
		{
			if (StyleOverriden || menu == null || null == item)
				return;

			string styleKey = string.Empty;
			if (item.IsSeparator)
				styleKey = menu.MenuSeparatorStyleKey;
			else if (item.IsSectionTitle)
				styleKey = menu.MenuSectionTitleStyleKey;
			else styleKey = menu.MenuItemStyleKey;

			if (ThemeManager.GetStyleKey(this) != styleKey)
				ThemeManager.SetStyleKey(this, styleKey);

			OnPropertyChanged("IsFirstSibling");
			OnPropertyChanged("IsLastSibling");
			OnPropertyChanged("ItemMargin");
			OnPropertyChanged("ItemCorners");
		}

		#endregion
		#region Public Properties

		public ContextMenuItem ItemData
		{
			get { return item; }
		}
		/// <summary>
		/// Gets a value indicating whether the mouse is over the control
		/// </summary>
		public bool MouseOver
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			get { return this.isMouseOver; }
			// Set by the menu. Equal values return early, so no visual refresh or notification is
			// raised.
			internal set
			{
				if (isMouseOver == value)
					return;

				this.isMouseOver = value;

				RefreshVisualState();
				OnPropertyChanged("MouseOver");

			}
		}
		/// <summary>
		/// Gets a value indicating whether the item is selectable
		/// </summary>
		public bool Disabled
		{
			// These item-backed getters dereference item without a null check, so they throw after
			// Dispose.
			get { return item.Disabled; }
		}

		/// <summary>
		/// Gets a value indicating whether the item contains sub items
		/// </summary>
		public bool HasSubItems
		{
			get { return item.Items != null && item.Items.Count > 0; }
		}

		/// <summary>
		/// Gets a value indicating whether the item has icon or not
		/// </summary>
		public bool HasIcon
		{
			get { return menu != null && menu.HasIcons && !string.IsNullOrEmpty(item.IconURI); }
		}

		/// <summary>
		/// Gets a value indicating whether the item can be set as a favorite or not
		/// </summary>
		public bool ShowAddFavorite
		{
			get{ return item.CanBeFavorite && !item.IsFavorite; }
		}
		/// <summary>
		/// Gets a value indicating whether the item can be unset as a favorite or not
		/// </summary>
		public bool ShowEditFavorite
		{
			get{ return item.CanBeFavorite && item.IsFavorite; }
		}

		/// <summary>
		/// Gets a value indicating whether the item can be unset as a favorite from the root favorites
		/// </summary>
		public bool IsRootFavorite
		{
			get { return item.CanBeFavorite && item.IsRootFavorite;}
		}
		/// <summary>
		/// Gets a value indicating whether the falow is a favorite flow or not
		/// </summary>
		public bool IsFavorite
		{
			get { return item.CanBeFavorite && item.IsFavorite; }
		}

		public bool IsFirstSibling
		{
			get
			{
				if (menu == null)
					return false;
				return menu.IsFirstSibling(ItemData);
			}
		}

		public bool IsLastSibling
		{
			get
			{
				if (menu == null)
					return false;
				return menu.IsLastSibling(ItemData);
			}
		}

		/// <summary>
		/// Only the first sibling takes the menu's title corners; all others are square.
		/// </summary>
		public Corners ItemCorners
		{
			get
			{
				if (IsFirstSibling)
					return menu.TitleCorners;
				return Corners.None;
			}
		}

		public bool StyleOverriden { get; set; }
		
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Performs tasks associated with freeing, releasing, or resetting unmanaged resources
		/// </summary>
		public void Dispose()
		{
			if (item != null)
			{
				item.PropertyChanged -= OnItemPropertyChanged;
				item = null;
			}

			if (menu != null)
			{
                menu.PropertyChanged -= OnMenuPropertyChanged;
				menu = null;
			}
		}
		#endregion
	}
	#endregion

	#region ContextMenuPlaceholderItem
	/// <summary>
	/// An item that is useful for loading other ContextMenuItem collections
	/// </summary>
	public sealed class ContextMenuPlaceholderItem : ContextMenuItem
	{
		/// <summary>
		/// LoadAsync runs at most once per instance. isLoading is null before loading, then true
		/// for good, so a failed load is never retried by this item.
		/// </summary>
		IContextMenuItemsLoader loader;

		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="loader">The loader used to load items and raise error states</param>
		/// <param name="label">The value used in the label</param>
		public ContextMenuPlaceholderItem(IContextMenuItemsLoader loader, string label) : base(label)
		{
			if (loader == null)
				throw new ArgumentNullException("loader");
			this.loader = loader;
		}

		bool? isLoading = null;

		/// <summary>
		/// Gets a value indicating whether or not the item is in the loading state
		/// </summary>
		public bool IsLoading
		{
			get
			{
				// IsLoading stays true after loading ends because isLoading is never cleared.
				return isLoading ?? false;
			}
		}

		/// <summary>
		/// Starts the actual loading process
		/// </summary>
		internal void LoadAsync()
		{
			if (isLoading != null)
				return;

			isLoading = true;
			OnPropertyChanged("IsLoading");
			loader.ItemsLoaded += OnItemsLoaded;
			loader.ErrorLoadingItems += OnErrorLoadingItems;
			loader.LoadAsync();
		}

		/// <summary>
		/// Raised when there is an error during loading
		/// </summary>
		internal event Action<ContextMenuPlaceholderItem, Exception> ErrorLoadingItems;

		/// <summary>
		/// Raised when the loading was successful
		/// </summary>
		internal event Action<ContextMenuPlaceholderItem, ContextMenuItem[]> ItemsLoaded;

		private void OnErrorLoadingItems(IContextMenuItemsLoader source, Exception error)
		{
			// Only this item's own loader is handled. Handlers are removed before raising, so a
			// second callback from the loader is not forwarded.
			if (source != loader)
				return;

			UnsubscribeFromLoader();
			if (ErrorLoadingItems != null)
				ErrorLoadingItems(this, error);
		}

		private void OnItemsLoaded(IContextMenuItemsLoader source, ContextMenuItem[] items)
		{
			if (source != loader)
				return;

			UnsubscribeFromLoader();
			if (ItemsLoaded != null)
				ItemsLoaded(this, items);
		}

		/// <summary>
		/// Detaches both handlers whatever the outcome, so success and error are each reported at
		/// most once.
		/// </summary>
		private void UnsubscribeFromLoader()
		{
			loader.ItemsLoaded -= OnItemsLoaded;
			loader.ErrorLoadingItems -= OnErrorLoadingItems;
		}
	}
	#endregion
}
