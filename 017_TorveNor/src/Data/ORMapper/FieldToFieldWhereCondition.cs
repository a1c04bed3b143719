/*
 * Compares two columns with each other, such as a join-style equality, so no values are bound to
 * the command. The match type picks the operator text from an IFieldConditionOperations, which
 * comes from the field converter when one is set and from GeneralFieldOperations otherwise. The
 * converter itself is not a data member: only its full type name is serialized, and the converter
 * is rebuilt from that name when it is first read.
 */
namespace TorveNor.Data.ORMapper
{
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using TorveNor.Utilities;
    using System;
    using System.Data;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a comparision of two fields within a WHERE clause
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class FieldToFieldWhereCondition : WhereCondition
    {
        #region Fields
        private string firstFieldName;
        private string secondFieldName;
        /// <summary>
        /// Serialized through the field under the name ConditionMatchType, because the public
        /// property has no setter.
        /// </summary>
        [DataMember(Name = "ConditionMatchType")]
        private QueryMatchType conditionMatchType;
        /// <summary>
        /// Not a data member; the FieldConverter getter rebuilds it from overrideConverterTypeName.
        /// </summary>
        private IORMFieldConverter fieldConverter;
        private string overrideConverterTypeName;
        #endregion

        #region Constructors

        /// <summary>
        /// Private, so code outside the class has to supply both field names.
        /// </summary>
        private FieldToFieldWhereCondition()
        {
        }

        public FieldToFieldWhereCondition(string firstFieldName, string secondFieldName, QueryMatchType conditionMatchType)
        {
            this.firstFieldName = firstFieldName;
            this.secondFieldName = secondFieldName;
            this.conditionMatchType = conditionMatchType;
        }

        /// <summary>
        /// A condition that the two fields are equal.
        /// </summary>
        public FieldToFieldWhereCondition(string firstFieldName, string secondFieldName) : this(firstFieldName, secondFieldName, QueryMatchType.Equals)
        {
        }

        #endregion


        #region Properties

        [DataMember()]
        public string FirstFieldName
        {
            get
            {
                return this.firstFieldName;
            }
            set
            {
                this.firstFieldName = value;
            }
        }

        [DataMember()]
        public string SecondFieldName
        {
            get
            {
                return this.secondFieldName;
            }
            set
            {
                this.secondFieldName = value;
            }
        }

        public IORMFieldConverter FieldConverter
        {
            get
            {
                // Rebuilds the converter from the stored type name, for example after
                // deserialization when only the name came across, and caches the result in the
                // field.
                if (this.fieldConverter == null && !String.IsNullOrEmpty(this.OverrideConverterTypeName))
                {
                    this.fieldConverter = ORMFieldConverterSerializationHelper.CreateOverrideConverter(this.OverrideConverterTypeName);
                }

                return this.fieldConverter;
            }
            set
            {
                this.fieldConverter = value;
                // Assigning null leaves any earlier type name in place, so the getter can still
                // rebuild the old converter from it.
                if (this.fieldConverter != null)
                {
                    this.OverrideConverterTypeName = TypeUtilities.GetFullTypeName(this.fieldConverter.GetType());
                }
            }
        }
        [DataMember()]
        public string OverrideConverterTypeName
        {
            get
            {
                // Fills in the name from the live converter if none has been stored yet, so
                // serializing captures it.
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


        public QueryMatchType ConditionMatchType
        {
            get
            {
                return this.conditionMatchType;
            }
        }

        #endregion


        #region Methods

        public override string GetWhereString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            string returnString = "";

            IFieldConditionOperations fieldOperations = GetFieldOperations(driver);

            // Both names are made safe as FieldWhereCondition does, so a mixed-case table or view
            // name (vwGetFolderPerms) keeps its case where the database folds unquoted names.
            this.FirstFieldName = driver.GetSafeFieldName(this.FirstFieldName);
            // These assignments stay on the instance, so after this call both properties return
            // the driver's safe form.
            this.SecondFieldName = driver.GetSafeFieldName(this.SecondFieldName);

            // Only the seven comparison types below are handled; any other match type, such as
            // Contains or IsNull, returns an empty string.
            switch (ConditionMatchType)
            {
                case QueryMatchType.Equals:
                    returnString = fieldOperations.GetEqualsCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
                case QueryMatchType.EqualsWithoutCase:
                    returnString = fieldOperations.GetEqualsWithoutCaseCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
                
                case QueryMatchType.DoesNotEqual:
                    returnString = fieldOperations.GetDoesNotEqualCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
                case QueryMatchType.GreaterThanOrEqualTo:
                    returnString = fieldOperations.GetGreaterThanOrEqualToCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
                case QueryMatchType.LessThanOrEqualTo:
                    returnString = fieldOperations.GetLessThanOrEqualToCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
                case QueryMatchType.GreaterThan:
                    returnString = fieldOperations.GetGreaterThanCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
                case QueryMatchType.LessThan:
                    returnString = fieldOperations.GetLessThanCondition(this.FirstFieldName, this.SecondFieldName);
                    break;
            }

            return returnString;
        }

        public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // Both sides are column names written into the SQL text, so there is no parameter to
            // add.
            return;
        }

        private IFieldConditionOperations GetFieldOperations(IORMDatabaseInterface driver)
        {
            // Reads through the property, so a converter known only by its type name is created
            // here.
            if (this.FieldConverter != null)
            {
                return this.FieldConverter.GetFieldOperations();
            }

            IFieldConditionOperations fieldOperations = new GeneralFieldOperations();
            return fieldOperations;
        }

        #endregion
    }
}
