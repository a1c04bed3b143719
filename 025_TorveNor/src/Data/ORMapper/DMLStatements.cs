/*
 * Builds and runs SQL statements that return an affected-row count: a raw statement, a
 * parameterized statement and a generated INSERT. Each Execute overload without a transaction
 * passes null to the transactional overload. That overload creates a command, sets its timeout,
 * text and optional transaction, attaches parameters and calls ExecuteNonQuery. The shared base
 * supplies a parameter-naming sequence, an ordinal for sorting statements and an optional timeout
 * that overrides the connection default. GetParametersAsPairs exposes the bound values as DataPair
 * arrays through SqlStatementHelper.
 */
namespace TorveNor.Data.ORMapper;

using System.Data;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Profiler;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Runtime.Serialization;

[DataContract]
public abstract class BaseNoReturnSql : NoReturnSqlStatement, SqlStatement, IComparable, IStatementHasParameters
{
    public abstract long Execute(IDbConnection conn, IORMDatabaseInterface driver);
    public abstract long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver);
    public abstract string GetSql(IORMDatabaseInterface driver);
    public abstract DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver);

    [DataMember]
    public ORMCommandSequence Sequence
    {
        // Creates a new sequence whenever the field is null, for example after the setter was
        // given null, so the getter never returns null.
        get
        {
            if (sequence == null)
            {
                sequence = new ORMCommandSequence();
            }

            return sequence;
        }
        set { sequence = value; }
    }

    [DataMember]
    public int ExecutionOrdinal
    {
        get
        {
            return executionOrdinal;
        }

        set
        {
            executionOrdinal = value;
        }
    }

    /// <summary>
    /// InsertStatement hands this field straight to its FieldSetValue items, which draw parameter
    /// names from it.
    /// </summary>
    protected ORMCommandSequence sequence = new ORMCommandSequence();
    int executionOrdinal;
    /// <summary>
    /// Orders statements by ExecutionOrdinal, so ordinals 2 and 5 give a negative result. An object
    /// that is not a NoReturnSqlStatement, including null, compares as equal and returns 0.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is NoReturnSqlStatement)
        {
            return this.ExecutionOrdinal.CompareTo((obj as NoReturnSqlStatement).ExecutionOrdinal);
        }
        return 0;
    }

    [DataMember]
    public int? CommandTimeout { get; set; }
}

[Serializable]
[DataContract]
public class SqlStatementCommand : BaseNoReturnSql, ReturnSetSQLStatement
{
    private string statement;
    private int maxResultSetSize = -1;

    public SqlStatementCommand(){}
    
    public SqlStatementCommand(string statement)
    {
        this.statement = statement;
    }
    
    [DataMember]
    public string Statement
    {
        get { return statement; }
        set { statement = value; }
    }
    
    /// <summary>
    /// Loads the whole result through FillResult and counts the rows of the first table, so the
    /// query runs in full on each call.
    /// </summary>
    public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
    {
        return this.FillResult(conn, driver).Tables[0].Rows.Count;
    }
    
    [DataMember]
    public int MaxResultSetSize
    {
        get { return maxResultSetSize; }
        set { maxResultSetSize = value; }
    }
    
    public IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
    {
        using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            cmd.CommandText = this.GetSql(driver);
            if (CommandTimeout.HasValue)
            {
                cmd.CommandTimeout = CommandTimeout.Value;
            }
            
            return cmd.ExecuteReader();
        }
    }
    
    /// <summary>
    /// Runs the statement text unchanged inside a database profiling scope and loads the reader
    /// into a new DataSet. Constraints are switched off first, so rows that break constraints
    /// created during the load raise no error.
    /// </summary>
    public System.Data.DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
    {
        DataSet ds = new DataSet();
        ds.EnforceConstraints = false;
        using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
            cmd.Connection = conn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = this.GetSql(driver);
            if (CommandTimeout.HasValue)
            {
                cmd.CommandTimeout = CommandTimeout.Value;
            }
            using (ProfilerService.StartProfile(TorveNor.Utilities.Profiler.ProfilerType.Database, cmd.CommandText, null, 0))
                using (IDataReader resultSet = cmd.ExecuteReader())
                    ds.Load(resultSet, LoadOption.OverwriteChanges, new string[1]);

            return ds;
        }
    }

    public override string GetSql(IORMDatabaseInterface driver)
    {
        return statement;
    }

    public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
    {
        return Execute(conn, null, driver);
    }

    /// <summary>
    /// Sends the raw statement with no parameters; when tr is null, the command's Transaction is
    /// left unset.
    /// </summary>
    public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
    {
        using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
            cmd.CommandText = this.statement;
            if (tr != null)
                cmd.Transaction = tr;
            if (CommandTimeout.HasValue)
                cmd.CommandTimeout = CommandTimeout.Value;
            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// A plain statement carries no bound values, so an empty array is returned rather than null.
    /// </summary>
    public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
    {
        return new DataPair[0];
    }
}

[Serializable]
[DataContract]
public class SqlCommandWithParams:BaseNoReturnSql
{
    private string commandStatement;
    private List<CommandParam> commandParams = new List<CommandParam>();

    public SqlCommandWithParams(){}
    
    /// <summary>
    /// Rejects a null name and any name already added, using ordinal, case-sensitive equality. For
    /// example, "Id" followed by "Id" throws, while "Id" and "id" are both kept. A null or empty
    /// array leaves the list empty.
    /// </summary>
    public SqlCommandWithParams(string commandStatement, CommandParam[] parameters)
    {
        this.CommandStatement = commandStatement;
        if (parameters != null && parameters.Length > 0)
        {
            foreach (CommandParam param in parameters)
            {
                if (param.Name == null)
                    throw new ArgumentException("param name is null.", "parameters");
                if (this.CommandParams.Any(p => string.Equals(p.Name, param.Name)))
                    throw new ArgumentException(string.Format("duplicated param name '{0}'", param.Name), "parameters");
                this.CommandParams.Add(param);
            }
        }
    }
    
    [DataMember]
    public string CommandStatement
    {
        get { return commandStatement; }
        set { commandStatement = value; }
    }
    
    [DataMember]
    public List<CommandParam> CommandParams
    {
        get { return commandParams; }
        set { commandParams = value; }
    }
    
    
    public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
    {
        return Execute(conn, null, driver);
    }

    /// <summary>
    /// Parameters are added through CommandParam.AddToCommand, so a ProcedureParam also gets its
    /// direction set.
    /// </summary>
    public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
    {
        using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandTimeout = this.CommandTimeout.HasValue ? this.CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
            cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            cmd.CommandText = GetSql(driver);
            if (tr != null)
                cmd.Transaction = tr;
            foreach (CommandParam param in CommandParams)
            {
                param.AddToCommand(cmd, driver);
            }

            // An explicit CommandTimeout is applied last, so it takes precedence over the
            // connection default set above.
            if (CommandTimeout.HasValue)
            {
                cmd.CommandTimeout = CommandTimeout.Value;
            }
            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Returns one pair per parameter, in list order, named by CommandParam.Name rather than the
    /// driver's safe name.
    /// </summary>
    public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
    {
        List<DataPair> pairs = new List<DataPair>();
        foreach (var cmdP in CommandParams)
        {
            pairs.Add(SqlStatementHelper.ConvertCommandParamToDataPair(driver, cmdP));
        }

        return pairs.ToArray();
    }

    public override string GetSql(IORMDatabaseInterface driver)
    {
        return this.CommandStatement;
    }
}

[Serializable]
[DataContract]
public class InsertStatement : BaseNoReturnSql
{
    private string tableName;
    private string schemaName;
    private List<FieldSetValue> values = new List<FieldSetValue>();

    public InsertStatement(){}
    
    public InsertStatement(string tableName)
    {
        this.tableName = tableName;
    }

    public InsertStatement(string tableName, string schemaName)
    {
        this.tableName = tableName;
        this.schemaName = schemaName;
    }
    
    /// <summary>
    /// A null or empty list leaves Values empty. Otherwise the items are copied into the
    /// statement's own list, so later adds or removes on the caller's list are not seen.
    /// </summary>
    public InsertStatement(string tableName, List<FieldSetValue> values):this(tableName)
    {
        if (values != null && values.Count > 0)
            this.values.AddRange(values);
    }
    public InsertStatement(string tableName, string schemaName, List<FieldSetValue> values): this(tableName, values)
    {
        this.schemaName = schemaName;
    }
    [DataMember]
    public string TableName
    {
        get { return tableName; }
        set { tableName = value; }
    }

    [DataMember]
    public string SchemaName
    {
        get { return schemaName; }
        set { schemaName = value; }
    }

    /// <summary>
    /// Affects the table name only; GetSql always passes the schema name to the driver with quoting
    /// set to false.
    /// </summary>
    [DataMember]
    public bool IsTableNameQuoted { get; set; }

    [DataMember]
    public List<FieldSetValue> Values
    {
        get { return values; }
        set { values = value; }
    }
    
    public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
    {
        return Execute(conn, null, driver); 
    }

    /// <summary>
    /// GetSql runs first and makes each FieldSetValue pick and cache its parameter name from the
    /// shared sequence. ApplyValuesToCommand then reuses those cached names, so the SQL text and
    /// the bound parameters agree.
    /// </summary>
    public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
    {
         using (IDbCommand cmd = conn.CreateCommand())
        {
            cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            cmd.CommandText = GetSql(driver);
            if (tr != null)
                cmd.Transaction = tr;
            foreach (FieldSetValue value in Values)
            {
                value.ApplyValuesToCommand(cmd, driver, sequence);
            }

            if (CommandTimeout.HasValue)
            {
                cmd.CommandTimeout = CommandTimeout.Value;
            }
            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Field names and placeholders are gathered in one loop, so their positions line up. For table
    /// T in schema S with values for fields A and B, the result is insert into S.T(A, B) values
    /// (pA, pB), using the driver's safe names and the sequence's placeholders. A
    /// FieldSetExpression puts its raw expression where a placeholder would go.
    /// </summary>
    public override string GetSql(IORMDatabaseInterface driver)
    {
        List<string> fields = new List<string>();
        List<string> parameters = new List<string>();
        
        foreach (FieldSetValue val in Values)
        {
            fields.Add(val.GetFieldName(driver));
            parameters.Add(val.GetFieldParameterName(driver, sequence));
        }
        string fieldStatement = String.Join(", ", fields.ToArray());
        string parameterStatement = String.Join(", ", parameters.ToArray());
        string tableNameStatement = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, IsTableNameQuoted));
        return "insert into " + tableNameStatement + "(" + fieldStatement + ") values (" + parameterStatement + ")";
    }

    /// <summary>
    /// No where conditions apply to an insert, so only field values are converted. A pair's name
    /// stays null until GetSql or Execute has assigned that value's parameter name.
    /// </summary>
    public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
    {
        return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, values, null);
    }
}
