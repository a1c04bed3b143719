namespace TorveNor.Data.ORMapper
{
    using System;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// An OR WHERE set.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OrWhereSet : AbstractWhereSet
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="OrWhereSet"/> class.
        /// </summary>
        /// <param name="whereConditions">Where conditions.</param>
        public OrWhereSet(params WhereCondition[] whereConditions)
            : base(whereConditions)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OrWhereSet"/> class.
        /// </summary>
        public OrWhereSet()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the where string.
        /// </summary>
        /// <returns>The where string.</returns>
        /// <param name="driver">Driver.</param>
        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Each condition renders its own text with the same sequence, so parameter names drawn
            // from it stay distinct across the whole group.
            List<string> whereConditionStrings = new List<string>();

            // build the string for WHERE condition
            foreach (WhereCondition condition in this.WhereConditions)
            {
                // get the string of this condition
                string conditionString = condition.GetWhereString(driver, sequence);

                // add it to the WHERE list
                whereConditionStrings.Add(conditionString);
                
            } // next condition

            // With no conditions this yields "(  )", which is not a valid expression; callers
            // should only render a set that holds at least one condition.
            return @"( " + String.Join(@" or ", whereConditionStrings.ToArray()) + @" )";
        }
        #endregion
    }
}
