/*
 * Builds SQL WHERE fragments and their bound parameter values for the ORM from a tree of condition
 * objects. Each WhereCondition first renders its text through GetWhereString and then adds its
 * values to the command through ApplyValuesToCommand. Sets recurse into their children in list
 * order, so the parameter names chosen while rendering are the ones bound later. That makes the
 * call order a rule: GetWhereString must run before ApplyValuesToCommand on the same instance,
 * because field conditions cache their parameter name and the full-text and list conditions store
 * the search text or names computed during rendering. Field conditions take dialect-specific
 * operator text from an IFieldConditionOperations supplied by a converter, falling back to
 * GeneralFieldOperations, while ORMOrderBy is a plain serializable sort specification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Oracle.ManagedDataAccess.Client;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// A serializable pair of a field name and a sort direction; the parameterless constructor lets
    /// DataContract deserialization create an instance and then fill both properties.
    /// </summary>
    [DataContract]
    public class ORMOrderBy
    {
        private string fieldName;
        private ORMResultOrder order;

        public ORMOrderBy()
        {}

        public ORMOrderBy(string field, ORMResultOrder resultOrder)
        {
            FieldName = field;
            Order = resultOrder;
        }

        [DataMember]
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        [DataMember]
        public ORMResultOrder Order
        {
            get { return order; }
            set { order = value; }
        }
    }

    [Serializable]
    [DataContract]
    public abstract class WhereCondition
    {
        /// <summary>
        /// Returns the SQL fragment for this condition and may draw parameter names from sequence;
        /// those names must match the ones later bound by ApplyValuesToCommand.
        /// </summary>
        public abstract string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence);
        /// <summary>
        /// Adds to command the values for the parameter names produced by GetWhereString;
        /// conditions that render no parameters leave the command untouched.
        /// </summary>
        public abstract void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence);
    }

    [Serializable]
    [DataContract]
    public abstract class AbstractWhereSet : WhereCondition
    {
        /// <summary>
        /// Child conditions, created empty so the parameterless constructor yields an empty set;
        /// the setter replaces the whole list rather than merging.
        /// </summary>
        private List<WhereCondition> whereConditions = new List<WhereCondition>();

        public AbstractWhereSet()
        {
        }

        public AbstractWhereSet(WhereCondition[] whereConditions)
        {
            // List.AddRange throws ArgumentNullException for a null array, so callers must pass an
            // array, which may be empty.
            this.whereConditions.AddRange(whereConditions);
        }

        [DataMember]
        public List<WhereCondition> WhereConditions
        {
            get { return whereConditions; }
            set { whereConditions = value; }
        }

        /// <summary>
        /// Binds values child by child in the same order GetWhereString walked them, so each child
        /// binds exactly the names it rendered.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            foreach (WhereCondition condition in WhereConditions)
            {
                condition.ApplyValuesToCommand(command, driver, sequence);
            }
        }
    }

    [Serializable]
    [DataContract]
    public class AndWhereSet : AbstractWhereSet
    {
        public AndWhereSet()
        {}

        public AndWhereSet(WhereCondition[] whereConditions) : base(whereConditions)
        {}

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            List<string> innerString = new List<string>();
            foreach (WhereCondition con in WhereConditions)
            {
                string newPart = con.GetWhereString(driver, sequence);
                innerString.Add(newPart);
            }
            return "(" + string.Join(" and ", innerString.ToArray()) + ")";
        }
    }

    [Serializable]
    [DataContract]
    public class OperatiorWhereSet : AbstractWhereSet
    {
        /// <summary>
        /// Marked as a DataMember on the private field so the operator survives DataContract
        /// serialization; a default-constructed set keeps the enum's default value.
        /// </summary>
        [DataMember]
        private QueryConditionType conditionOperator;

        public OperatiorWhereSet()
        {}

        public OperatiorWhereSet(WhereCondition[] whereConditions, QueryConditionType @operator)
            : base(whereConditions)
        {
            conditionOperator = @operator;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            List<string> innerString = new List<string>();
            foreach (WhereCondition con in WhereConditions)
            {
                string newPart = con.GetWhereString(driver, sequence);
                innerString.Add(newPart);
            }
            // Only QueryConditionType.And selects " and "; every other operator value falls
            // through to " or ".
            return "(" + string.Join(conditionOperator == QueryConditionType.And ? " and " : " or ", innerString.ToArray()) + ")";
        }
    }

    [Serializable]
    [DataContract]
    public class OrWhereSet : AbstractWhereSet
    {
        /// <summary>
        /// The params signature lets callers write new OrWhereSet(a, b); calling it with no
        /// arguments passes an empty array, giving an empty set that renders "()".
        /// </summary>
        public OrWhereSet(params WhereCondition[] whereConditions) : base(whereConditions)
        {}

        public OrWhereSet()
        {}

        /// <summary>
        /// Same shape as AndWhereSet but joined with " or ", so children "x" and "y" give "(x or
        /// y)".
        /// </summary>
        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            List<string> innerString = new List<string>();
            foreach (WhereCondition con in WhereConditions)
            {
                string newPart = con.GetWhereString(driver, sequence);
                innerString.Add(newPart);
            }
            return "(" + string.Join(" or ", innerString.ToArray()) + ")";
        }
    }

    [Serializable]
    [DataContract]
    public class FieldWhereCondition : WhereCondition, IConditionHasParameters
    {
        /// <summary>
        /// Left-hand side of the rendered comparison, used as written in the SQL text.
        /// </summary>
        protected string fieldName;
        /// <summary>
        /// Cached after the first GetParamName call, so every later rendering and binding reuses
        /// one name.
        /// </summary>
        protected string paramName = null;
        protected QueryMatchType conditionMatchType;
        /// <summary>
        /// Can be replaced during rendering, because pattern operations receive it by ref; binding
        /// then reads whatever value it holds afterwards.
        /// </summary>
        protected object fieldValue;
        private IORMFieldConverter fieldConverter;
        /// <summary>
        /// Type name kept beside the converter so the converter can be rebuilt after
        /// deserialization, since only the name is a DataMember.
        /// </summary>
        private string overrideConverterTypeName;

        /// <summary>
        /// Private parameterless constructor for serializers; public code must supply field, match
        /// type and value.
        /// </summary>
        private FieldWhereCondition() { }

        public FieldWhereCondition(string fieldName, QueryMatchType conditionMatchType, object value)
        {
            this.fieldName = fieldName;
            this.conditionMatchType = conditionMatchType;
            fieldValue = value;
        }
        
        [DataMember]
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        
        /// <summary>
        /// Returns the cached name if there is one, otherwise asks ORMHelper for a name built from
        /// the field and the sequence and caches it. After the first call the sequence argument is
        /// ignored, so a reused condition keeps its original name. Subclasses override this to name
        /// the parameter differently.
        /// </summary>
        public virtual string GetParamName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            if (!string.IsNullOrEmpty(paramName))
            {
                return paramName;
            }
            paramName = ORMHelper.GetParameterNameForField(driver, fieldName, sequence);
            return paramName;
        }

        [DataMember]
        public QueryMatchType ConditionMatchType
        {
            get { return conditionMatchType; }
            set { conditionMatchType = value; }
        }

        [DataMember]
        public object Value
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }

        /// <summary>
        /// The setter also records the converter's type name; the getter rebuilds the converter
        /// from OverrideConverterTypeName when only the name is known, for example on an instance
        /// whose converter was not carried through serialization.
        /// </summary>
        public IORMFieldConverter FieldConverter
        {
            set
            {
                fieldConverter = value;
                if(fieldConverter != null)
                    OverrideConverterTypeName = TypeUtilities.GetFullTypeName(fieldConverter.GetType());
            }
            get
            {
                if(fieldConverter == null && !string.IsNullOrEmpty(OverrideConverterTypeName))
                {
                    fieldConverter = ORMFieldConverterSerializationHelper.CreateOverrideConverter(OverrideConverterTypeName);
                }
                return fieldConverter;
            }
        }

        /// <summary>
        /// The getter fills in the name from a live converter when none is stored yet, so the
        /// serialized name reflects a converter set through the field alone.
        /// </summary>
        [DataMember]
        public string OverrideConverterTypeName
        {
            set
            {
                overrideConverterTypeName = value;
            }
            get
            {
                if(fieldConverter != null && (string.IsNullOrEmpty(overrideConverterTypeName)))
                {
                    overrideConverterTypeName = TypeUtilities.GetFullTypeName(fieldConverter.GetType());
                }

                return overrideConverterTypeName;
            }
        }
        
        /// <summary>
        /// Takes the parameter name first so it is cached before any binding, then picks operator
        /// text from the converter's operations or the general ones, and dispatches on the match
        /// type.
        /// </summary>
        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            string parameterName = GetParamName(driver, sequence);

            string whereString = "";

            IFieldConditionOperations fieldOps = GetFieldOperations(driver);

            // Any match type without a case here renders as an empty string.
            switch (ConditionMatchType)
            {
                case QueryMatchType.Equals:
                    whereString = fieldOps.GetEqualsCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.EqualsWithoutCase:
                    whereString = fieldOps.GetEqualsWithoutCaseCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.Contains:
                    // The value is passed by ref so the operations can rewrite it for the pattern
                    // form; ApplyValuesToCommand later binds Value, which reads this same field.
                    whereString = fieldOps.GetContainsCondition(FieldName, parameterName, ref fieldValue);
                    break;

                case QueryMatchType.ContainsWithoutCase:
                    whereString = fieldOps.GetContainsWithoutCaseCondition(FieldName, parameterName, ref fieldValue);
                    break;

                case QueryMatchType.DoesNotEqual:
                    whereString = fieldOps.GetDoesNotEqualCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.GreaterThanOrEqualTo:
                    whereString = fieldOps.GetGreaterThanOrEqualToCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.LessThanOrEqualTo:
                    whereString = fieldOps.GetLessThanOrEqualToCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.GreaterThan:
                    whereString = fieldOps.GetGreaterThanCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.LessThan:
                    whereString = fieldOps.GetLessThanCondition(FieldName, parameterName);
                    break;

                // Exists and DoesNotExist are built here without the driver's operations and use
                // no parameter, so ApplyValuesToCommand binds nothing for them.
                case QueryMatchType.Exists:
                    whereString = FieldName + " is not null ";
                    break;

                case QueryMatchType.DoesNotExist:
                    whereString = FieldName + " is null ";
                    break;

                case QueryMatchType.IsNotNull:
                    whereString = fieldOps.GetIsNotNullCondition(FieldName, parameterName);
                    break;

                case QueryMatchType.IsNull:
                    whereString = fieldOps.GetIsNullCondition(FieldName, parameterName);
                    break;

                // Value's text is written straight into the SQL as the right-hand side, with no
                // parameter; FieldName "a.x" and Value "b.y" render "a.x = b.y".
                case QueryMatchType.EqualsToOtherField:
                    whereString = string.Format("{0} = {1}", FieldName, Value);
                    break;

                case QueryMatchType.StartsWith:
                    whereString = fieldOps.GetStartsWithCondition(FieldName, parameterName, ref fieldValue);
                    break;

                case QueryMatchType.EndsWith:
                    whereString = fieldOps.GetEndsWithCondition(FieldName, parameterName, ref fieldValue);
                    break;

                case QueryMatchType.DoesNotContain:
                    // The backing field holds the same text as the FieldName property used by the
                    // other cases.
                    whereString = fieldOps.GetDoesnotContainsCondition(fieldName, parameterName, ref fieldValue);
                    break;

                case QueryMatchType.DoesNotStartWith:
                    whereString = fieldOps.GetDoesNotStartWithCondition(fieldName, parameterName, ref fieldValue);
                    break;
                case QueryMatchType.DoesNotEndWith:
                    whereString = fieldOps.GetDoesNotEndWithCondition(fieldName, parameterName, ref fieldValue);
                    break;
            }

            return whereString;
        }
        
        /// <summary>
        /// Returns early for the match types whose rendered text contains no parameter placeholder.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            if (ConditionMatchType == QueryMatchType.Exists || ConditionMatchType == QueryMatchType.DoesNotExist || ConditionMatchType == QueryMatchType.IsNotNull || ConditionMatchType == QueryMatchType.IsNull || ConditionMatchType == QueryMatchType.EqualsToOtherField)
            {
                return;
            }

            bool hasFoundParam = false;
            
            string parameterName = GetParamName(driver, sequence);

            // With named parameters, a parameter already present under this name is updated in
            // place, so applying the condition to a command that already holds it does not add a
            // second one.
            if (driver.DoesSupportNamedParameter)
            {                
                foreach (System.Data.Common.DbParameter param in command.Parameters)
                {
                    if (param.ParameterName == parameterName)
                    {
                        hasFoundParam = true;
                        param.Value = ORMHelper.GetDbParamValue(Value);
                        break;
                    }
                }
            }
            
            if (hasFoundParam)
            {
                return;
            }
            
            // Otherwise a new parameter is built with the converter and driver and appended;
            // drivers without named parameters always take this path.
            IDataParameter parameter = ORMHelper.BuildParameter(command, parameterName, ORMHelper.GetDbParamValue(Value), FieldConverter, driver);

            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// When no converter is set and the value is neither null nor DBNull, it asks the driver
        /// for a converter by the value's runtime type. It stores that converter through the
        /// setter, so the choice also fixes the type name and is reused by BuildParameter during
        /// binding. With no converter it uses GeneralFieldOperations.
        /// </summary>
        private IFieldConditionOperations GetFieldOperations(IORMDatabaseInterface driver)
        {
            if (FieldConverter == null && Value != null && !Value.Equals(DBNull.Value))
                FieldConverter = driver.GetMappingConverter(Value.GetType());
            
            IFieldConditionOperations fieldOps;
            if (FieldConverter != null)
            {
                fieldOps = FieldConverter.GetFieldOperations();
            }
            else
            {
                fieldOps = new GeneralFieldOperations();
            }

            return fieldOps;
        }

        /// <summary>
        /// Returns a single name/value pair with the value run through the converter, mapping
        /// DBNull to null. If no name is cached yet, one is drawn from a fresh ORMCommandSequence
        /// and cached, so a later GetWhereString reuses that name.
        /// </summary>
        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> parameters = new List<DataPair>();
            
            object outputValue = DBNull.Value;
            outputValue = ORMHelper.GetParameterValueHonoringConverter(Value, driver, FieldConverter, false);
            if (outputValue == DBNull.Value)
            {
                outputValue = null;
            }
            if (string.IsNullOrEmpty(paramName))
            {
                paramName = GetParamName(driver, new ORMCommandSequence());
            }
            parameters.Add(new DataPair(paramName, outputValue));

            return parameters.ToArray();
        }
    }

    /// <summary>
    /// The expression is stored as the base field name, so it forms the left side of the SQL, while
    /// the parameter name is derived from the separate alias; expression "upper(t.name)" with alias
    /// "name" names the parameter after "name".
    /// </summary>
    [Serializable]
    public class FieldExpressionWhereCondition : FieldWhereCondition
    {
        private string aliasField;

        public FieldExpressionWhereCondition(string expression, string fieldName, QueryMatchType conditionMatchType, object value) : base(expression, conditionMatchType, value)
        {
            aliasField = fieldName;
        }

        /// <summary>
        /// Same caching rule as the base method, but the name comes from the alias, so an
        /// expression with spaces or parentheses never feeds the name builder.
        /// </summary>
        public override string GetParamName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            if (!string.IsNullOrEmpty(paramName))
            {
                return paramName;
            }
            paramName = ORMHelper.GetParameterNameForField(driver, aliasField, sequence);
            return paramName;
        }
    }

    /// <summary>
    /// Compares two columns. The second field name is passed where field conditions pass a
    /// parameter name, so the SQL has no placeholders and nothing is bound.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FieldToFieldWhereCondition : WhereCondition
    {
        private string firstFieldName;
        private string secondFieldName;
        private QueryMatchType conditionMatchType;
        /// <summary>
        /// Converter and type name follow the same pairing and lazy rebuild as in
        /// FieldWhereCondition.
        /// </summary>
        IORMFieldConverter fieldConverter;
        private string overrideConverterTypeName;

        private FieldToFieldWhereCondition() { }

        public FieldToFieldWhereCondition(string firstFieldName, string secondFieldName, QueryMatchType conditionMatchType)
        {
            this.firstFieldName = firstFieldName;
            this.secondFieldName = secondFieldName;
            this.conditionMatchType = conditionMatchType;
        }

        [DataMember]
        public string FirstFieldName
        {
            get { return firstFieldName; }
            set { firstFieldName = value; }
        }

        [DataMember]
        public string SecondFieldName
        {
            get { return secondFieldName; }
            set { secondFieldName = value; }
        }

        public IORMFieldConverter FieldConverter
        {
            set
            {
                fieldConverter = value;
                if (fieldConverter != null)
                    OverrideConverterTypeName = TypeUtilities.GetFullTypeName(fieldConverter.GetType());
            }
            get
            {
                if (fieldConverter == null && !string.IsNullOrEmpty(OverrideConverterTypeName))
                {
                    fieldConverter = ORMFieldConverterSerializationHelper.CreateOverrideConverter(OverrideConverterTypeName);
                }
                return fieldConverter;
            }
        }

        [DataMember]
        public string OverrideConverterTypeName
        {
            set
            {
                overrideConverterTypeName = value;
            }
            get
            {
                if (fieldConverter != null && (string.IsNullOrEmpty(overrideConverterTypeName)))
                {
                    overrideConverterTypeName = TypeUtilities.GetFullTypeName(fieldConverter.GetType());
                }

                return overrideConverterTypeName;
            }
        }

        /// <summary>
        /// Read-only; the match type is fixed when the instance is constructed.
        /// </summary>
        public QueryMatchType ConditionMatchType
        {
            get
            {
                return conditionMatchType;
            }
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            string whereString = "";

            IFieldConditionOperations fieldFieldOps = GetFieldOperations(driver);

            // Only the comparison types are handled; pattern, null-check and other types render an
            // empty string.
            switch (ConditionMatchType)
            {
                case QueryMatchType.Equals:
                    whereString = fieldFieldOps.GetEqualsCondition(FirstFieldName, SecondFieldName);
                    break;

                case QueryMatchType.EqualsWithoutCase:
                    whereString = fieldFieldOps.GetEqualsWithoutCaseCondition(FirstFieldName, SecondFieldName);
                    break;

                case QueryMatchType.DoesNotEqual:
                    whereString = fieldFieldOps.GetDoesNotEqualCondition(FirstFieldName, SecondFieldName);
                    break;

                case QueryMatchType.GreaterThanOrEqualTo:
                    whereString = fieldFieldOps.GetGreaterThanOrEqualToCondition(FirstFieldName, SecondFieldName);
                    break;

                case QueryMatchType.LessThanOrEqualTo:
                    whereString = fieldFieldOps.GetLessThanOrEqualToCondition(FirstFieldName, SecondFieldName);
                    break;

                case QueryMatchType.GreaterThan:
                    whereString = fieldFieldOps.GetGreaterThanCondition(FirstFieldName, SecondFieldName);
                    break;

                case QueryMatchType.LessThan:
                    whereString = fieldFieldOps.GetLessThanCondition(FirstFieldName, SecondFieldName);
                    break;
            }

            return whereString;
        }
        
        /// <summary>
        /// Nothing to bind, because both sides of the comparison are columns.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
        }

        /// <summary>
        /// Unlike the field-value version, no converter is inferred here, because there is no value
        /// whose type could select one.
        /// </summary>
        private IFieldConditionOperations GetFieldOperations(IORMDatabaseInterface driver)
        {
            IFieldConditionOperations fieldOps;
            if (FieldConverter != null)
            {
                fieldOps = FieldConverter.GetFieldOperations();
            }
            else
            {
                fieldOps = new GeneralFieldOperations();
            }

            return fieldOps;
        }
    }

    [Serializable]
    [DataContract]
    public class FullTextContainsWhereCondition : WhereCondition
    {
        /// <summary>
        /// Prefix of every full-text parameter name; a process-wide counter is appended to it.
        /// </summary>
        private const string TEXT_CONTAINS_PARAM_NAME = "@TEXT_CONTAINS_PARAM";
        private static int paramCounter;
        /// <summary>
        /// Not serialized, so a deserialized copy draws a fresh name from the counter on first use.
        /// </summary>
        [NonSerialized]
        private string paramName;
        protected string aliasName;
        /// <summary>
        /// Defaults to "*" when the words-only constructor is used.
        /// </summary>
        protected string fieldName = "*";
        /// <summary>
        /// Set only by GetWhereString and read by ApplyValuesToCommand, which is why rendering must
        /// come first.
        /// </summary>
        private string searchTextValue;
        private string[] words;
        private bool any;

        public FullTextContainsWhereCondition(string[] words, bool any)
        {
            this.words = words;
            this.any = any;
        }
        
        public FullTextContainsWhereCondition(string aliasName, string fieldName, string[] words, bool any)
        {
            this.aliasName = aliasName;
            this.fieldName = fieldName;
            this.words = words;
            this.any = any;
        }
        
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public string[] Words
        {
            get { return words; }
            set { words = value; }
        }

        public bool Any
        {
            get { return any; }
            set { any = value; }
        }

        /// <summary>
        /// Cleans and quotes each word, then combines them into one full-text search expression
        /// held in searchTextValue. The returned SQL only references the parameter. A null Words
        /// list is treated as empty.
        /// </summary>
        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            List<string> searchTextList = new List<string>();
            bool hasAnd = false;

            foreach (string word in (Words ?? new string[] { }))
            {
                string searchWord = word;

                // Doubles single quotes and strips double quotes, parentheses, '!' and '|', so a
                // word cannot add its own grouping or operators to the expression.
                searchWord = searchWord.Replace("'", "''").Replace("\"", "").Replace("(", "").Replace(")", "").Replace("!", "").Replace("|", "");

                // Words containing a space, or equal to and, near, or, not in any case, are
                // wrapped in double quotes so they are read as terms rather than operators; since
                // quotes were just stripped, the prefix is always added here.
                if ((searchWord.Contains(" ") || searchWord.ToLower().Equals("and") || searchWord.ToLower().Equals("near") || searchWord.ToLower().Equals("or")) || searchWord.ToLower().Equals("not")) 
                {
                    if (!searchWord.StartsWith("\""))
                        searchWord = "\"" + searchWord;

                    if (!searchWord.EndsWith("\""))
                        searchWord += "\"";
                }

                // Any word containing '&' switches the whole search to the single-phrase branch
                // below.
                if (searchWord.Contains('&'))
                    hasAnd = true;

                // Every term ends up quoted exactly once: "cat" becomes "\"cat\"", and "or",
                // already wrapped above, stays "\"or\"".
                if (!searchWord.StartsWith("\""))
                    searchTextList.Add("\"" + searchWord + "\"");
                else
                    searchTextList.Add(searchWord);
            }

            string field = AliasName;

            if (field != null)
                field = field + ".";

            if (field != null)
            {
                field = field + (fieldName ?? "*");
            }
            else
            {
                field = fieldName ?? "*";
            }
            
            // The '&' branch joins the original words with spaces, cleans them again, drops one
            // leading '&' and every trailing '&', and quotes the result. For example ["&x", "y&"]
            // gives "&x y&", then "x y&", then "x y", and finally "\"x y\"".
            if (hasAnd)
            {
                string syntax = string.Join(" ", Words ?? new string[]{}).Replace("'", "''").Replace("\"", "").Replace("(", "").Replace(")", "").Replace("!", "").Replace("|", "");
                if (syntax.StartsWith("&"))
                    syntax = syntax.Substring(1);
                if (syntax.EndsWith("&"))
                    syntax = syntax.TrimEnd('&');

                searchTextValue = "\"" + syntax + "\"";
            }
            else if (any)
            {
                searchTextValue = string.Join(" or ", searchTextList.ToArray());
            }
            else
            {
                searchTextValue = string.Join(" and ", searchTextList.ToArray());                
            }
            
            // The field name is inserted as stored; for a type filter this gives something like
            // "Contains(entity_type_short_name,@TEXT_CONTAINS_PARAM3)".
            return string.Format("Contains({0},{1})", fieldName, GetParamName());
        }

        /// <summary>
        /// Assigns the name lazily on first call and keeps it for the life of the instance, so
        /// rendering and binding agree.
        /// </summary>
        private string GetParamName()
        {
            if (paramName == null)
            {
                paramName = TEXT_CONTAINS_PARAM_NAME + System.Threading.Interlocked.Increment(ref paramCounter);
            }
            return paramName;
        }

        /// <summary>
        /// Binds searchTextValue, formatted to its string form, under the same parameter name that
        /// GetWhereString referenced.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            IDataParameter parameter = ORMHelper.BuildParameter(command, GetParamName(), string.Format("{0}", ORMHelper.GetDbParamValue(searchTextValue)), driver);
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Parses free text into full-text conditions. The first condition searches entity name and
        /// contents by default, switches adjust its field or its any/all mode, each type: word adds
        /// a separate filter, and the remaining words become its search terms. It returns an empty
        /// array whenever no search words remain, even if type filters were given. A null text
        /// throws at the Split call.
        /// </summary>
        public static FullTextContainsWhereCondition[] CreateFiltersFromText(string text)
        {
            List<FullTextContainsWhereCondition> conditions = new List<FullTextContainsWhereCondition>();
            FullTextContainsWhereCondition entitySearchCondition = new FullTextContainsWhereCondition(null, false);
            // Default target is the column list of entity name and search contents, rendered
            // inside Contains as given.
            entitySearchCondition.fieldName = "(entity.entity_name, entity.search_contents)";
            conditions.Add(entitySearchCondition);

            List<string> textParts = new List<string>();

            string temporaryPartBuild = null;

            // Splits on single spaces only; empty or whitespace parts from repeated spaces are
            // skipped.
            foreach (string part in text.Split(' '))
            {
                if (string.IsNullOrWhiteSpace(part))
                {
                    continue;
                }

                string word = part;
                if (word.Contains("[")) word = word.Replace("[", "");
                if (word.Contains("]")) word = word.Replace("]", "");
                if (word.Contains("(")) word = word.Replace("(", "");
                if (word.Contains(")")) word = word.Replace(")", "");

                // Mode switches can appear anywhere in the text, and the last one wins.
                if (word.ToLower().Equals("-any") || word.ToLower().Equals("-or"))
                {
                    entitySearchCondition.any = true;
                }
                else if (word.ToLower().Equals("-all") || word.ToLower().Equals("-and"))
                {
                    entitySearchCondition.any = false;
                }
                else if (word.ToLower().StartsWith("search:"))
                {
                    // The target after "search:" is lowercased; only name, description, contents,
                    // all or * are accepted, and anything else raises a BusinessRuleException.
                    string searchWhere = word.ToLower().Replace("search:", "");
                    if (searchWhere.ToLower().Equals("name"))
                    {
                        entitySearchCondition.fieldName = "entity.entity_name";
                    }
                    else if (searchWhere.ToLower().Equals("description"))
                    {
                        entitySearchCondition.fieldName = "entity.entity_description";
                    }
                    else if (searchWhere.ToLower().Equals("contents"))
                    {
                        entitySearchCondition.fieldName = "search_contents";
                    }
                    else if (searchWhere.ToLower().Equals("*") || searchWhere.ToLower().Equals("all"))
                    {
                        entitySearchCondition.fieldName = "*";
                    }
                    else
                    {
                        throw new BusinessRuleException("type must be: name, description, contents, all or *");
                    }
                }
                else if (word.ToLower().StartsWith("type:"))
                {
                    // Each type: word adds its own condition on entity_type_short_name, with the
                    // lowercased type name as its only word and all-words mode.
                    string typeName = word.ToLower().Replace("type:", "");
                    FullTextContainsWhereCondition typeCondition = new FullTextContainsWhereCondition("entity", "entity_type_short_name", new string[] { typeName }, false);
                    conditions.Add(typeCondition);
                }
                else // Search text
                {
                    // While a quoted phrase is open, each following word is appended with a space
                    // until one ends with a quote. For example '"big red" car' yields "\"big
                    // red\"" and "car". Switch and type: words are matched before this branch, so
                    // they are never absorbed into a phrase.
                    if (temporaryPartBuild != null)
                    {
                        temporaryPartBuild = temporaryPartBuild + " " + word;

                        if (word.EndsWith("\""))
                        {
                            textParts.Add(temporaryPartBuild);
                            temporaryPartBuild = null;
                        }
                        continue;
                    }

                    if (word.StartsWith("\""))
                    {
                        // The length check makes a lone '"' open a phrase instead of counting as a
                        // complete one.
                        if (word.Length > 1 && word.EndsWith("\""))
                        {
                            textParts.Add(word);
                        }
                        else
                        {
                            temporaryPartBuild = word;
                        }
                    }
                    else
                    {
                        textParts.Add(word);
                    }
                }
            }

            // An unterminated phrase is kept as collected, with its opening quote.
            if (temporaryPartBuild != null)
            {
                textParts.Add(temporaryPartBuild);
            }

            // If no text has been searched for, return an empty condition.
            if (textParts.Count == 0)
                return new FullTextContainsWhereCondition[] { };

            // GetWhereString later strips the quotes and re-wraps the phrase because it contains a
            // space, so "\"big red\"" is searched as "\"big red\"".
            entitySearchCondition.words = textParts.ToArray();
            
            return conditions.ToArray();
        }
    }

    /// <summary>
    /// Inserts caller-supplied SQL text unchanged and binds no parameters.
    /// </summary>
    [Serializable]
    public class LiteralWhereCondition : WhereCondition
    {
        private string whereClause;

        public string WhereClause
        {
            get { return whereClause; }
            set { whereClause = value; }
        }

        private LiteralWhereCondition() { }

        public LiteralWhereCondition(string whereClause)
        {
            this.whereClause = whereClause;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            return whereClause;
        }

        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
        }
    }

    [Serializable]
    public class NotCondition : AbstractWhereSet
    {
        /// <summary>
        /// Delegates both rendering and binding to the wrapped set, so parameter names and order
        /// match those of the set itself; a null set is rejected at construction.
        /// </summary>
        private readonly AbstractWhereSet whereSet;

        public NotCondition(AbstractWhereSet whereSet)
        {
            if (whereSet == null) throw new ArgumentNullException(nameof(whereSet));
            this.whereSet = whereSet;
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // The wrapped set already adds its own parentheses, so "(a = @p1 or b = @p2)" renders
            // as "NOT ((a = @p1 or b = @p2))".
            return "NOT (" + whereSet.GetWhereString(driver, sequence) + ")";
        }

        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            whereSet.ApplyValuesToCommand(command, driver, sequence);
        }
    }

    /// <summary>
    /// Callers fill Values, GetWhereString allocates one parameter name per value into ParamNames,
    /// and ApplyValuesToCommand pairs them by index. Values must therefore not change between the
    /// two calls.
    /// </summary>
    [Serializable]
    public class FieldNotInListCondition : WhereCondition
    {
        private string fieldName;

        public ArrayList Values
        {
            get { return values; }
        }

        public List<string> ParamNames
        {
            get { return paramNames; }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        private ArrayList values = new ArrayList();
        private List<string> paramNames = new List<string>();

        public FieldNotInListCondition(string fieldName)
        {
            this.fieldName = fieldName;
        }

        /// <summary>
        /// Applied to every value's parameter; unlike FieldWhereCondition, this class never infers
        /// a converter.
        /// </summary>
        public IORMFieldConverter FieldConverter { get; set; }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // One name is drawn from the sequence per value; with no values the text is "field not
            // in () ".
            string[] paramNameArray = new string[values.Count];
            for (int i = 0; i < paramNameArray.Length; i++)
            {
                paramNameArray[i] = ORMHelper.GetParameterNameForField(driver, FieldName, sequence);
            }
            // Cleared first so a repeat rendering replaces the names instead of appending to them.
            ParamNames.Clear();
            ParamNames.AddRange(paramNameArray);
            string whereString = FieldName + " not in (" + string.Join(", ", ParamNames.ToArray()) + ") ";


            return whereString;
        }
        
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Binds the i-th value under the i-th name recorded by the last GetWhereString call.
            for (int i = 0; i < values.Count; i++)
            {
                IDataParameter parameter = ORMHelper.BuildParameter(command, ParamNames[i], ORMHelper.GetDbParamValue(values[i]), FieldConverter, driver);
                command.Parameters.Add(parameter);
            }
        }
    }
    
    /// <summary>
    /// Same structure as FieldNotInListCondition, but renders "in": Values filled by callers, names
    /// allocated during rendering, and values bound by index.
    /// </summary>
    [Serializable]
    public class FieldInListCondition : WhereCondition
    {
        private string fieldName;

        public ArrayList Values
        {
            get { return values; }
        }

        public List<string> ParamNames
        {
            get { return paramNames; }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        private ArrayList values = new ArrayList();
        private IORMFieldConverter fieldConverter = null;
        private List<string> paramNames = new List<string>();

        public FieldInListCondition(string fieldName)
        {
            this.fieldName = fieldName;
        }

        public IORMFieldConverter FieldConverter
        {
            get { return fieldConverter; }
            set { fieldConverter = value; }
        }

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            string[] paramNameArray = new string[values.Count];
            for(int i =0; i < paramNameArray.Length; i++)
            {
                paramNameArray[i] = ORMHelper.GetParameterNameForField(driver, FieldName, sequence);
            }
            // Replaces any names from an earlier rendering so that indexes line up with the
            // current values.
            ParamNames.Clear();
            ParamNames.AddRange(paramNameArray);
            string whereString = FieldName + " in (" + string.Join(", ", ParamNames.ToArray()) + ") ";


            return whereString;
        }
        
        /// <summary>
        /// Pairs values and ParamNames by position, so ParamNames must come from a GetWhereString
        /// call made after the last change to Values.
        /// </summary>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            for (int i = 0; i < values.Count; i++)
            {
                IDataParameter parameter = ORMHelper.BuildParameter(command, ParamNames[i], ORMHelper.GetDbParamValue(values[i]), FieldConverter, driver);
                command.Parameters.Add(parameter);
            }
        }
    }
}
