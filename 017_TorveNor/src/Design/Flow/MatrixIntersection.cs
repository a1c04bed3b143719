using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// One cell of a matrix rule: where the outcome of the left flow (the row) meets the outcome of
    /// the top flow (the column). The cell's mapping gives the rule's result, and its actions run
    /// when the rule lands on it. Row and column ids are the step id, "+", then the outcome name.
    /// </summary>
    [Writable]
    public class MatrixIntersection
    {
        /// <summary>
        /// The name the result value is mapped under.
        /// </summary>
        public const string RESULT_NAME = "RESULT";

        [WritableValue]
        private string rowId;

        [WritableValue]
        private string columnId;

        [WritableValue]
        private IInputMapping mapping;

        [WritableValue]
        private IRuleAction[] actions;

        private ValidationIssue[] validationIssues;

        public MatrixIntersection()
        {
        }

        public MatrixIntersection(string rowId, string columnId)
        {
            this.rowId = rowId;
            this.columnId = columnId;
        }

        public string RowId
        {
            get { return rowId; }
        }

        public string ColumnId
        {
            get { return columnId; }
        }

        /// <summary>
        /// The mapping that gives the rule's result for this cell; null when the cell is empty.
        /// </summary>
        public IInputMapping Mapping
        {
            get { return mapping; }
            set { mapping = value; }
        }

        public IRuleAction[] Actions
        {
            get { return actions ?? new IRuleAction[0]; }
        }

        internal void AddAction(IRuleAction action)
        {
            actions = Actions.Concat(new[] { action }).ToArray();
        }

        internal bool RemoveAction(IRuleAction action)
        {
            int before = Actions.Length;
            actions = Actions.Where(a => !ReferenceEquals(a, action)).ToArray();
            return actions.Length != before;
        }

        /// <summary>
        /// Sets the result of the cell to a constant read from text, as a value of the rule's
        /// output type. An empty text empties the cell.
        /// </summary>
        public void SetValueAsString(MatrixRule rule, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                this.mapping = null;
            }
            else
            {
                DataDescription output = rule.SingleOutputDataDescription;
                object converted = MappingUtility.DoConversion(output.Type.GetNativeType(), value, RESULT_NAME);
                this.mapping = new ConstantInputMapping(RESULT_NAME, output.Type.GetTypeName(), output.IsList, converted);
            }
            Validate(rule, true);
        }

        /// <summary>
        /// The text shown in the cell: the mapping's own text, or empty for an empty cell.
        /// </summary>
        public string ToString(MatrixRule rule)
        {
            return mapping == null ? string.Empty : mapping.ToString();
        }

        /// <summary>
        /// The issues found by the last validation; the cell is validated first if it never was.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(MatrixRule rule)
        {
            if (validationIssues == null)
            {
                Validate(rule, false);
            }
            return validationIssues;
        }

        /// <summary>
        /// Validates the mapping of the cell against the rule. With notify the rule tells its
        /// watchers that this cell changed.
        /// </summary>
        public void Validate(MatrixRule rule, bool notify)
        {
            var issues = new List<ValidationIssue>();
            if (mapping is IValidationSource source)
            {
                issues.AddRange(source.GetValidationIssues() ?? new ValidationIssue[0]);
            }
            validationIssues = issues.ToArray();

            if (notify)
            {
                rule.OnIntersectionChanged(this);
            }
        }
    }
}
