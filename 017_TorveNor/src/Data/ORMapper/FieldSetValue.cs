namespace TorveNor.Data.ORMapper
{
    using System;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Data;
    using TorveNor.Utilities;

    /// <summary>
    /// Represents a literal value set on a field
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class FieldSetValue
    {
        protected string fieldName;
        protected object value;
        private IORMFieldConverter overrideConverter;
        private string parameterName;
        private string overrideConverterTypeName;

        public FieldSetValue()
        {
            // Field names are quoted by default; set IsQuoted to false for names that must go
            // unquoted.
            IsQuoted = true;
        }

        public FieldSetValue(string fieldName, object value) : this()
        {
            this.fieldName = fieldName;
            this.value = value;
        }

        public FieldSetValue(string fieldName, object value, IORMFieldConverter overrideConverter)
            : this()
        {
            this.fieldName = fieldName;
            this.value = value;
            this.overrideConverter = overrideConverter;
        }

        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        /// <value>The field name.</value>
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
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember()]
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is quoted.
        /// </summary>
        /// <value><c>true</c> if this instance is quoted; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool IsQuoted
        {
            get;
            set;
        }

        /// <summary>
        /// Null until GetFieldParameterName runs; after that it holds the name from the assignment
        /// text.
        /// </summary>
        public String AssignedSequentialParamNameTransient
        {
            get
            {
                return this.parameterName;
            }
        }

        public IORMFieldConverter OverrideConverter
        {
            get
            {
                // Rebuilds the converter from the stored type name, for instances restored by
                // deserialization.
                if (this.overrideConverter == null && !String.IsNullOrEmpty(this.OverrideConverterTypeName))
                {
                    this.overrideConverter = ORMFieldConverterSerializationHelper.CreateOverrideConverter(this.OverrideConverterTypeName);
                }

                return this.overrideConverter;
            }
            set
            {
                this.overrideConverter = value;
                if (this.overrideConverter != null)
                {
                    // Keeps the type name in step so the converter survives serialization.
                    this.OverrideConverterTypeName = TypeUtilities.GetFullTypeName(this.overrideConverter.GetType());
                }
            }
        }

        [DataMember()]
        public string OverrideConverterTypeName
        {
            get
            {
                if (this.overrideConverter != null && String.IsNullOrEmpty(this.overrideConverterTypeName))
                {
                    this.overrideConverterTypeName = TypeUtilities.GetFullTypeName(this.overrideConverter.GetType());
                }

                return this.overrideConverterTypeName;
            }
            set
            {
                this.overrideConverterTypeName = value;
            }
        }

        /// <summary>
        /// Gets the string to use to assign this value under a SET command
        /// </summary>
        /// <returns>The assignment string.</returns>
        /// <param name="driver">Driver.</param>
        public virtual string GetAssignmentString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // The parameter name is drawn here and cached, so later binding uses the same name.
            return GetFieldName(driver) + " = " + GetFieldParameterName(driver, sequence);
        }
        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        /// <returns>The field name.</returns>
        /// <param name="driver">Driver.</param>
        public string GetFieldName(IORMDatabaseInterface driver)
        {
            return driver.GetSafeFieldName(this.fieldName, IsQuoted);
        }
        /// <summary>
        /// Gets the name of the field parameter.
        /// </summary>
        /// <returns>The field parameter name.</returns>
        /// <param name="driver">Driver.</param>
        public virtual string GetFieldParameterName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // The first name is cached, so the sequence is consulted only once per instance.
            if (string.IsNullOrEmpty(this.parameterName))
            {
                this.parameterName = ORMHelper.GetParameterNameForField(driver, FieldName, sequence);
            }

            return parameterName;
        }

        /// <summary>
        /// Applies template values to the command given. Used to handle parameterization (use only the same WhereSet for one command). Commands with hard coded SQL in command text do not get applied
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="driver">Driver.</param>
        public virtual void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            // See if the command already has a parameter with that name
            bool paramExists = false;
            if (driver.DoesSupportNamedParameter)
            {
                // Matching an existing parameter by name updates its value rather than adding a
                // duplicate.
                foreach (System.Data.Common.DbParameter parameter in command.Parameters.Cast<System.Data.Common.DbParameter>().Where(p => p.ParameterName == GetFieldParameterName(driver, sequence)))
                {
                    paramExists = true;
                    parameter.Value = ORMHelper.GetDbParamValue(Value);
                    break;
                }
            }

            // Do nothing if the paramter exists already
            if (paramExists) return;

            // Add the parameter
            IDataParameter cp = ORMHelper.BuildParameter(command, GetFieldParameterName(driver, sequence), ORMHelper.GetDbParamValue(this.Value), OverrideConverter, driver);
            command.Parameters.Add(cp);
        }
    }
}
