using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Represents a list item that's to be used in a menu, either a dropdown or context style menu.
    /// </summary>
    public class ContextMenuItem : INotifyPropertyChanged, IDisposable
    {
        private string label;
        private string iconURI;
        private string description;
        private bool disabled;
        private bool isFavorite;
        private bool canBeFavorite;
        private bool isRootFavorite;
        private object tag;

        /// <summary>
        /// Invoke if other code needs to be notified of the click/touch
        /// </summary>
        public event Action<ContextMenuItem> Click;

        /// <summary>
        /// For storing a function call separate from the click event
        /// </summary>
        private Action<ContextMenuItem> actionRef;
        /// <summary>
        /// True if this is the section title item, which hasn't been removed yet
        /// </summary>
        private readonly bool isSectionTitle = false;

        /// <summary>
        /// When true, this will appear as a divider line instead of a clickable target.
        /// Most often used for Dropdown, although possible to use for ContextMenu
        /// </summary>
        internal bool IsSeparator { get; private set; }

        /// <summary>
        /// Holds other ContextMenuItems, for sub menu structure.
        /// </summary>
        public ObservableCollection<ContextMenuItem> Items { get; private set; }

        /// <summary>
        /// Creates an "Empty" item
        /// </summary>
        public ContextMenuItem()
        {
            this.IsSeparator = false;
            Items = new ObservableCollection<ContextMenuItem>();
            // Adding or removing a child raises PropertyChanged for "Items", so listeners on this
            // item see sub-menu changes.
            Items.CollectionChanged += OnItemsCollectionChanged;
        }

        /// <summary>
        /// Creates a ContextMenuItem with no actions
        /// </summary>
        /// <param name="label"></param>
        public ContextMenuItem(string label):this()
        {
            this.label = label;
        }

        /// <summary>
        /// Creates a ContextMenuItem with no action
        /// </summary>
        /// <param name="label"></param>
        public ContextMenuItem(string label, string iconURI)
            : this(label)
        {
            this.iconURI = iconURI;
        }

        /// <summary>
        /// Creates a ContextMenuItem with an action to execute on click/touch
        /// </summary>
        /// <param name="label"></param>
        /// <param name="clickAction"></param>
        public ContextMenuItem(string label, Action<ContextMenuItem> clickAction)
            : this(label)
        {
            this.actionRef = clickAction;
        }

        /// <summary>
        /// Initial constructor
        /// </summary>
        /// <param name="label"></param>
        /// <param name="items"></param>
        public ContextMenuItem(string label, params ContextMenuItem[] items)
            : this(label)
        {
            // An explicit null passed for the params array creates an item with no children
            // instead of throwing.
            if (null == items)
                return;

            foreach (ContextMenuItem item in items)
                this.Items.Add(item);
        }

        /// <summary>
        /// Convienence constructor
        /// </summary>
        /// <param name="label"></param>
        /// <param name="iconURI"></param>
        /// <param name="clickAction"></param>
        public ContextMenuItem(string label, string iconURI, Action<ContextMenuItem> clickAction, bool isSecondary = false)
            : this(label, iconURI)
        {
            // isSecondary defaults to false, so callers that omit it get a normal, non-accented
            // item.
            IsSecondary = isSecondary;
            this.actionRef = clickAction;
        }

        /// <summary>
        /// Constructor used to construct the section title items
        /// </summary>
        /// <param name="label"></param>
        /// <param name="isSectionTitle"></param>
        private ContextMenuItem(string label, bool isSectionTitle)
            : this(label)
        {
            // The bool only selects this overload. Passing false throws, so a section title can
            // only be made through CreateSectionTitleItem.
            if (!isSectionTitle)
                throw new ArgumentException("Only 'true' allowed.", "isSectionTitle");

            this.isSectionTitle = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (null != this.PropertyChanged)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used to get or set the Label, to be used at the display name for the menu item
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                if (this.label == value)
                    return;

                this.label = value;

                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// User editiable text containing info about this item.
        /// </summary>
        public string Description {
            get {
                return description;
            }
            set {
                if( description == value) return;

                description = value;
                OnPropertyChanged( "Description" );
            } 
        }

        
        /// <summary>
        /// A URI to an image file to be used.
        /// </summary>
        public string IconURI
        {
            get
            {
                return this.iconURI;
            }
            set
            {
                if (this.iconURI == value)
                    return;

                this.iconURI = value;

                OnPropertyChanged("IconURI");
            }
        }

        /// <summary>
        /// A flag to the presenter not to allow clicks
        /// </summary>
        public bool Disabled
        {
            get
            {
                return this.disabled;
            }
            set
            {
                if (this.disabled == value)
                    return;

                this.disabled = value;

                OnPropertyChanged("Disabled");
            }
        }

        /// <summary>
        /// This is used to determine if the item is higlighted with the System Accent color,
        /// usually used for action that are the "do it" option
        /// </summary>
        public bool IsSecondary {
            // Plain auto-property: unlike the other flags, changing it raises no PropertyChanged.
            get;
            set;
        }

        /// <summary>
        /// User provided object to use how ever code requires, even after the container is removed
        /// </summary>
        public object Tag
        {
            get { return tag; }

            set
            {
                if (tag == value)
                    return;

                // Unsubscribe from the old tag before replacing it. Otherwise its changes would
                // keep raising "Tag" here and the old tag would keep a reference to this item.
                if (tag != null && tag is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)tag).PropertyChanged -= OnTagPropertyChanged;

                tag = value;

                // A tag that raises its own change events makes this item raise "Tag" whenever one
                // of the tag's properties changes.
                if (tag != null && tag is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)tag).PropertyChanged += OnTagPropertyChanged;

                OnPropertyChanged("Tag");
            }
        }

        /// <summary>
        /// If given, then this style key will be used in place of the one provided in the view.
        /// Probably only used for user items
        /// </summary>
        public string OverridenStyleKey { get; set; }

        void OnTagPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // this shouldn't happen ever, but let's be extra careful here
            if (sender != this.tag)
                return;

            OnPropertyChanged("Tag");
        }

        /// <summary>
        /// Indicates if the ContextItem should be marked up as an Favorite, and possible sorted so its near the top.
        /// </summary>
        public bool IsFavorite 
        {
            get { return this.isFavorite; }
            set
            {
                if (this.isFavorite != value)
                {
                    this.isFavorite = value;
                    this.OnPropertyChanged("IsFavorite");
                }
            }
        }

        /// <summary>
        /// True if assigned in the FavoritesAssociationData's Favorites, at least one item of this type (Object Header or Action Header)
        /// NOT including sub items.
        /// </summary>
        public bool IsRootFavorite 
        {
            get { return this.isRootFavorite; }
            set
            {
                if (this.isRootFavorite != value)
                {
                    this.isRootFavorite = value;
                    this.OnPropertyChanged("IsRootFavorite");
                }
            }
        }

        /// <summary>
        /// True if this item type is a valid choice for Favorite (Object Header or Action Header)
        /// </summary>
        public bool CanBeFavorite 
        {
            get { return this.canBeFavorite; }
            set
            {
                if (this.canBeFavorite != value)
                {
                    this.canBeFavorite = value;
                    this.OnPropertyChanged("CanBeFavorite");
                }
            }
        }

        /// <summary>
        /// If the ContextMenuItem represents an IContextMenuProvider, then this will be the ReferenceId that matches
        /// a DataChoicePanel.  This is used to determine if the item is in the Foavorites or not
        /// </summary>
        public string ActionReferenceId { get; set; }

        /// <summary>
        /// Represents a grouping of Context Menu Items (each item that comes from a Context Menu Provider is "categorized" according to the organize structure
        /// of the ContextMenuProvider - that will be saved as a string here.)
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// A subgrouping of items within the category, each item that comes from a CMP can be subcategorized or organized into manageable chunks.
        /// </summary>
        public string SubCategory { get; set; }

        /// <summary>
        /// When the Items Collection property changes, raise a PropertyChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("Items");
        }

        #region Static Items

        /// <summary>
        /// Convienence to get a separator item, that's presented as a divider.
        /// (Most often used for Dropdown style menus)
        /// </summary>
        public static ContextMenuItem SeparatorItem
        {
            get
            {
                // Each read builds a new instance labelled "-", so separators are never shared
                // between menus or positions.
                return new ContextMenuItem("-")
                {
                    IsSeparator = true
                };
            }
        }

        /// <summary>
        /// Creates a ContextMenuItem that's presented as a "Section Label".  
        /// NOTE: This item will not appear in the ContextMenu or Dropdown at any time.
        /// </summary>
        /// <param name="sectionLabel"></param>
        /// <returns></returns>
        public static ContextMenuItem CreateSectionTitleItem(string sectionLabel)
        {
            // Goes through the private constructor, which is the only place isSectionTitle is set
            // to true.
            return new ContextMenuItem(sectionLabel, true);
        }

        /// <summary>
        /// Creates a ContextMenuItem that's used for headers in a user lead action list.
        /// The provided description is displayed under the label.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public static ContextMenuItem CreateUserItem(string label, string description)
        {
            // The style key replaces the view's default style for this item. The description is
            // shown under the label.
            return new ContextMenuItem(label)
            {
                Description = description,
                OverridenStyleKey = "ContextMenuItemView_User",
            };
        }

        #endregion

        /// <summary>
        /// Determines if this item is a Section Title item, which will never show up in the menu, ever.
        /// </summary>
        internal bool IsSectionTitle
        {
            get { return this.isSectionTitle; }
        }

        /// <summary>
        /// Invokes the click action, along with the event
        /// </summary>
        protected virtual void Clicked()
        {
            // The stored action runs first, then the Click subscribers, and both receive this
            // item. A subclass that overrides this without calling base suppresses both.
            if (null != this.actionRef)
                this.actionRef(this);

            Action<ContextMenuItem> handler = this.Click;

            if (null != handler)
                handler(this);
        }

        /// <summary>
        /// Call only from code that signifies that a ContextMenuItem was clicked. called in a very special
        /// order.
        /// </summary>
        internal void InvokeClicked()
        {
            // Internal entry point, so the menu presenters in this assembly can fire the protected
            // virtual Clicked, including subclass overrides.
            Clicked();
        }

        bool disposed = false;
        public void Dispose()
        {
            // Repeated calls do nothing. Setting Tag to null also unsubscribes from the old tag
            // and raises "Tag" one last time.
            if (disposed)
                return;

            actionRef = null;
            Tag = null;

            disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
