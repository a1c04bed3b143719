/*
 * Models SQL WHERE clauses as a serializable tree of conditions. Each node renders its text for a
 * database driver and separately binds its values to a command, with both steps sharing one
 * ORMCommandSequence. Sets hold child conditions, render them joined by "and" or "or" inside
 * parentheses, and bind their values by visiting the children in list order.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

// each WhereCondition subclass must be [Serializable] and [DataContract]
namespace TorveNor.Data.ORMapper
{
    [Serializable]
    [DataContract]
    public abstract class WhereCondition
    {
        /// <summary>
        /// Produces this condition's SQL text for the given driver; ApplyValuesToCommand must later
        /// bind the values this text refers to.
        /// </summary>
        public abstract string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence);
        public abstract void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence);
    }

    [Serializable]
    [DataContract]
    public abstract class AbstractWhereSet : WhereCondition
    {
        /// <summary>
        /// Set members are rendered and bound in this list's order; nested sets are allowed because
        /// a set is itself a condition.
        /// </summary>
        private List<WhereCondition> whereConditions = new List<WhereCondition>();

        public AbstractWhereSet()
        {
        }
        public AbstractWhereSet(WhereCondition[] whereConditions)
        {
            this.whereConditions.AddRange(whereConditions);
        }

        [DataMember]
        public List<WhereCondition> WhereConditions
        {
            get { return whereConditions; }
            set { whereConditions = value; }
        }

        /// <summary>
        /// Visits children in the same order as GetWhereString, so each condition binds its values
        /// in the order its text was produced.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            foreach (WhereCondition whereCondition in this.WhereConditions)
            {
                whereCondition.ApplyValuesToCommand(command, driver, sequence);
            }
        }
    }

    [Serializable]
    [DataContract]
    public class AndWhereSet : AbstractWhereSet
    {
        public AndWhereSet()
        {
        }
        public AndWhereSet(params WhereCondition[] whereConditions) : base(whereConditions)
        {
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            List<string> wheres = new List<string>();
            foreach (WhereCondition whereCondition in this.WhereConditions)
            {
                string where = whereCondition.GetWhereString(driver, sequence);
                wheres.Add(where);
            }
            // Parentheses keep the group intact when it is nested. Children rendering X and Y give
            // "( X and Y )", and an empty list gives "(  )".
            string s = "( " + string.Join(" and ", wheres.ToArray()) + " )";
            return s;
        }
    }

    [Serializable]
    [DataContract]
    public class OperatiorWhereSet : AbstractWhereSet
    {
        /// <summary>
        /// Data member on a private field, so the chosen operator survives serialization.
        /// </summary>
        [DataMember]
        private QueryConditionType conditionOperator;

        public OperatiorWhereSet()
        {
        }

        public OperatiorWhereSet(WhereCondition[] whereConditions, QueryConditionType @operator) : base(whereConditions)
        {
            conditionOperator = @operator;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            List<string> wheres = new List<string>();
            foreach (WhereCondition whereCondition in this.WhereConditions)
            {
                string where = whereCondition.GetWhereString(driver, sequence);
                wheres.Add(where);
            }
            // Only And produces " and "; any other QueryConditionType value joins the children
            // with " or ".
            string s = "( " + string.Join(conditionOperator == QueryConditionType.And ? " and " : " or ", wheres.ToArray()) + " )";
            return s;
        }

    }
}
