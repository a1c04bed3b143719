/*
 * Keeps a list of item models, builds one view per model and places them into the template panel
 * named "ItemsHost", with separators between them and an overflow indicator at the end. Selection
 * runs through SelectView, reached by a view click or by SetSelectedItem: it deselects the other
 * views, selects the target and raises SelectionChanged with its model. Option requests from views
 * go to ShowOptionsHandler and HideOptionsHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Menu {
    public class SilverMenuView : Control {
        Panel itemsHost;
        SilverMenuItemView currentView;
        public event EventHandler<MenuItemEventArgs> SelectionChanged;

        List<SilverMenuItem> items = new List<SilverMenuItem>();
        List<SilverMenuItemView> views = new List<SilverMenuItemView>();


        public SilverMenuView() {
            ThemeManager.SetStyleKey(this, "SilverMenuView");
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            itemsHost = GetTemplateChild("ItemsHost") as Panel;
            // Render runs here too because Items may be set before the template exists.
            Render();
        }

        public IEnumerable<SilverMenuItem> Items {
            get { return items; }
            set {
                items.Clear();
                if (value != null)
                    items.AddRange(value);

                BuildViews();
                Render();
            }
        }

        public int ItemsCount { get { return items.Count; } }

        public SilverMenuItem SelectedItem {
            get { 
                SilverMenuItemView view = views.FirstOrDefault(item => item.IsSelected);
                return view != null ? view.Model : null;
            }
        }

        public Action<SilverMenuItemView> ShowOptionsHandler { get; set; }
        public Action<SilverMenuItemView> HideOptionsHandler { get; set; }

        public  SilverMenuItemView CurrentView {
            get { return currentView; }
            set {
                // Keeps at most one view flagged as current through this property: the old flag is
                // cleared before the new one is set.
                if(currentView != null) currentView.IsCurrentView = false;
                currentView = value;
                if(currentView != null) currentView.IsCurrentView = true;
            }
        }
        public void SetSelectedItem(SilverMenuItem item) {
            if (item == null)
                return;
            SilverMenuItemView view = GetView(item);
            if (view != null) {                
                // The current flag is set before Render rebuilds the host's children, which
                // triggers a new layout pass; selection then raises SelectionChanged.
                CurrentView = view;
                Render();
                SelectView(view);
            }
        }
        public void SetSelectedItem(string label) {
            // Labels match exactly and case-sensitively; with no match the item is null and the
            // model overload returns without change.
            SilverMenuItem item = items.FirstOrDefault(item1 => item1.Label.Equals(label));
            SetSelectedItem(item);
        }
        void OnMenuItemViewSelected(object sender, MenuItemViewEventArgs args) {
            SilverMenuItemView view = args.View;
            SelectView(view);
        }
        void SelectView(SilverMenuItemView view) {
            // Deselecting the others first lets a previously selected view ask the owner to hide
            // its options before the new selection is announced.
            foreach (SilverMenuItemView item in views.Except(new SilverMenuItemView[] {view}))
                item.IsSelected = false;
            view.IsSelected = true;
            if(SelectionChanged != null)
                SelectionChanged(this,new MenuItemEventArgs(view.Model));
        }

        public IEnumerable<SilverMenuItem> GetHiddenItems() {
            // Hidden means not a normal host child with positive measured width; the panel
            // measures overflowed items at zero size, and with no host every item counts as
            // hidden.
            return views.Except(GetRealizedViews()).Select(item => item.Model);
        }

        SilverMenuItemView GetView(SilverMenuItem menuItem) {
            // SilverMenuItem does not override Equals, so this matches the exact instance.
            return views.FirstOrDefault(item => item.Model.Equals(menuItem));
        }

        SilverMenuItemView GetCurrentView() {
            return views.FirstOrDefault(item => item.IsCurrentView);
        }

        IEnumerable<SilverMenuItemView> GetRealizedViews() {
            if (itemsHost == null)
                return new SilverMenuItemView[] { };
            return itemsHost.Children.OfType<SilverMenuItemView>().Where(item => item.ViewType == MenuItemViewType.Normal && item.DesiredSize.Width > 0);
        }

        internal void OnShowItemOption(SilverMenuItemView view) {
            if (ShowOptionsHandler != null) ShowOptionsHandler(view);
        }

        internal void OnHideItemOptions(SilverMenuItemView view) {
            if(HideOptionsHandler != null)
                HideOptionsHandler(view);
        }

        void BuildViews() {
            // Old views are unhooked before being dropped, so clicks on them no longer select
            // anything.
            foreach (SilverMenuItemView item in views) {
                item.MenuItemClick -= OnMenuItemViewSelected;
            }
            views.Clear();
            foreach (SilverMenuItem item in items) {
                SilverMenuItemView view = new SilverMenuItemView(this){
                    Model = item,
                };
                view.MenuItemClick += OnMenuItemViewSelected;
                views.Add(view);
            }
        }


        void Render() {
            if(itemsHost == null)
                return;        
            itemsHost.Children.Clear();
            // Three items give five children (view, separator, view, separator, view), and then
            // the indicator is appended as the last child.
            for(int i = 0; i < views.Count;i++){            
                if(i > 0){
                    SilverMenuItemView separatorView = new SilverMenuItemView(){
                        ViewType = MenuItemViewType.Separator,
                    };
                    itemsHost.Children.Add(separatorView);
                }
                itemsHost.Children.Add(views[i]);
            }
            // The indicator starts collapsed and labelled with the total item count; the panel
            // relabels it with the hidden count and shows it only on overflow. It is never in
            // views, so it is never selected, and each click on it goes to ShowOptionsHandler.
            SilverMenuItem hiddenModelItem = new SilverMenuItem(){Id = "-1", Label = string.Format(SilverMenuItem.MoreItemsFormatter, items.Count)};
            SilverMenuItemView view = new SilverMenuItemView(this){ViewType = MenuItemViewType.ItemsIndicator};
            view.Model = hiddenModelItem;
            view.Visibility = Visibility.Collapsed;            
            view.MenuItemClick += (sender, args) => {
                if(ShowOptionsHandler != null)
                    ShowOptionsHandler(view);
            };
            itemsHost.Children.Add(view);
        }
       
        
    }
}
