namespace TorveNor.Data.ORMapper
{
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using TorveNor.Utilities;
    using TorveNor.ServiceLayer.Services.ContextData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Runtime.Serialization;

    /// <summary>
    /// Field where condition.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class FieldWhereCondition : WhereCondition, IConditionHasParameters
    {
        #region Fields
        /// <summary>
        /// The name of the field
        /// </summary>
        protected string fieldName;
        /// <summary>
        /// Type of the condition match.
        /// </summary>
        protected QueryMatchType conditionMatchType;
        /// <summary>
        /// The field value.
        /// </summary>
        protected object fieldValue;
        /// <summary>
        /// The name of the parameter.
        /// </summary>
        protected string paramName;
        /// <summary>
        /// Resolved lazily from OverrideConverterTypeName when null, so a deserialized instance can
        /// rebuild its converter from the stored type name.
        /// </summary>
        private IORMFieldConverter fieldConverter;
        private string overrideConverterTypeName;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldWhereCondition"/> class.
        /// </summary>
        private FieldWhereCondition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldWhereCondition"/> class.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="conditionMatchType">Condition match type.</param>
        /// <param name="value">Value.</param>
        public FieldWhereCondition(string fieldName, QueryMatchType conditionMatchType, object value)
        {
            this.fieldName = fieldName;
            this.conditionMatchType = conditionMatchType;
            this.fieldValue = value;
        }

        /// <summary>
        /// A condition that the field equals the value.
        /// </summary>
        public FieldWhereCondition(string fieldName, object value) : this(fieldName, QueryMatchType.Equals, value)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        /// <value>The name of the field.</value>
        [DataMember()]
        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;
            }
        }

        /// <summary>
        /// Gets the name of the param.
        /// </summary>
        /// <returns>The param name.</returns>
        /// <param name="driver">Driver.</param>
        public virtual string GetParamName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // The name is cached on first use; later calls ignore the sequence, so the WHERE text
            // and the bound parameter always share one name.
            if (!String.IsNullOrEmpty(paramName))
            {
                return paramName;
            }

            // Each call draws a fresh name from the sequence, which is why the result is cached
            // rather than recomputed.
            paramName = ORMHelper.GetParameterNameForField(driver, fieldName, sequence);

            return paramName;
        }
        /// <summary>
        /// Gets or sets the type of the condition match.
        /// </summary>
        /// <value>The type of the condition match.</value>
        [DataMember()]
        public QueryMatchType ConditionMatchType
        {
            get
            {
                return this.conditionMatchType;
            }
            set
            {
                this.conditionMatchType = value;
            }
        }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember()]
        public object Value
        {
            get
            {
                return this.fieldValue;
            }
            set
            {
                this.fieldValue = value;
            }
        }


        public IORMFieldConverter FieldConverter
        {
            get
            {
                // Rebuilds the converter from its type name, which is the only converter data kept
                // by the data contract.
                if(this.fieldConverter == null && !String.IsNullOrEmpty(this.OverrideConverterTypeName))
                {
                    this.fieldConverter = ORMFieldConverterSerializationHelper.CreateOverrideConverter(this.OverrideConverterTypeName);
                }

                return this.fieldConverter;
            }
            set
            {
                this.fieldConverter = value;
                if (this.fieldConverter != null)
                {
                    // Keeps the serialized type name in step with the converter so it survives a
                    // round trip.
                    this.OverrideConverterTypeName = TypeUtilities.GetFullTypeName(this.fieldConverter.GetType());
                }
            }
        }
        [DataMember()]
        public string OverrideConverterTypeName
        {
            get
            {
                // Fills the name from a converter set directly on the field, so serialization
                // captures it even if the setter was bypassed.
                if (this.fieldConverter != null && String.IsNullOrEmpty(this.overrideConverterTypeName))
                {
                    this.overrideConverterTypeName = TypeUtilities.GetFullTypeName(this.fieldConverter.GetType());
                }

                return this.overrideConverterTypeName;
            }
            set
            {
                this.overrideConverterTypeName = value;
            }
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
            // Get the name of the parameter to use for the field
            string parameterName = this.GetParamName(driver, sequence);

            // Stays empty for any match type not handled below, so an unlisted type renders no
            // condition text.
            string returnString = "";

            // Must run before the switch: it may pick a converter from the value's runtime type,
            // which decides the operator syntax.
            IFieldConditionOperations fieldOperations = GetFieldOperations(driver);

            // FieldName holds its quoted form only while the text is built, and is restored after.
            string rawFieldName = FieldName;
            FieldName = driver.GetSafeFieldName(FieldName, true);
            switch (ConditionMatchType)
            {
                case QueryMatchType.Equals:
                    returnString = fieldOperations.GetEqualsCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.EqualsWithoutCase:
                    returnString = fieldOperations.GetEqualsWithoutCaseCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.Contains:
                    // The value is passed by ref because the operation may wrap it, for example
                    // with wildcards, and the changed value is what gets bound later.
                    returnString = fieldOperations.GetContainsCondition(this.FieldName, parameterName, ref this.fieldValue);
                    break;
                case QueryMatchType.ContainsWithoutCase:
                    returnString = fieldOperations.GetContainsWithoutCaseCondition(this.FieldName, parameterName, ref this.fieldValue);
                    break;
                case QueryMatchType.DoesNotEqual:
                    returnString = fieldOperations.GetDoesNotEqualCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.GreaterThanOrEqualTo:
                    returnString = fieldOperations.GetGreaterThanOrEqualToCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.LessThanOrEqualTo:
                    returnString = fieldOperations.GetLessThanOrEqualToCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.GreaterThan:
                    returnString = fieldOperations.GetGreaterThanCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.LessThan:
                    returnString = fieldOperations.GetLessThanCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.Exists:
                    // No parameter is used here; ApplyValuesToCommand skips binding for this type.
                    returnString = this.FieldName + @" is not null ";
                    break;
                case QueryMatchType.DoesNotExist:
                    returnString = this.FieldName + @" is null ";
                    break;
                case QueryMatchType.IsNotNull:
                    returnString = fieldOperations.GetIsNotNullCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.IsNull:
                    returnString = fieldOperations.GetIsNullCondition(this.FieldName, parameterName);
                    break;
                case QueryMatchType.EqualsToOtherField:
                    // Value is placed straight into the text as the other field's name and is not
                    // bound as a parameter.
                    returnString = string.Format("{0} = {1}", FieldName, Value);
                    break;
                case QueryMatchType.StartsWith:
                    returnString = fieldOperations.GetStartsWithCondition(this.FieldName, parameterName, ref this.fieldValue);
                    break;
                case QueryMatchType.EndsWith:
                    returnString = fieldOperations.GetEndsWithCondition(this.FieldName, parameterName, ref this.fieldValue);
                    break;
                case QueryMatchType.DoesNotContain:
                    // These three branches use the raw field name, not the quoted FieldName that
                    // the other branches use.
                    returnString = fieldOperations.GetDoesnotContainsCondition(fieldName, parameterName, ref fieldValue);
                    break;
                case QueryMatchType.DoesNotStartWith:
                    returnString = fieldOperations.GetDoesNotStartWithCondition(fieldName, parameterName, ref fieldValue);
                    break;
                case QueryMatchType.DoesNotEndWith:
                    returnString = fieldOperations.GetDoesNotEndWithCondition(fieldName, parameterName, ref fieldValue);
                    break;
            }

            FieldName = rawFieldName;
            return returnString;
        }
        /// <summary>
        /// Applies template values to the command given. Used to handle parameterization (use only the same WhereSet for one command). Commands with hard coded SQL in command text do not get applied
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="driver">Driver.</param>
        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Do nothing if the match type chosen should not have any value passed.
            switch (ConditionMatchType)
            {
                // These types put no parameter in the text, so binding a value would add an unused
                // parameter.
                case QueryMatchType.Exists:
                case QueryMatchType.DoesNotExist:
                case QueryMatchType.IsNotNull:
                case QueryMatchType.IsNull:
                case QueryMatchType.EqualsToOtherField:
                    return;
            }

            // See if the command already has a parameter with that name
            bool paramExists = false;

            // Uses the cached name from GetWhereString; called first, it would draw a new name
            // from the sequence.
            string parameterName = GetParamName(driver, sequence);

            // Only drivers with named parameters can match by name; others always get a new
            // parameter appended.
            if (driver.DoesSupportNamedParameter)
            {
                foreach (System.Data.Common.DbParameter parameter in command.Parameters)
                {
                    if (parameter.ParameterName == parameterName)
                    {
                        paramExists = true;
                        // Reusing a same-named parameter updates its value instead of adding a
                        // duplicate, which would make the command fail.
                        parameter.Value = ORMHelper.GetDbParamValue(this.Value);
                        break;
                    }
                }
            }

            // Do nothing if the paramter exists already
            if(paramExists) return;

            // Add the parameter
            IDataParameter cp = ORMHelper.BuildParameter(command, parameterName, ORMHelper.GetDbParamValue(this.Value), this.FieldConverter, driver);

            command.Parameters.Add(cp);

        }

        private IFieldConditionOperations GetFieldOperations(IORMDatabaseInterface driver)
        {
            // Picks a converter from the value's runtime type only when none is set and the value
            // is neither null nor DBNull.
            if (this.FieldConverter == null && this.Value != null && this.Value != DBNull.Value)
            {
                this.FieldConverter = driver.GetMappingConverter(this.Value.GetType());
            }

            if (this.FieldConverter != null)
            {
                return this.FieldConverter.GetFieldOperations();
            }

            IFieldConditionOperations fieldOperations = new GeneralFieldOperations();
            return fieldOperations;
        }

        /// <summary>
        /// Gets the parameters as pairs.
        /// </summary>
        /// <returns>The parameters as pairs.</returns>
        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> parameterList = new List<DataPair>();
            object value = DBNull.Value;
            // DBNull is turned into null so the returned pair holds a plain null for a missing
            // value.
            value = ORMHelper.GetParameterValueHonoringConverter(this.Value, driver, FieldConverter, false);
            if (value == DBNull.Value)
            {
                value = null;
            }

            if (string.IsNullOrEmpty(paramName))
            {
                // Without a rendered condition this uses a fresh sequence, so the name may differ
                // from one drawn in a real command.
                paramName = GetParamName(driver, new ORMCommandSequence());
            }

            parameterList.Add(new DataPair(paramName, value));

            return parameterList.ToArray();
        }
        #endregion
    }
}
