/*
 * Builds a ChartFieldsModel from the available and used fields and exposes its visible rows; the
 * one-argument constructor passes no used fields, so the model seeds itself with the first
 * available one.
 */
using TorveNor.Design.Report.SubcalcFields;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartFieldsViewModel
    {
        public ChartFieldsViewModel(SubCalcFieldDefinition[] availableFields)
            : this(availableFields, new SubCalcFieldDefinition[0])
        {
        }

        public ChartFieldsViewModel(SubCalcFieldDefinition[] availableFields, SubCalcFieldDefinition[] usedFields)
        {
            // A null pool becomes an empty array, so with no used fields the model starts with no
            // rows; usedFields is passed on as given.
            this.Model = new ChartFieldsModel(availableFields ?? new SubCalcFieldDefinition[0], usedFields);
        }


        #region Commands
        /// <summary>
        /// The argument is not read; the model picks the first unused pool field itself.
        /// </summary>
        public void AddChartField(SubCalcFieldDefinition field)
        {
            this.Model.AddNewChartField();
        }
        #endregion

        #region Properties
        private ChartFieldsModel model;
        public ChartFieldsModel Model 
        {
            get { return this.model; }
            set { this.model = value; }
        }

        public IEnumerable<ChartFieldModel> Fields
        {
            // Copies Items into a new list on every read, so the result honours single-field mode
            // and does not follow later changes to the model.
            get { return this.Model.Items.ToList(); }
        }
        #endregion
    }
}
