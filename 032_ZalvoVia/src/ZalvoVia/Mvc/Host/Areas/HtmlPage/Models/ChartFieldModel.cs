/*
 * Represents one chosen chart field as a bindable entry that keeps a reference to the
 * ChartFieldsModel holding the list. Setting DesignerColor or SelectedItem changes the field and
 * then calls RefreshModel, which raises change notifications and asks the owner to invalidate.
 * IsFirst and IsLast report true whenever the owner is not in multi-field mode. Equality and
 * hashing use only FieldName, OutputName and TypeOfCalc, which lets the owner recognise a field
 * that is already in use.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using System;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ChartFieldModel : SubCalcFieldDefinition
    {
        ChartFieldsModel model;
        int index;
        bool isFirst;
        bool isLast;

        /// <summary>
        /// This constructor leaves model null, so IsFirst, IsLast, AvailableFields and
        /// RefreshModel(true) need the two-argument constructor.
        /// </summary>
        public ChartFieldModel() { }

        public ChartFieldModel(ChartFieldsModel model, SubCalcFieldDefinition field)
        {
            this.model = model;
            this.FieldName = field.FieldName;
            this.TypeOfCalc = field.TypeOfCalc;
            this.OutputName = field.OutputName;
            this.Color = field.Color;
        }

        public DesignerColor DesignerColor
        {
            get
            {
                return this.Color;
            }
            set
            {
                this.Color = value;
                this.RefreshModel(true);
            }
        }

        public int Index
        {
            get { return index; }
            set { if (index != value) { index = value; } }
        }

        public int Position
        {
            // Position is one-based for display: an index of 0 gives 1.
            get { return index + 1; }
        }

        public bool IsLast
        {
            // With a single field the one entry is both first and last, so the stored flag matters
            // only in multi-field mode.
            get { return Model.UseMultipleFields ? isLast : true; }
            set { isLast = value; this.OnPropertyChanged("IsLast"); }
        }

        public bool IsFirst
        {
            get { return Model.UseMultipleFields ? isFirst : true; }
            set { isFirst = value; this.OnPropertyChanged("IsFirst"); }
        }

        public object SelectedItem
        {
            get { return this; }
            set
            {
                // Only the identity values are copied from the chosen entry; this entry keeps its
                // own Color. A value that is not a ChartFieldModel skips the copy but still
                // triggers the refresh.
                if (value is ChartFieldModel item)
                {
                    this.FieldName = item.FieldName;
                    this.OutputName = item.OutputName;
                    this.TypeOfCalc = item.TypeOfCalc;
                }
                this.RefreshModel(true);
            }
        }

        public ChartFieldsModel Model { get { return model; } }

        /// <summary>
        /// Lists this entry first, followed by the owner's unused fields. The owner leaves out any
        /// field equal to one already in the list, so this entry does not appear twice.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ChartFieldModel> AvailableFields
        {
            get
            {
                var fields = new System.Collections.Generic.List<ChartFieldModel>();
                fields.Add(this);
                fields.AddRange(model.AvailableFields);
                return fields;
            }
        }

        internal void RefreshModel(bool invalidateModel = false)
        {
            this.OnPropertyChanged("AvailableFields");
            this.OnPropertyChanged("SelectedItem");
            this.OnPropertyChanged("DesignerColor");
            if (invalidateModel)
                this.Model.InvalidateModel();
        }
        /// <summary>
        /// The hash uses the same three values as Equals, so equal objects hash equally; a null
        /// name hashes as an empty string.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.FieldName ?? string.Empty).GetHashCode()
                ^ (this.OutputName ?? string.Empty).GetHashCode()
                ^ this.TypeOfCalc.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // The runtime types must match exactly, so a ChartFieldModel never equals a plain
            // SubCalcFieldDefinition with the same values.
            if (obj == null || this.GetType() != obj.GetType())
                return false;
            var other = (SubCalcFieldDefinition)obj;
            return this.FieldName == other.FieldName
                && this.OutputName == other.OutputName
                && this.TypeOfCalc == other.TypeOfCalc;
        }
    }
}
