namespace TorveNor.Data.ORMapper
{
    using System;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System.Data;

    using System.Runtime.Serialization;

    /// <summary>
    /// A field set to an expression (like a computation)
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class FieldSetExpression : FieldSetValue
    {
        private string expression;

        /// <summary>
        /// The value is null because the right-hand side is the expression text, not a bound value.
        /// </summary>
        public FieldSetExpression(string fieldName, string expression) : base(fieldName, null)
        {
            this.expression = expression;
        }

        /// <summary>
        /// Gets or sets the value expression.
        /// </summary>
        /// <value>The value.</value>
        [DataMember()]
        public string ValueExpression
        {
            get
            {
                return this.expression;
            }
            set
            {
                this.expression = value;
            }
        }

        public override string GetAssignmentString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // The expression goes into the text as given; nothing is bound for it.
            return GetFieldName(driver) + " = " + ValueExpression;
        }

        /// <summary>
        /// Applies template values to the command given. Used to handle parameterization (use only the same WhereSet for one command). Commands with hard coded SQL in command text do not get applied
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="driver">Driver.</param>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Nothing to bind, since the assignment has no parameter.
            return;
        }

        public override string GetFieldParameterName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Returns the expression in place of a parameter name, so callers get the same text as
            // the assignment.
            return ValueExpression;
        }
    }
}
