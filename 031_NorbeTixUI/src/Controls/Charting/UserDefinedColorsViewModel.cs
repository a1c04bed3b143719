/*
 * Keeps an editable, ordered list of user-defined colors, each a name plus a DesignerColor held in
 * a DataPair. UserDefinedColorsViewModel wraps a UserDefinedColorModel and syncs it with incoming
 * DataPair arrays by position. The model owns an ObservableCollection of UserDefinedColor
 * wrappers, and its Add and Remove events renumber every entry and raise change notifications.
 * Each UserDefinedColor points back at its model, so an edit to its name or color can mark the
 * model dirty. ItemModelCommand routes move-up, move-down and remove requests from the view to the
 * model's handlers, with the clicked entry as the parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Charting
{
    public class UserDefinedColorsViewModel
    {
        public UserDefinedColorsViewModel(DataPair[] userDefinedColors)
        {
            this.Model = new UserDefinedColorModel(userDefinedColors);
        }

        /// <summary>
        /// Appends one blank entry, a new DataPair, at the end of the model; the collection-changed
        /// handler then renumbers all entries.
        /// </summary>
        public void AddChartField(DataPair[] field)
        {
            this.Model.AddNewUserDefinedColor();
        }

        /// <summary>
        /// Reconciles the model with userDefinedColors by position: overlapping entries get their
        /// DataPair's Name and OutputValue overwritten in place, extra input pairs are appended,
        /// and surplus model entries are removed. Example: the model holds 3 entries and the input
        /// holds 2, so entries 0 and 1 take the input values and entry 2 is removed; with 4 inputs
        /// and 2 entries, both entries are updated and inputs 2 and 3 are added.
        /// </summary>
        public void UpdateUserDefinedColors(DataPair[] userDefinedColors)
        {
            // This snapshot of the wrapped DataPairs is taken before any add or remove, so
            // allDataPairs.Count stays fixed while the loops below change the model.
            List<DataPair> allDataPairs = Model.Items.Select(item => item.Item).ToList();
            for (int i = 0; i < userDefinedColors.Length; i++)
            {
                if (i >= allDataPairs.Count)
                {
                    break;
                }

                if (allDataPairs[i].Name != userDefinedColors[i].Name)
                {
                    allDataPairs[i].Name = userDefinedColors[i].Name;
                }

                if (allDataPairs[i].OutputValue != userDefinedColors[i].OutputValue)
                {
                    allDataPairs[i].OutputValue = userDefinedColors[i].OutputValue;
                }
            }

            if (userDefinedColors.Length > allDataPairs.Count)
            {
                for (int i = allDataPairs.Count; i < userDefinedColors.Length; ++i)
                {
                    Model.AddUserDefinedColor(userDefinedColors[i]);
                }
            }

            if (allDataPairs.Count > userDefinedColors.Length)
            {
                for (int i = userDefinedColors.Length; i < allDataPairs.Count; ++i)
                {
                    // Removal finds its entry by Name and OutputValue rather than by index, and
                    // takes the first match.
                    Model.RemoveUserDefinedColor(allDataPairs[i]);
                }
            }
        }

        public IEnumerable<DataPair> Colors
        {
            // Builds fresh DataPair objects on each enumeration. Color reads as null when an
            // OutputValue is not a DesignerColor, so such values come back as null.
            get { return Model.Items.Select(item => new DataPair() { Name = item.Name, OutputValue = item.Color }); }
        }

        public UserDefinedColorModel Model { get; set; }
    }

    /// <summary>
    /// Adapts an Action&lt;UserDefinedColor&gt; to ICommand so a view can pass the clicked entry as
    /// the command parameter.
    /// </summary>
    public class ItemModelCommand : ICommand
    {
        public ItemModelCommand(Action<UserDefinedColor> action)
        {
            this.action = action;
        }

        public bool CanExecute(object parameter)
        {
            // Returns false for null and for any parameter that is not a UserDefinedColor, so
            // callers that check first never reach Execute's cast with another type.
            return parameter is UserDefinedColor && action != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            action((UserDefinedColor)parameter);
        }

        private void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        private Action<UserDefinedColor> action;
    }

    public class UserDefinedColorModel : INotifyPropertyChanged
    {
        public UserDefinedColorModel(DataPair[] items)
        {
            this.items = new ObservableCollection<UserDefinedColor>();
            // Subscribed before the initial entries are added, so construction also runs the
            // renumbering for each added entry.
            this.items.CollectionChanged += OnItemsCollectionChanged;
            DataPair item;
            foreach (DataPair pair in items ?? new DataPair[0])
            {
                item = pair;
                this.items.Add(new UserDefinedColor(this, item));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<UserDefinedColor> Items { get { return this.items; } }

        public bool CanRemoveItem
        {
            get
            {
                return true;
            }
        }

        public bool CanAddItems
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only Add and Remove renumber here; other actions such as Reset leave Index, IsFirst and
        /// IsLast as they were.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                this.UpdateItemsProperties();
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                this.UpdateItemsProperties();
            }
        }

        internal void AddUserDefinedColor(DataPair dp)
        {
            this.items.Add(new UserDefinedColor(this, dp));
        }

        internal void RemoveUserDefinedColor(DataPair dp)
        {
            // Matches by value, so when several entries share a name and value the earliest one is
            // removed.
            UserDefinedColor toRemove = items.FirstOrDefault(item => item.Item.Name == dp.Name && item.Item.OutputValue == dp.OutputValue);
            if (toRemove != null)
            {
                this.items.Remove(toRemove);
            }
        }

        public void AddNewUserDefinedColor()
        {
            this.items.Add(new UserDefinedColor(this, new DataPair()));
        }

        /// <summary>
        /// Compares with UserDefinedColor.Equals, which goes by name and color rather than by
        /// reference. It returns the lowest index among equal entries, or -1 if none match.
        /// </summary>
        public int IndexOf(UserDefinedColor item)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].Equals(item))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Remove(UserDefinedColor item)
        {
            var index = IndexOf(item);
            if (index > -1)
            {
                this.items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Swaps through the indexer, which raises Replace, so the items are renumbered afterwards.
        /// Both indices must be in range.
        /// </summary>
        public void SwitchItems(int firstIndex, int secondIndex)
        {
            var firstItem = this.items[firstIndex];
            this.items[firstIndex] = this.items[secondIndex];
            this.items[secondIndex] = firstItem;
            this.items[firstIndex].RefreshModel();
            this.items[secondIndex].RefreshModel();
            this.UpdateItemsProperties();
        }

        /// <summary>
        /// Raises a change notification named IsDirty for listeners; the model itself keeps no
        /// dirty flag.
        /// </summary>
        public void InvalidateModel()
        {
            this.OnPropertyChanged("IsDirty");
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Rewrites Index, IsFirst and IsLast for every entry from its current position and
        /// refreshes its Name and Color bindings, then announces CanRemoveItem, CanAddItems and
        /// IsDirty. Example: with three entries the indexes become 0, 1 and 2, only entry 0 is
        /// first, and only entry 2 is last.
        /// </summary>
        private void UpdateItemsProperties()
        {
            UserDefinedColor item;
            for (int i = 0; i < items.Count; ++i)
            {
                item = items[i];
                item.Index = i;
                item.IsFirst = item.Index == 0;
                item.IsLast = i == items.Count - 1;
                item.RefreshModel();
            }

            this.OnPropertyChanged("CanRemoveItem");
            this.OnPropertyChanged("CanAddItems");
            this.InvalidateModel();
        }

        public void MoveItemUpCommandHandler(UserDefinedColor item)
        {
            var index = IndexOf(item);
            // The check index > 0 leaves the first entry in place and skips an entry that is not
            // found (-1).
            if (index > 0)
            {
                int destIndex = index - 1;
                this.SwitchItems(index, destIndex);
            }
        }

        public void MoveItemDownCommandHandler(UserDefinedColor item)
        {
            var index = IndexOf(item);
            // The last entry, at index Count - 1, is not moved down.
            if (index < items.Count - 1)
            {
                int destIndex = index + 1;
                this.SwitchItems(index, destIndex);
            }
        }

        public void RemoveItemCommandHandler(UserDefinedColor item)
        {
            this.Remove(item);
        }

        /// <summary>
        /// Each read returns a new command instance bound to the matching handler.
        /// </summary>
        public ICommand MoveItemUp
        {
            get
            {
                return new ItemModelCommand(MoveItemUpCommandHandler);
            }
        }

        public ICommand MoveItemDown
        {
            get
            {
                return new ItemModelCommand(MoveItemDownCommandHandler);
            }
        }

        public ICommand RemoveItem
        {
            get
            {
                return new ItemModelCommand(RemoveItemCommandHandler);
            }
        }

        private ObservableCollection<UserDefinedColor> items;
    }

    /// <summary>
    /// Wraps one DataPair for editing. Its setters write through to that same DataPair, which is
    /// also the object UpdateUserDefinedColors reads through Item.
    /// </summary>
    public class UserDefinedColor : INotifyPropertyChanged
    {
        public UserDefinedColor(UserDefinedColorModel model, DataPair item)
        {
            this.model = model;
            this.item = item;
        }

        public string Name
        {
            get { return item != null ? item.Name : null; }
            set
            {
                if (item != null && item.Name != value)
                {
                    item.Name = value;
                    // Passing true also raises IsDirty on the owning model.
                    this.RefreshModel(true);
                }
            }
        }

        public DesignerColor Color
        {
            get
            {
                // An OutputValue of any other type reads as null.
                return item != null ? item.OutputValue as DesignerColor : null;
            }
            set
            {
                if (item != null && !(item.OutputValue == value))
                {
                    item.OutputValue = value;
                    this.RefreshModel(true);
                }
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                // Notifications fire only on an actual change. Position is derived from index, so
                // it is announced along with Index.
                if (!(index == value))
                {
                    index = value;
                    this.OnPropertyChanged("Index");
                    this.OnPropertyChanged("Position");
                    this.OnPropertyChanged("IsFirst");
                    this.OnPropertyChanged("IsLast");
                }
            }
        }

        public int Position
        {
            // One-based position for display: Index 0 gives Position 1.
            get { return index + 1; }
        }

        public bool IsLast
        {
            get { return isLast; }
            set
            {
                isLast = value;
                this.OnPropertyChanged("IsLast");
            }
        }

        public bool IsFirst
        {
            get { return isFirst; }
            set
            {
                isFirst = value;
                this.OnPropertyChanged("IsFirst");
            }
        }

        public DataPair Item
        {
            get { return this.item; }
        }

        public UserDefinedColorModel Model
        {
            get { return this.model; }
        }

        public void RefreshModel(bool invalidateModel = false)
        {
            this.OnPropertyChanged("Name");
            this.OnPropertyChanged("Color");

            if (invalidateModel)
                this.model.InvalidateModel();
        }

        public override int GetHashCode()
        {
            // Before hashing, a null name is replaced by an empty string and a null color by a new
            // DesignerColor.
            return (this.Name ?? string.Empty).GetHashCode() ^ (this.Color ?? new DesignerColor()).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
                return false;

            var other = (UserDefinedColor)obj;
            // A null name compares equal to an empty one; colors are compared through
            // DesignerColorUtilities.AreEquals.
            return (this.Name ?? string.Empty).Equals(other.Name ?? string.Empty) && DesignerColorUtilities.AreEquals(this.Color, other.Color);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs(propertyName));
        }

        private UserDefinedColorModel model;
        private DataPair item;
        private int index;
        private bool isFirst;
        private bool isLast;
    }
}
