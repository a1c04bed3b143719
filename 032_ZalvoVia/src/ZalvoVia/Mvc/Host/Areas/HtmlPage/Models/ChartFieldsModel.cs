/*
 * ChartFieldsModel keeps the ordered list of chart fields in use alongside every available
 * definition. ChartFieldsViewModel builds it and exposes its visible items, and
 * ChartFieldsModelCommand wraps an action that takes one field. The constructor seeds the list
 * from the used fields, or else from the first available field. Adding takes the first available
 * field not yet in use, while removing and moving find an entry by its values and then delete or
 * swap it. UseMultipleFields limits Items to the first entry and blocks adding when it is false.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using System.Collections.Generic;
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Model object that holds information about every chart field available (and selected).
    /// </summary>
    public class ChartFieldsModel : INotifyPropertyChanged
    {
        IEnumerable<SubCalcFieldDefinition> availableFields;
        List<ChartFieldModel> items;
        bool useMultipleFields;

        public ChartFieldsModel(SubCalcFieldDefinition[] availableFields, SubCalcFieldDefinition[] usedFields)
        {
            // ToList copies the caller's array into a new list, so later edits to that array are
            // not seen here.
            this.availableFields = availableFields.ToList();

            this.items = new List<ChartFieldModel>();
            // usedFields must not be null, since its Length is read. Example: with no used fields
            // and available fields [A, B], the list starts as [A]. With both arrays empty, the
            // list stays empty.
            if (usedFields.Length > 0)
            {
                foreach (var item in usedFields)
                {
                    this.items.Add(new ChartFieldModel(this, item));
                }
            }
            else if (availableFields.Length > 0)
            {
                this.items.Add(new ChartFieldModel(this, availableFields[0]));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public bool UseMultipleFields
        {
            get
            {
                return useMultipleFields;
            }
            set
            {
                useMultipleFields = value;
            }
        }

        public IEnumerable<ChartFieldModel> Items
        {
            get
            {
                // Example: with items [A, B] and UseMultipleFields false, only A is returned.
                var result = !UseMultipleFields ? items.Take(1) : items;
                return result;
            }
        }

        /// <summary>
        /// This counts every item, including those that Items hides in single-field mode.
        /// </summary>
        public bool CanRemoveItem { get { return items.Count > 1; } }

        public bool CanAddItems
        {
            get
            {
                if (!UseMultipleFields)
                    return false;
                // Example: with three available definitions and three items in use, nothing is
                // left to add.
                if (items.Count == availableFields.Count())
                    return false;
                return true;
            }
        }

        public IEnumerable<ChartFieldModel> AvailableFields
        {
            get
            {
                // Each definition is wrapped in a new ChartFieldModel on every enumeration, so
                // Contains compares by ChartFieldModel.Equals, meaning by values and the same
                // type.
                foreach (var @field in availableFields.Select(@field => new ChartFieldModel(this, @field)))
                {
                    if (!this.items.Contains(@field))
                        yield return @field;
                }
            }
        }

        /// <summary>
        /// Fields are offered in the order of the available list, so the earliest unused one is
        /// added.
        /// </summary>
        public void AddNewChartField()
        {
            // FirstOrDefault yields null when every field is in use; nothing is added then.
            var newField = this.AvailableFields.FirstOrDefault();
            if (newField != null)
                this.items.Add(newField);
        }

        /// <summary>
        /// The values are compared directly rather than through Equals, so a plain
        /// SubCalcFieldDefinition can match an item. The first match wins, and -1 means none
        /// matched.
        /// </summary>
        public int IndexOf(SubCalcFieldDefinition field)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].FieldName == field.FieldName && items[i].TypeOfCalc == field.TypeOfCalc && items[i].OutputName == field.OutputName)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Remove(SubCalcFieldDefinition field)
        {
            var i = this.IndexOf(field);
            // A field that is not found is ignored.
            if (i > -1) this.items.RemoveAt(i);
        }

        /// <summary>
        /// Both indexes must be within the list, or the List indexer throws
        /// ArgumentOutOfRangeException. Only the two swapped entries are refreshed.
        /// </summary>
        public void SwitchFields(int firstIndex, int secondIndex)
        {
            var tmp = items[firstIndex];
            items[firstIndex] = items[secondIndex];
            items[secondIndex] = tmp;

            items[firstIndex].RefreshModel();
            items[secondIndex].RefreshModel();

            this.InvalidateModel();
        }

        public void InvalidateModel()
        {
        }

        private void UpdateFieldsProperties()
        {
            for (var i = 0; i < items.Count; i++)
            {
                var field = items[i];
                field.Index = i;
                field.IsFirst = field.Index == 0;
                field.IsLast = i == items.Count - 1;
                field.RefreshModel();
            }
        }

        public void RemoveChartField(ChartFieldModel field)
        {
            this.Remove(field);
        }

        public void MoveChartFieldUp(ChartFieldModel field)
        {
            var i = this.IndexOf(field);
            // A missing field gives -1 and the top entry gives 0, so neither is moved.
            if (i > 0)
            {
                var j = i - 1;
                this.SwitchFields(i, j);
            }
        }

        public void MoveChartFieldDown(ChartFieldModel field)
        {
            var i = this.IndexOf(field);
            // An entry that is already last stays put. Example with three items: i = 2 fails the
            // test 2 < 2.
            if (i < items.Count - 1)
            {
                var j = i + 1;
                this.SwitchFields(i, j);
            }
        }
    }

    /// <summary>
    /// View model class holding a list of chart field widgets.
    /// </summary>
    public class ChartFieldsViewModel
    {
        /// <summary>
        /// Starting with no used fields makes the model seed itself from the first available field.
        /// </summary>
        public ChartFieldsViewModel(SubCalcFieldDefinition[] availableFields) : this(availableFields, new SubCalcFieldDefinition[0])
        {
        }

        public ChartFieldsViewModel(SubCalcFieldDefinition[] availableFields, SubCalcFieldDefinition[] usedFields)
        {
            // A null available list becomes empty, while usedFields is passed through unchanged.
            this.Model = new ChartFieldsModel(availableFields ?? new SubCalcFieldDefinition[0], usedFields);
        }

        public void AddChartField(SubCalcFieldDefinition field)
        {
            // The model itself picks which field to add: the first available one not yet in use.
            this.Model.AddNewChartField();
        }

        /// <summary>
        /// Model representing all fields defined for this chart.
        /// </summary>
        public ChartFieldsModel Model { get; set; }

        /// <summary>
        /// List of field widgets bound to underlying model.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ChartFieldModel> Fields
        {
            // ToList takes a snapshot, so later list edits do not change a result already
            // returned. In single-field mode it holds at most one entry.
            get { return this.Model.Items.ToList(); }
        }
    }

    /// <summary>
    /// Command invoked by field widgets.
    /// </summary>
    public class ChartFieldsModelCommand
    {
        System.Action<ChartFieldModel> action;

        public ChartFieldsModelCommand(System.Action<ChartFieldModel> action)
        {
            this.action = action;
        }

        public bool CanExecute(object parameter)
        {
            // Execute casts without checking, so a caller should check CanExecute first. A
            // parameter of another type makes the cast throw InvalidCastException.
            return parameter is ChartFieldModel && this.action != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            this.action((ChartFieldModel)parameter);
        }

        void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }
    }
}
