/*
 * Runs one SQL text on a given connection and logs each stage. It records the status, column
 * names, rows converted to display values, and execution statistics. The constructor creates the
 * command and marks the query Running with empty data. Execute then reads results on a thread-pool
 * task inside a statistics wrapper: SQL Server connection statistics when the connection is a
 * SqlConnection, a stopwatch otherwise. Failures are caught into Error with status Error, so
 * callers read the outcome from the object rather than from an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class SqlQuery
    {
        private static Log log = new Log(DBQueryUtils.LOG_CATEGORY);

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string SqlText { get; set; }

        [DataMember]
        public Status QueryStatus { get; set; }

        [DataMember]
        public IEnumerable<DataPair> Stats { get; set; }

        /// <summary>
        /// Starts empty. Execute fills it with one array per row, each value either null or the
        /// result of CultureHelper.ConvertToDisplayText.
        /// </summary>
        [DataMember]
        public object[][] Data { get; set; }

        [DataMember]
        public string[] Columns { get; set; }

        [DataMember]
        public string Error { get; set; }

        /// <summary>
        /// Command and Connection are live objects, kept out of JSON output and, lacking
        /// DataMember, out of data-contract output.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        [JsonIgnore]
        public IDbCommand Command { get; set; }

        [System.Web.Script.Serialization.ScriptIgnore]
        [JsonIgnore]
        public IDbConnection Connection { get; set; }

        public SqlQuery() {}

        public SqlQuery(IDbConnection connection, string sqlText, Status status = Status.Running)
        {
            var id = Guid.NewGuid().ToString();

            var command = connection.CreateCommand();

            command.CommandText = sqlText;

            Id = id;
            QueryStatus = status;
            SqlText = sqlText;
            Connection = connection;
            Command = command;
            // Empty rather than null, so Page can count and slice it before or without a
            // successful run.
            Data = new object[][] {};

            log.Info($"Query has been created. {ToString()}");
        }

        public async Task Execute(CultureInfo culture, bool slow = false)
        {
            log.Info($"Query is starting: {ToString()}");

            // With slow set, the run starts only after a ten-second pause.
            if (slow)
            {
                await Task.Delay(10000);
            }

            // Declared outside the try so finally can close it when a later step throws. It stays
            // null if ExecuteReader itself fails.
            IDataReader reader = null;

            try
            {
                // Columns and Data are set as side effects inside the lambda. The statistics
                // helpers ignore the reader it returns.
                Stats = await GetStatistic(() =>
                {
                    reader = Command.ExecuteReader();

                    Columns = GetColumnNames(reader);

                    // ToArray reads every row here, before finally closes the reader.
                    Data = DBQueryUtils.GetArraysFromQuery(reader).ToArray();

                    ConvertToClientData(Data, culture);

                    return reader;
                });

                log.Info($"Query has been finished. {ToString()}");

                // Reached only when running, reading, conversion and statistics all succeeded.
                QueryStatus = Status.Finished;
            }
            catch (Exception e)
            {
                log.Error(e);

                log.Info($"Error happened during execution query {ToString()}");

                QueryStatus = Status.Error;

                Error = e.Message;
            }
            finally
            {
                reader?.Close();
            }
        }

        public override string ToString()
        {
            return $"Id = \"{Id}\", Sql = \"{SqlText}\"";
        }

        private Task<List<DataPair>> GetStatistic(Func<IDataReader> action)
        {
            return Task.Factory.StartNew(() =>
                ConnectionUtilities.IsConnection<SqlConnection>(Connection)
                    ? GetMsSqlStatistics(() => action.Invoke())
                    : GetDefaultStatistics(() => action.Invoke()));
        }

        private List<DataPair> GetDefaultStatistics(Func<IDataReader> action)
        {
            var stopwatch = Stopwatch.StartNew();
            action.Invoke();
            stopwatch.Stop();
            return new List<DataPair>
            {
                new DataPair("Execution time (ms)", stopwatch.ElapsedMilliseconds)
            };
        }

        private List<DataPair> GetMsSqlStatistics(Func<IDataReader> action)
        {
            var connection = ConnectionUtilities.ConvertTo<SqlConnection>(Connection);
            // Resetting before the run and again after it keeps the counts limited to this query's
            // execution on the connection.
            connection.ResetStatistics();
            action.Invoke();
            var statistics = connection.RetrieveStatistics();

            var result = new List<DataPair> {new DataPair("Execution time (ms)", statistics["ExecutionTime"])};

            // Row-count labels depend on keywords in the text. An UPDATE alone reports Updated
            // Rows and a DELETE alone Deleted Rows. Both give Affected Rows, and neither adds no
            // count.
            if (HasSelect())
            {
                result.Add(new DataPair("Selected Rows", statistics["SelectRows"]));
            }

            if (HasUpdate() && !HasDelete())
            {
                result.Add(new DataPair("Updated Rows", statistics["IduRows"]));
            }
            else if (HasDelete() && !HasUpdate())
            {
                result.Add(new DataPair("Deleted Rows", statistics["IduRows"]));
            }
            else if (HasDelete() && HasUpdate())
            {
                result.Add(new DataPair("Affected Rows", statistics["IduRows"]));
            }

            connection.ResetStatistics();
            return result;
        }

        private bool HasSelect()
        {
            // Lower-casing plus word boundaries matches SELECT or Select but not selected. A
            // keyword inside a comment or string literal also matches.
            return Regex.IsMatch(SqlText.ToLower(), @"\bselect\b");
        }

        private bool HasUpdate()
        {
            return Regex.IsMatch(SqlText.ToLower(), @"\bupdate\b");
        }

        private bool HasDelete()
        {
            return Regex.IsMatch(SqlText.ToLower(), @"\bdelete\b");
        }

        private string[] GetColumnNames(IDataReader reader)
        {
            // Unnamed columns get numbers that count only the unnamed ones: names id, empty, empty
            // become id, column 1, column 2.
            var emptyColumnIndex = 1;

            return Enumerable.Range(0, reader.FieldCount)
                .Select(index =>
                {
                    var name = reader.GetName(index);
                    return !string.IsNullOrEmpty(name) ? name : $"column {emptyColumnIndex++}";
                }).ToArray();
        }

        private static void ConvertToClientData(object[][] data, CultureInfo culture)
        {
            if (data != null)
            {
                foreach (var items in data)
                {
                    if (items != null)
                    {
                        for (var j = 0; j < items.Length; j++)
                        {
                            // DBNull and null both become null, so the client sees one
                            // representation of a missing value.
                            if (items[j] is DBNull || items[j] == null)
                            {
                                items[j] = null;
                            }
                            else
                            {
                                items[j] = CultureHelper.ConvertToDisplayText(items[j], culture);
                            }
                        }
                    }
                }
            }
        }
    }
}
