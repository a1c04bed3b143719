/*
 * Negates another where set by wrapping its text as "NOT ( ... )", and passes parameter binding
 * straight to the inner set with the same sequence.
 */
namespace TorveNor.Data.ORMapper
{
    using System;
    using System.Data;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Data.ORMapper.DatabaseDrivers;


    [Serializable()]
    public class NotCondition : AbstractWhereSet
    {
        private readonly AbstractWhereSet whereSet;

        public NotCondition(AbstractWhereSet whereSet)
        {
            // Rejected when the object is built, so both methods can use the inner set without a
            // null check.
            if (whereSet == null)
            {
                throw new ArgumentNullException("whereSet");
            }
            this.whereSet = whereSet;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            return "NOT ( " + whereSet.GetWhereString(driver, sequence) + " )";
        }

        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            this.whereSet.ApplyValuesToCommand(command, driver, sequence);
        }
    }
}
