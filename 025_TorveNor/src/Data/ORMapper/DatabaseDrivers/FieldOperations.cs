/*
 * Builds the SQL condition text for comparing a field with a bound parameter, for column types
 * where plain operators do not work or must ignore case: Oracle LOB text through DBMS_LOB
 * functions, SQL Server XML converted to nvarchar(MAX), and upper() wrappers for case-insensitive
 * equality. The contains, starts-with and ends-with methods take the parameter value by ref; the
 * XML versions rewrite it with % wildcards for LIKE, while the Oracle versions leave it as is and
 * search with instr positions. Factories map a DataBaseFieldType to an operations object, return a
 * new GeneralFieldOperations for types that are not registered, and each database has one lazily
 * created shared factory.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class ForceCaseInsensitiveOperations : ForceCaseInsensitiveOperationsForKeyField
    {
        public override string GetEqualsCondition(string fieldName, string paramName)
        {
            return string.Format("upper({0}) = upper({1})", fieldName, paramName);
        }

        public override string GetDoesNotEqualCondition(string fieldName, string paramName)
        {
            return string.Format("upper({0}) != upper({1})", fieldName, paramName);
        }
    }

    /// <summary>
    /// Oracle LOB columns cannot be compared with ordinary operators, so equality goes through
    /// DBMS_LOB.COMPARE (0 means equal) and searching through DBMS_LOB.instr.
    /// </summary>
    public class OracleSimpleTextOperations : GeneralFieldOperations
    {
        public override string GetEqualsCondition(string fieldName, string paramName)
        {
            return string.Format("DBMS_LOB.COMPARE({0}, {1}) = 0", fieldName, paramName);
        }

        public override string GetContainsCondition(string fieldName, string paramName, ref object value)
        {
            // instr returns the 1-based position of the first match, or 0 if absent, so no
            // wildcard is added to the value.
            return string.Format("DBMS_LOB.instr({0}, {1}) != 0", fieldName, paramName);
        }

        public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
        {
            // A starts-with match is a first occurrence exactly at position 1.
            return string.Format("DBMS_LOB.instr({0}, {1}) = 1", fieldName, paramName);
        }

        /// <summary>
        /// Example: a field of length 10 and a parameter of length 3 start the search at 10 - 3 + 1
        /// = 8, and the condition holds only when instr returns 8.
        /// </summary>
        public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
        {
            // Starts the search at the last position where the parameter can fit; only a match
            // found exactly there counts.
            return string.Format("DBMS_LOB.instr({0},{1} ,DBMS_LOB.getlength({0})- DBMS_LOB.getlength({1}) + 1) = DBMS_LOB.getlength({0})- DBMS_LOB.getlength({1}) + 1",
                fieldName, paramName);
        }

        public override string GetDoesNotEqualCondition(string fieldName, string paramName)
        {
            return string.Format("DBMS_LOB.COMPARE({0}, {1}) != 0", fieldName, paramName);
        }

        public override string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
        {
            // NLS_UPPER on both sides makes the comparison ignore case.
            return string.Format("DBMS_LOB.COMPARE(NLS_UPPER({0}), NLS_UPPER({1})) = 0",
                fieldName, paramName);
        }

        public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
        {
            return string.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1})) != 0", fieldName, paramName);
        }

        /// <summary>
        /// Ordering comparisons are not offered for LOB text; asking for any of them throws a plain
        /// Exception instead of returning SQL.
        /// </summary>
        public override string GetGreaterThanOrEqualToCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }

        public override string GetLessThanOrEqualToCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }

        public override string GetGreaterThanCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }

        public override string GetLessThanCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }
    }

    /// <summary>
    /// Compares with NLS_UPPER on both sides, so even the plain equals, contains, starts-with and
    /// ends-with conditions ignore case.
    /// </summary>
    public class OracleForceCaseInsensitiveTextOperations : OracleSimpleTextOperations
    {
        public override string GetEqualsCondition(string fieldName, string paramName)
        {
            return string.Format("DBMS_LOB.COMPARE(NLS_UPPER({0}), NLS_UPPER({1})) = 0", fieldName, paramName);
        }

        public override string GetContainsCondition(string fieldName, string paramName, ref object value)
        {
            return string.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1})) != 0", fieldName, paramName);
        }

        public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
        {
            return string.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1})) = 1", fieldName, paramName);
        }

        public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
        {
            // Same position check as the base ends-with, applied to the upper-cased field and
            // parameter.
            return
                string.Format(
                    "DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1}) ,DBMS_LOB.getlength(NLS_UPPER({0})) - DBMS_LOB.getlength(NLS_UPPER({1})) + 1) = DBMS_LOB.getlength(NLS_UPPER({0})) - DBMS_LOB.getlength(NLS_UPPER({1})) + 1",
                    fieldName, paramName);
        }

        public virtual string GetDoesNotEqualCondition(string fieldName, string paramName, ref object value)
        {
            return string.Format("DBMS_LOB.COMPARE(NLS_UPPER({0}), NLS_UPPER({1})) != 0", fieldName, paramName);
        }
    }

    /// <summary>
    /// SQL Server cannot compare XML values directly, so both sides are converted to nvarchar(MAX)
    /// and compared as text.
    /// </summary>
    public class SQLXMLOperations : GeneralFieldOperations
    {
        public override string GetEqualsCondition(string fieldName, string paramName)
        {
            return string.Format("CONVERT(nvarchar(MAX),{0}) = CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        public override string GetContainsCondition(string fieldName, string paramName, ref object value)
        {
            // The caller must bind the rewritten value: "abc" becomes "%abc%". Any % or _ already
            // in the value also acts as a LIKE wildcard.
            value = string.Format("%{0}%", value);
            return string.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
        {
            // "abc" becomes "abc%", so the text must begin with the value.
            value = string.Format("{0}%", value);
            return string.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
        {
            // "abc" becomes "%abc", so the text must end with the value.
            value = string.Format("%{0}", value);
            return string.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        public override string GetDoesNotEqualCondition(string fieldName, string paramName)
        {
            return string.Format("CONVERT(nvarchar(MAX),{0}) != CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        public override string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
        {
            // The SQL is the same as in GetEqualsCondition, so whether case is ignored depends on
            // the collation used for the comparison.
            return string.Format("CONVERT(nvarchar(MAX),{0}) = CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
        {
            value = string.Format("%{0}%", value);
            return string.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
        }

        /// <summary>
        /// Ordering comparisons are not offered for XML; each of these throws a plain Exception.
        /// </summary>
        public override string GetGreaterThanOrEqualToCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }

        public override string GetLessThanOrEqualToCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }

        public override string GetGreaterThanCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }

        public override string GetLessThanCondition(string fieldName, string paramName)
        {
            throw new Exception("The operation does not support");
        }
    }

    public abstract class BaseFieldOperationterFactory
    {
        /// <summary>
        /// Filled by derived constructors; keyed by field type, holding one shared operations
        /// object per registered type.
        /// </summary>
        private Dictionary<DataBaseFieldType, IFieldConditionOperations> fieldOperationsMap =
            new Dictionary<DataBaseFieldType, IFieldConditionOperations>();

        public IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            // An unregistered type gets a new GeneralFieldOperations on each call; it is not
            // stored in the map.
            if (!this.fieldOperationsMap.ContainsKey(type))
            {
                return new GeneralFieldOperations();
            }

            return this.fieldOperationsMap[type];
        }

        /// <summary>
        /// Adds or replaces, so when one type is registered twice the later object wins.
        /// </summary>
        protected void RegisterFieldOperations(DataBaseFieldType type, IFieldConditionOperations fOperations)
        {
            if (!this.fieldOperationsMap.ContainsKey(type))
                this.fieldOperationsMap.Add(type, fOperations);

            this.fieldOperationsMap[type] = fOperations;
        }
    }

    /// <summary>
    /// Registers primary key, string and text fields with SimpleStringOperations and XML with
    /// SQLXMLOperations; all other types fall back to the general operations.
    /// </summary>
    public class MSSQLFieldOperationterFactory : BaseFieldOperationterFactory
    {
        private static MSSQLFieldOperationterFactory factory;

        public MSSQLFieldOperationterFactory()
        {
            this.RegisterFieldOperations(DataBaseFieldType.t_PK_Field, new SimpleStringOperations());
            this.RegisterFieldOperations(DataBaseFieldType.t_String, new SimpleStringOperations());
            this.RegisterFieldOperations(DataBaseFieldType.t_Text, new SimpleStringOperations());
            this.RegisterFieldOperations(DataBaseFieldType.t_XML, new SQLXMLOperations());
        }

        /// <summary>
        /// Double-checked locking on the type object: the first check skips the lock once the
        /// instance exists, and the second stops two threads that both saw null from each building
        /// one.
        /// </summary>
        public static MSSQLFieldOperationterFactory GetInstance()
        {
            if (factory == null)
            {
                // double check for thread safety
                lock (typeof(MSSQLFieldOperationterFactory))
                {
                    if (factory == null)
                    {
                        factory = new MSSQLFieldOperationterFactory();
                    }
                }
            }
            return factory;
        }
    }

    public class OracleFieldOperationterFactory : BaseFieldOperationterFactory
    {
        private static OracleFieldOperationterFactory factory;

        /// <summary>
        /// Text fields use the DBMS_LOB operations; XML is not registered here, so on Oracle it
        /// falls back to the general operations.
        /// </summary>
        public OracleFieldOperationterFactory()
        {
            this.RegisterFieldOperations(DataBaseFieldType.t_PK_Field, new SimpleStringOperations());
            this.RegisterFieldOperations(DataBaseFieldType.t_String, new SimpleStringOperations());
            this.RegisterFieldOperations(DataBaseFieldType.t_Text, new OracleSimpleTextOperations());
        }

        /// <summary>
        /// Same double-checked lazy creation as the SQL Server factory, with its own static
        /// instance.
        /// </summary>
        public static OracleFieldOperationterFactory GetInstance()
        {
            if (factory == null)
            {
                // double check for thread safety
                lock (typeof(OracleFieldOperationterFactory))
                {
                    if (factory == null)
                    {
                        factory = new OracleFieldOperationterFactory();
                    }
                }
            }
            return factory;
        }
    }
}
