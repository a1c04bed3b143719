/*
 * Wraps a raw SQL text and its named parameters so they run through the same execute interface as
 * the generated statements. GetSql returns CommandStatement unchanged whatever the driver. Execute
 * adds each CommandParam to the command in list order and runs it as a non-query, and
 * GetParametersAsPairs converts the same list to pairs.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    [DataContract]
    [Serializable]
    public class SqlCommandWithParams : BaseNoReturnSql
    {
        private string commandStatement;
        private List<CommandParam> commandParams = new List<CommandParam>();

        public SqlCommandWithParams()
        {

        }

        /// <summary>
        /// Rejects a parameter whose name is null or was already added. Names are compared
        /// case-sensitively, so 'Id' and 'id' are both accepted. A null or empty array leaves the
        /// list empty.
        /// </summary>
        public SqlCommandWithParams(string commandStatement, CommandParam[] parameters)
        {
            CommandStatement = commandStatement;
            if (parameters != null && parameters.Length > 0)
            {
                foreach (CommandParam param in parameters)
                {
                    if (param.Name == null)
                    {
                        throw new ArgumentException("param name is null.", "parameters");
                    }
                    if (CommandParams.Any(p => string.Equals(p.Name, param.Name)))
                    {
                        throw new ArgumentException(string.Format("duplicated param name '{0}'", param.Name), "parameters");
                    }
                    CommandParams.Add(param);
                }
            }
        }

        [DataMember]
        public string CommandStatement
        {
            get { return commandStatement; }
            set { commandStatement = value; }
        }

        /// <summary>
        /// Assigning this list directly skips the null-name and duplicate checks the constructor
        /// makes.
        /// </summary>
        [DataMember]
        public List<CommandParam> CommandParams
        {
            get { return commandParams; }
            set { commandParams = value; }
        }


        override public long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                if (tr != null) command.Transaction = tr;
                foreach (CommandParam param in CommandParams)
                {
                    param.AddToCommand(command, driver);
                }

                // A non-null CommandTimeout is applied last, so the effective timeout is
                // CommandTimeout, or else the connection default.
                if (CommandTimeout != null)
                    command.CommandTimeout = (int)CommandTimeout;

                return command.ExecuteNonQuery();
            }
        }

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> pairs = new List<DataPair>();
            foreach (CommandParam param in CommandParams)
            {
                // One pair per parameter, in list order.
                pairs.Add(SqlStatementHelper.ConvertCommandParamToDataPair(driver, param));
            }
            return pairs.ToArray();
        }

        /// <summary>
        /// The driver is not consulted, so the text must already be in the target database's
        /// dialect.
        /// </summary>
        public override string GetSql(IORMDatabaseInterface driver)
        {
            return CommandStatement;
        }
    }
}
