/*
 * Reads decimal columns of a SQL Server result through their SqlDecimal value and passes every
 * other call to the wrapped SqlDataReader. GetValue, both indexers and GetValues all go through
 * one decimal check. Callers that read by position, by name or in bulk therefore see decimals the
 * same way. Close and Dispose act on the wrapped reader, so the wrapper takes over its lifetime.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// Wraps a SQL Server data reader; decimal columns are read through their SqlDecimal value,
	/// every other member passes through to the native reader.
	/// </summary>
	public class MssqlDecimalDataReader : IDataReader
	{
		/// <summary>
		/// The native reader that every member reads from. It is set once in the constructor and
		/// never replaced.
		/// </summary>
		private SqlDataReader reader;

		public MssqlDecimalDataReader(SqlDataReader reader)
		{
			// Rejecting null here means no later member has to check the reader before using it.
			if (reader == null)
				throw new ArgumentNullException("reader");
			this.reader = reader;
		}

		public decimal GetDecimal(int i)
		{
			// A null column gives a SqlDecimal whose Value throws, so callers check IsDBNull
			// before calling this.
			return reader.GetSqlDecimal(i).Value;
		}

		public object GetValue(int i)
		{
			// Only columns that SqlClient reports as decimal take the SqlDecimal path. All other
			// types come straight from the native GetValue.
			if (reader.GetFieldType(i) == typeof(decimal))
			{
				var value = reader.GetSqlDecimal(i);
				// A null decimal becomes DBNull.Value, matching what IDataReader.GetValue returns
				// for null in any other column.
				return value.IsNull ? (object)DBNull.Value : value.Value;
			}
			return reader.GetValue(i);
		}

		public int GetValues(object[] values)
		{
			// Fills no more than both sizes allow. For example, a 3-element array on a 5-column
			// row fills 3 slots and returns 3.
			int count = Math.Min(values.Length, reader.FieldCount);
			for (int i = 0; i < count; i++)
			{
				// Goes through GetValue, not the native GetValues, so decimal columns keep the
				// SqlDecimal handling.
				values[i] = GetValue(i);
			}
			return count;
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			// The name is resolved to a position by the native reader, then read through the same
			// decimal check as the positional indexer.
			get { return GetValue(reader.GetOrdinal(name)); }
		}

		public int Depth
		{
			get { return reader.Depth; }
		}

		public bool IsClosed
		{
			get { return reader.IsClosed; }
		}

		public int RecordsAffected
		{
			get { return reader.RecordsAffected; }
		}

		public int FieldCount
		{
			get { return reader.FieldCount; }
		}

		public void Close()
		{
			reader.Close();
		}

		public DataTable GetSchemaTable()
		{
			return reader.GetSchemaTable();
		}

		public bool NextResult()
		{
			return reader.NextResult();
		}

		public bool Read()
		{
			return reader.Read();
		}

		public bool GetBoolean(int i)
		{
			return reader.GetBoolean(i);
		}

		public byte GetByte(int i)
		{
			return reader.GetByte(i);
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			return reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
		}

		public char GetChar(int i)
		{
			return reader.GetChar(i);
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			return reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
		}

		public IDataReader GetData(int i)
		{
			return reader.GetData(i);
		}

		public string GetDataTypeName(int i)
		{
			return reader.GetDataTypeName(i);
		}

		public DateTime GetDateTime(int i)
		{
			return reader.GetDateTime(i);
		}

		public double GetDouble(int i)
		{
			return reader.GetDouble(i);
		}

		public Type GetFieldType(int i)
		{
			return reader.GetFieldType(i);
		}

		public float GetFloat(int i)
		{
			return reader.GetFloat(i);
		}

		public Guid GetGuid(int i)
		{
			return reader.GetGuid(i);
		}

		public short GetInt16(int i)
		{
			return reader.GetInt16(i);
		}

		public int GetInt32(int i)
		{
			return reader.GetInt32(i);
		}

		public long GetInt64(int i)
		{
			return reader.GetInt64(i);
		}

		public string GetName(int i)
		{
			return reader.GetName(i);
		}

		public int GetOrdinal(string name)
		{
			return reader.GetOrdinal(name);
		}

		public string GetString(int i)
		{
			return reader.GetString(i);
		}

		public bool IsDBNull(int i)
		{
			return reader.IsDBNull(i);
		}

		public void Dispose()
		{
			reader.Dispose();
		}
	}
}
