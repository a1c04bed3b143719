/*
 * Puts a SQL fragment written by the caller straight into the WHERE clause and binds no
 * parameters, so any values must already be part of the text.
 */
namespace TorveNor.Data.ORMapper
{
    using System;
    using TorveNor.Data.ORMapper.DatabaseDrivers;

    [Serializable()]
    public class LiteralWhereCondition : WhereCondition
    {
        private string whereClause;

        public string WhereClause
        {
            get
            {
                return whereClause;
            }
            set
            {
                whereClause = value;
            }
        }

        /// <summary>
        /// Private, so callers have to supply the clause text.
        /// </summary>
        private LiteralWhereCondition()
        {
        }

        public LiteralWhereCondition(string whereClause)
        {
            this.whereClause = whereClause;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            return whereClause;
        }

        /// <summary>
        /// Adds nothing, because this class creates no placeholders in the fragment.
        /// </summary>
        public override void ApplyValuesToCommand(System.Data.IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
        }
    }
}
