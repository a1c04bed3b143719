using System;
using System.Data;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Data.Messaging;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
namespace TorveNor.ServiceLayer.Services.EntityID
{
    [AutoRegisterService("IDGeneration")]
    public class EntityIDService : BaseEntityService<EntityIDData>, IEntityIDService
    {
        /// <summary>
        /// Despite the name, this is the width of the padded number, not of the prefix.
        /// </summary>
        public const int DEFAULT_PREFIX_LENGTH = 6;

        /// <summary>
        /// Registers a new instance on first access if none is held, so every later call gets the
        /// same registered service.
        /// </summary>
        public static IEntityIDService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IEntityIDService)))
                {
                    ServicesHolder.RegisterService(typeof(IEntityIDService), new EntityIDService());
                }
                
                return ServicesHolder.GetService<IEntityIDService>();
            }
        }

        /// <summary>
        /// This will return the next ID for the given prefix
        /// left padded with the given pad character to the given length.  Eg. ABC000001
        /// </summary>
        /// <param name="context">the context of the clients use of this function - MUST not be null</param>
        /// <param name="prefix">the prefix for the ID to add before the padded ID</param>
        /// <param name="padChar">the string used to fill the padding</param>
        /// <param name="length">the total length of the padded number</param>
        /// <returns>a string of the complete ID</returns>
        public string GetNextIDFillWithPadChar(AbstractUserContext context, string prefix, string padChar, int length)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            int nextNumber = this.GetNextNumber(context, prefix);

            // PadLeft only widens and never truncates: with "0" and 6, 42 becomes "000042" and
            // 1234567 stays "1234567". Every space is replaced, so a multi-character padChar
            // lengthens the result.
            return prefix + nextNumber.ToString().PadLeft(length).Replace(" ", padChar);
        }

        /// <summary>
        /// This will return the next ID for the given prefix
        /// using the standard length of 6, pad 0, and 1 as the starting value.  Eg. ABC000001
        /// </summary>
        /// <param name="context">the context of the clients use of this function - MUST not be null</param>
        /// <param name="prefix">the prefix for the ID to add before the zero padded ID</param>
        /// <returns>a string of the complete ID</returns>
        public string GetNextID(AbstractUserContext context, string prefix)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            
            // For prefix "ABC" and number 1 this yields "ABC000001".
            return this.GetNextIDFillWithPadChar(context, prefix, "0", DEFAULT_PREFIX_LENGTH);
        }

        /// <summary>
        /// This will return just the next number as an int given the prefix
        /// </summary>
        /// <param name="context">the context of the clients use of this function - MUST not be null</param>
        /// <param name="prefix">the prefix string to append before the integer ID</param>
        /// <returns>the unique integer ID</returns>
        public int GetNextNumber(AbstractUserContext context, string prefix)
        {
            // Stays 0 when the query returns no rows or the value does not parse, so 0 here means
            // no number was read.
            int result = 0;

            // attempt to create the sequence
            try
            {
                // create if it doesn't exist
                this.GetORM().RunQuery(DatabaseDriver.ScriptStorage.GetSequenceCreationScript(this.GetSequenceNameForPrefix(prefix), 1));
            }
            catch
            {
            }

            // get a new number
            DataSet returnValue = this.GetORM().RunQuery(DatabaseDriver.ScriptStorage.GetNextIDSequenceNumberScript(this.GetSequenceNameForPrefix(prefix)));
            if (returnValue != null && returnValue.Tables != null && returnValue.Tables.Count > 0)
            {
                DataTable table = returnValue.Tables[0];
                if (table.Rows != null && table.Rows.Count > 0 && table.Rows[0].ItemArray.Length > 0)
                {
                    // A failed parse leaves result at 0 rather than throwing.
                    int.TryParse(table.Rows[0].ItemArray[0].ToString(), out result);
                }
            }
            return result;
        }

        /// <summary>
        /// This calculates the sequence name for the given prefix
        /// </summary>
        /// <param name="prefix">the user defined prefix</param>
        /// <returns>the valid name for a sequence that represents a prefix</returns>
        private string GetSequenceNameForPrefix(string prefix)
	    {
            // Prefixes that differ only in stripped characters map to the same sequence and so
            // share one counter.
            return StringUtils.StripInvalidCharactersFromVariableName(prefix + "_sequence");
	    }

        /// <summary>
        /// Creates a sequence for each stored rule, starting one past its CurrentID, so numbering
        /// continues from the saved value. A failure is logged and the loop moves on to the next
        /// prefix.
        /// </summary>
        public void Initialize()
        {
            ORM<EntityIDData> orm = new ORM<EntityIDData>();
            EntityIDData[] items = orm.Fetch();
            foreach(var item in items)
            {
                try
                {
                    orm.RunQuery(DatabaseDriver.ScriptStorage.GetSequenceCreationScript(this.GetSequenceNameForPrefix(item.PrefixId), item.CurrentID + 1));
                }
                catch(Exception e)
                {
                    log.Error(e, "Problem creating sequence for prefix " + item.PrefixId);
                }
            }
        }

        #region Member Variables
        private readonly Log log = new Log("EntityIDService");
        #endregion
    }
}
