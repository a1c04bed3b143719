/*
 * A list box of suggestions that generates SuggestionListBoxItem containers and bolds the current
 * HighlightText inside each item's name. When a container first loads, OnItemLoaded looks up the
 * named parts in its data template and passes it the brush and the partial-match flag from the
 * owner; it then has the item display its entity and apply the highlight. Setting HighlightText
 * highlights every container that has already been generated again. Key presses and left mouse-ups
 * that the base list box leaves unhandled go to the owning SilverSuggestionBox. GetItem resolves
 * which item lies under a mouse event.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace NorbeTix.UI.Controls
{
    public class SuggestionListBox : ListBox
    {
        private string highlightText = null;
        private SilverSuggestionBox owner;

            /// <summary>
            /// Defaults to a solid blue brush, which each item copies when it loads.
            /// </summary>
            public static readonly DependencyProperty HighlightBrushProperty
                = DependencyProperty.Register("HighlightBrush", typeof(Brush), typeof(SuggestionListBox), new PropertyMetadata(new SolidColorBrush(Colors.Blue)));
       
        public SuggestionListBox()
        {
            MinWidth = 200;
        }

        #region Properties

        public string HighlightText
        {
            get 
            {
                return highlightText;
            }
            set
            {
                // UpdateHighlightedItems reaches only containers that already exist; containers
                // generated later pick up the text in OnItemLoaded.
                highlightText = value;
                UpdateHighlightedItems();
            }
        }


        public SuggestionListBoxItem SelectedSuggestionItem
        {
            get
            {
                // Returns null when nothing is selected (index -1) or when the selected item has
                // no generated container.
                return ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as SuggestionListBoxItem;
            }
        }
        internal SilverSuggestionBox Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public Brush HighlightBrush
        {
            get
            {
                return (Brush)GetValue(HighlightBrushProperty); 
            }
            set
            {
                SetValue(HighlightBrushProperty, value);
            }
        }
        #endregion 

        protected override DependencyObject GetContainerForItemOverride()
        {
            SuggestionListBoxItem item = new SuggestionListBoxItem();
            if (this.ItemContainerStyle != null)
            {
                item.Style = ItemContainerStyle;
            }
            // The handler unsubscribes itself, so this setup runs once per container and not on
            // every later Loaded.
            item.Loaded += new RoutedEventHandler(OnItemLoaded);
            return item;
        }
       
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Forwarded only when the base ListBox left the key unhandled.
            if (!e.Handled && Owner != null)
            {
                
                Owner.HandleKey(this, e);
        }
            
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled && Owner != null)
            {
         
                Owner.HandleMouseLeftButtonUp(this, e);
            }
            // Marked handled in every case, so the mouse-up never travels past this list box.
            e.Handled = true;
            
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
        }


        private void OnItemLoaded(object sender, RoutedEventArgs e)
        {
            SuggestionListBoxItem item = sender as SuggestionListBoxItem;
            item.Loaded -= new RoutedEventHandler(OnItemLoaded);
            // Evaluated once, at load time, and not recomputed when items are added or removed
            // later.
            item.IsLast = ItemContainerGenerator.IndexFromContainer(item) == Items.Count - 1;

            // Without an element named "DataTemplateRoot" in the template, the item is never
            // displayed, and its HighlightItem calls then do nothing.
            FrameworkElement dataTemplateRoot = item.GetVisualDescendants().FirstOrDefault(obj => obj is FrameworkElement && ((FrameworkElement)obj).Name == "DataTemplateRoot") as FrameworkElement;
            if (dataTemplateRoot != null)
            {
                item.TextBlockName = dataTemplateRoot.FindName("txtName") as TextBlock;
                item.TextBlockType = dataTemplateRoot.FindName("txtType") as TextBlock;
                item.RichDescription = dataTemplateRoot.FindName("richDescription") as C1.Silverlight.RichTextBox.C1RichTextBox;
                item.HighlightBrush = HighlightBrush;
                // With no owner, the item keeps its current flag, which starts as false.
                if (owner != null)
                    item.HightlightPartialMatches = owner.HightlightPartialMatches;
                item.DisplayEntity();
                item.HighlightItem(HighlightText);
            }
        }


        // Highlights the properties of all the items in the list that are not null
        public void UpdateHighlightedItems()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Entries without a generated container return null and are skipped.
                SuggestionListBoxItem item = (SuggestionListBoxItem)ItemContainerGenerator.ContainerFromIndex(i);
                if (item != null)
                {
                    if (owner != null)
                        item.HightlightPartialMatches = owner.HightlightPartialMatches;
                    item.HighlightItem(HighlightText);
                }
            }
        }

        /// <summary>
        /// First walks up from the event's original source to the nearest enclosing item. If none
        /// is found, it scans this list's visual descendants for the first item whose bounds
        /// contain the event point. It returns null when both steps fail.
        /// </summary>
        internal SuggestionListBoxItem GetItem(MouseEventArgs args)
        {
            SuggestionListBoxItem item;

            GlobalPoint point = (GlobalPoint)args;
            item = args.OriginalSource is UIElement
                   ? ((UIElement)args.OriginalSource).GetVisualAncestors().FirstOrDefault(e => e is SuggestionListBoxItem) as SuggestionListBoxItem
                    : null;
			if (item == null)
				item = this.GetVisualDescendants().FirstOrDefault(e => e is SuggestionListBoxItem && point.IsInside((UIElement)e)) as SuggestionListBoxItem;
			

            return item;
        }
    }
}
