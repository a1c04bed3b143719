/*
 * Builds a "field not in ( ... )" WHERE clause with one bound parameter per entry in Values.
 * GetWhereString has to run before ApplyValuesToCommand, because it fills ParamNames and the
 * second call reads them by index alongside Values, so both calls must see the same Values count.
 */
namespace TorveNor.Data.ORMapper
{
    using System;
    using System.Collections;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System.Collections.Generic;
    using System.Data;

    [Serializable()]
    public class FieldNotInListCondition : WhereCondition
    {
        private string fieldName;
        private ArrayList values = new ArrayList();
        private List<string> paramNames = new List<string>();


        #region Properties

        public ArrayList Values
        {
            get
            {
                return this.values;
            }
        }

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
        public FieldNotInListCondition(string fieldName)
        {
            this.fieldName = fieldName;
        }

        #endregion

        #region Overrides

        public IORMFieldConverter FieldConverter
        {
            get;
            set;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // One name per value, each drawn from the shared sequence, so three values give three
            // names joined by commas inside the parentheses.
            string[] templist = new string[values.Count];
            for (int i = 0; i < templist.Length; i++)
            {
                templist[i] = ORMHelper.GetParameterNameForField(driver, FieldName, sequence);
            }

            // Cleared first so a repeated call replaces the names instead of appending to them.
            this.ParamNames.Clear();
            this.ParamNames.AddRange(templist);

            // The field name goes in as given, without the driver's safe-name step, and an empty
            // Values list gives "not in (  )".
            return this.fieldName + @" not in ( " + string.Join(", ", this.ParamNames.ToArray()) + " ) ";
        }

        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            for (int i = 0; i < this.values.Count; i++)
            {
                // If ParamNames holds fewer names than Values has entries, as happens when this
                // runs before GetWhereString, the list indexer throws.
                IDataParameter cp = ORMHelper.BuildParameter(command, this.ParamNames[i], ORMHelper.GetDbParamValue(this.values[i]), this.FieldConverter, driver);
                command.Parameters.Add(cp);
            }

        }

        #endregion

    }
}
