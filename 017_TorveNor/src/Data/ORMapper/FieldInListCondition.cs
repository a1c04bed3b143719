namespace TorveNor.Data.ORMapper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System.Data;

    /// <summary>
    /// Checks against multiple values that belong to the same field. The values of the 
    /// condition should match exactly one of the values in the list.
    /// </summary>
    [Serializable()]
    public class FieldInListCondition : WhereCondition
    {
        #region Members
        private string fieldName;
        private ArrayList values = new ArrayList();
        private List<string> paramNames = new List<string>();
        private IORMFieldConverter fieldConverter;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the values list.
        /// </summary>
        /// <value>The values.</value>
        public ArrayList Values
        {
            get
            {
                return this.values;
            }
        }

        /// <summary>
        /// Gets the parameters names - 
        /// only available after GetWhereString was called on this
        /// instance.
        /// </summary>
        public List<string> ParamNames
        {
            get
            {
                return this.paramNames;
            }
        }

        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FieldInListCondition(string fieldName)
        {
            this.fieldName = fieldName;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Gets or sets the field converter.
        /// </summary>
        /// <value>The field converter.</value>
        public IORMFieldConverter FieldConverter
        {
            get
            {
                return fieldConverter;
            }
            set
            {
                fieldConverter = value;
            }
        }

        /// <summary>
        /// Builds the SQL part of the class.
        /// </summary>
        /// <returns>
        /// The SQL code for the current instance.
        /// </returns>
        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // One name per value, each drawn from the sequence so the names stay unique within the
            // command.
            string[] templist = new string[values.Count];
            for (int i = 0; i < templist.Length; i++)
            {
                templist[i] = ORMHelper.GetParameterNameForField(driver, FieldName, sequence);
            }

            // Names are replaced on each render, so binding must use the names from the last
            // rendered text.
            this.ParamNames.Clear();
            this.ParamNames.AddRange(templist);

            // An empty value list renders "in (  )", which is not a valid expression.
            return this.fieldName + @" in ( " + String.Join(", ", this.ParamNames.ToArray()) + " ) ";
        }

        /// <summary>
        /// Adds the values into the command where the sql string was used.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Values and ParamNames pair by index, so the list must not change between rendering
            // and binding.
            for (int i = 0; i < this.values.Count; i++)
            {
                IDataParameter cp = ORMHelper.BuildParameter(command, this.ParamNames[i], ORMHelper.GetDbParamValue(this.values[i]), this.FieldConverter, driver);
                command.Parameters.Add(cp);
            }
        }
        #endregion

    }
}
