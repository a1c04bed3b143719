/*
 * Keeps the ordered list of chart fields in use, the pool they are picked from, and whether more
 * than one field is shown. The constructor seeds the list from the used fields or, if there are
 * none, from the first available one. Every add or remove runs UpdateFieldsProperties to renumber
 * rows and re-raise CanRemoveItem and CanAddItems. Moves go through IndexOf and SwitchFields,
 * which renumbers and raises IsDirty. Unused fields are found by wrapping each pool entry in a new
 * ChartFieldModel and testing it against the list with ChartFieldModel equality.
 */
using TorveNor.Design.Report.SubcalcFields;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartFieldsModel : INotifyPropertyChanged
    {
        private IEnumerable<SubCalcFieldDefinition> availableFields;
        private ObservableCollection<ChartFieldModel> items;
        private bool useMultipleFields;

        /// <summary>
        /// Neither array may be null, since Length is read on both; the pool is copied with ToList,
        /// so later changes to the array do not reach it.
        /// </summary>
        public ChartFieldsModel(SubCalcFieldDefinition[] availableFields, SubCalcFieldDefinition[] usedFields)
        {
            this.availableFields = availableFields.ToList();
            this.items = new ObservableCollection<ChartFieldModel>();
            // Subscribed before seeding so the initial adds already set Index, IsFirst and IsLast.
            this.items.CollectionChanged += this.OnItemsCollectionChanged;

            if (usedFields.Length > 0) // if the model already has some items, use them.
            {
                foreach (var field in usedFields)
                {
                    this.items.Add(new ChartFieldModel(this, field));
                }
            }
            else if (availableFields.Length > 0) // otherwise add the first available one
            {
                this.items.Add(new ChartFieldModel(this, availableFields[0]));
            }
        }

        /// <summary>
        /// The setter leaves the stored list untouched; it raises Items and the two capability
        /// flags because all three depend on this mode.
        /// </summary>
        public bool UseMultipleFields
        {
            get { return this.useMultipleFields; }
            set
            {
                this.useMultipleFields = value;
                this.OnPropertyChanged("UseMultipleFields");
                this.OnPropertyChanged("Items");
                this.OnPropertyChanged("CanRemoveItem");
                this.OnPropertyChanged("CanAddItems");
            }
        }

        public IEnumerable<ChartFieldModel> Items
        {
            // In single mode only the first field is exposed, but the rest stay stored and
            // reappear when the mode is turned back on.
            get { return this.UseMultipleFields ? this.items : this.items.Take(1); }
        }

        public bool CanRemoveItem
        {
            // Counts the whole list, not the visible Items, so single mode with three stored
            // fields still reports true.
            get { return this.items.Count > 1; }
        }

        public bool CanAddItems
        {
            get
            {
                if (!this.UseMultipleFields)
                {
                    return false;
                }

                // Compares counts only: with 4 pool entries and 4 used fields nothing more can be
                // added.
                if (this.items.Count == this.availableFields.Count())
                {
                    return false;
                }
                return true;
            }
        }

        public IEnumerable<ChartFieldModel> AvailableFields
        {
            get
            {
                // Lazy: every enumeration makes new wrappers and rechecks the list as it stands at
                // that moment.
                foreach (var @field in this.availableFields.Select(f => new ChartFieldModel(this, f)))
                {
                    if (!items.Contains(@field))
                    {
                        yield return @field;
                    }
                }
            }
        }
        
        public void AddNewChartField()
        {
            // grab the first one; nothing is added when every field is in use
            var firstAvailable = this.AvailableFields.FirstOrDefault();
            if (firstAvailable != null)
                this.items.Add(firstAvailable);
        }

        /// <summary>
        /// Matches the same three members ChartFieldModel.Equals uses, returning the first match or
        /// -1 when none match.
        /// </summary>
        public int IndexOf(SubCalcFieldDefinition field)
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].FieldName == field.FieldName && this.items[i].TypeOfCalc == field.TypeOfCalc && this.items[i].OutputName == field.OutputName)
                {
                    return i;
                }
            }

            return -1;
        }

        public void Remove(SubCalcFieldDefinition field)
        {
            int index = this.IndexOf(field);
            if (index > -1)
                this.items.RemoveAt(index);
        }

        /// <summary>
        /// Both indexes must be valid list positions; the move methods pass adjacent ones.
        /// </summary>
        public void SwitchFields(int firstIndex, int secondIndex)
        {
            ChartFieldModel temp = this.items[firstIndex];

            // switch index with the one above it
            this.items[firstIndex] = this.items[secondIndex];
            this.items[secondIndex] = temp;
            // Assigning by index raises a Replace change, which OnItemsCollectionChanged ignores,
            // so the rows are renumbered here.
            this.UpdateFieldsProperties();

            this.items[firstIndex].RefreshModel();
            this.items[secondIndex].RefreshModel();
            // The two RefreshModel calls above pass no invalidation, so IsDirty is raised once,
            // here.
            this.InvalidateModel();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.UpdateFieldsProperties();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                this.UpdateFieldsProperties();
            }
        }

        /// <summary>
        /// Only the IsDirty notification is sent; no value of that name is stored in this class.
        /// </summary>
        public void InvalidateModel()
        {
            this.OnPropertyChanged("IsDirty");
        }

        /// <summary>
        /// Re-derives each row's position from its slot: with three rows the indexes become 0, 1
        /// and 2, IsFirst is set only on 0 and IsLast only on 2.
        /// </summary>
        private void UpdateFieldsProperties()
        {
            for (int i = 0; i < this.items.Count; i++)
            {
                ChartFieldModel currentField = this.items[i];
                currentField.Index = i;
                currentField.IsFirst = currentField.Index == 0;
                currentField.IsLast = i == this.items.Count - 1;

                currentField.RefreshModel();
            }


            this.OnPropertyChanged("CanRemoveItem");
            this.OnPropertyChanged("CanAddItems");
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged.RaiseEvent(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Commands
        public void RemoveChartField(ChartFieldModel field)
        {
            this.Remove(field);
        }
        public void MoveChartFieldUp(ChartFieldModel field) 
        {
            // move item up the list
            int currentIndex = this.IndexOf(field);
            // Index 0, or -1 when the field is not found, leaves the list unchanged.
            if (currentIndex > 0)
            {
                int newIndex = currentIndex - 1;

                this.SwitchFields(currentIndex, newIndex);
            }
        }
        public void MoveChartFieldDown(ChartFieldModel field)
        {
            // move item down the list
            int currentIndex = this.IndexOf(field);
            // The last row stays put, as there is nothing below it.
            if (currentIndex < this.items.Count - 1)
            {
                int newIndex = currentIndex + 1;

                this.SwitchFields(currentIndex, newIndex);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new command around the matching method; the command parameter must be
        /// the ChartFieldModel to act on.
        /// </summary>
        public ICommand MoveItemUp
        {
            get { return new ChartFieldsModelCommand(this.MoveChartFieldUp); }
        }

        public ICommand MoveItemDown
        {
            get { return new ChartFieldsModelCommand(this.MoveChartFieldDown); }
        }

        public ICommand RemoveItem
        {
            get { return new ChartFieldsModelCommand(this.RemoveChartField); }
        }
        #endregion
    }
}
