/*
 * Wraps one chart field definition so a list row can bind to it and edit it. The two-argument
 * constructor copies data source, field name, calculation type, output name and color from an
 * existing definition and ties the copy to its owning ChartFieldsModel. The owner pushes row
 * position (Index, IsFirst, IsLast) in. Edits to color or to the chosen field flow back through
 * RefreshModel, which re-raises the bound properties and can have the owner raise IsDirty.
 * Equality and hashing use only field name, output name and calculation type, which is how the
 * owner tells used fields from unused ones.
 */
using System;
using TorveNor.Design.Report.SubcalcFields;
using NorbeTix.UI.Themes;
using System.Collections.Generic;
using NorbeTix.UI.Utilities;
using System.Windows.Controls;
using System.Windows;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartFieldModel : SubCalcFieldDefinition
    {
        /// <summary>
        /// Owning list, set by the two-argument constructor; IsFirst, IsLast, AvailableFields and
        /// RefreshModel all read through it.
        /// </summary>
        private ChartFieldsModel model;
        private int index;
        private bool isFirst;
        private bool isLast;


        public ChartFieldModel()
        {
        }

        public ChartFieldModel(ChartFieldsModel model, SubCalcFieldDefinition field)
        {
            this.model = model;
            this.DataSource = field.DataSource;
            this.FieldName = field.FieldName;
            this.TypeOfCalc = field.TypeOfCalc;
            this.OutputName = field.OutputName;
            this.Color = field.Color;
        }

        public DesignerColor DesignerColor
        {
            get { return this.Color; }
            set
            {
                this.Color = value;
                // Passing true makes the owner raise IsDirty, so a color change counts as a model
                // change.
                this.RefreshModel(true);
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                // Position is derived from the index (index 2 shows as 3), and the owner sets
                // IsFirst and IsLast right after setting Index, so all four are raised together.
                if (this.index != value)
                {
                    this.index = value;
                    this.OnPropertyChanged("Index");
                    this.OnPropertyChanged("Position");
                    this.OnPropertyChanged("IsFirst");
                    this.OnPropertyChanged("IsLast");
                }
            }
        }

        public int Position
        {
            get { return this.index + 1; }
        }

        public bool IsLast
        {
            // When the owner shows a single field, that row reports as both first and last
            // whatever flag was stored.
            get { return this.Model.UseMultipleFields ? isLast : true; }
            set
            {
                this.isLast = value;
                this.OnPropertyChanged("IsLast");

            }
        }

        public bool IsFirst
        {
            get { return this.Model.UseMultipleFields ? isFirst : true; }
            set
            {
                this.isFirst = value;
                this.OnPropertyChanged("IsFirst");
            }
        }
        
        /// <summary>
        /// Returns the row itself so a combo bound here shows the current field as selected.
        /// Setting it copies name, output name and calculation type from the chosen entry, so this
        /// instance keeps its place, color and index in the list.
        /// </summary>
        public object SelectedItem
        {
            get { return this; }
            set
            {
                ChartFieldModel @field = value as ChartFieldModel;
                if (@field != null)
                {
                    this.FieldName = @field.FieldName;
                    this.OutputName = @field.OutputName;
                    this.TypeOfCalc = @field.TypeOfCalc;
                }
                // Runs even when the value is not a ChartFieldModel, so bindings are re-raised and
                // the owner is marked dirty either way.
                this.RefreshModel(true);
            }
        }

        public ChartFieldsModel Model
        {
            get { return this.model; }
        }

        /// <summary>
        /// Builds a new list on each read: this row first, then each unused owner field, so the
        /// current choice stays selectable alongside the free ones.
        /// </summary>
        public IEnumerable<ChartFieldModel> AvailableFields
        {
            get
            {
                List<ChartFieldModel> col = new List<ChartFieldModel>();
                col.Add(this);
                col.AddRange(this.model.AvailableFields);
                return col;
            }
        }

        /// <summary>
        /// The owner calls this without invalidation while renumbering rows, and user edits pass
        /// true.
        /// </summary>
        internal void RefreshModel(bool invalidateModel = false)
        {
            this.OnPropertyChanged("AvailableFields");
            this.OnPropertyChanged("SelectedItem");
            this.OnPropertyChanged("DesignerColor");
            
            if(invalidateModel)
                this.Model.InvalidateModel();
        }

        /// <summary>
        /// Hashes the same three members Equals compares, with null names treated as empty; color
        /// and data source are left out.
        /// </summary>
        public override int GetHashCode()
        {
            string fieldNameHash = this.FieldName ?? string.Empty;
            string outputNameHash = this.OutputName ?? string.Empty;
            return fieldNameHash.GetHashCode() ^ outputNameHash.GetHashCode() ^ this.TypeOfCalc.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Requires the exact runtime type, so a plain SubCalcFieldDefinition never equals a
            // ChartFieldModel even when the members match.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            SubCalcFieldDefinition field = (SubCalcFieldDefinition)obj;
            return this.FieldName == field.FieldName && this.OutputName == field.OutputName && this.TypeOfCalc == field.TypeOfCalc;
        }
    }
}
