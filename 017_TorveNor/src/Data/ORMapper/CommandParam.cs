namespace TorveNor.Data.ORMapper
{
    using System;
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using TorveNor.Design.Flow.Mapping;
    using System.Data;

    using System.Runtime.Serialization;

    /// <summary>
    /// Command param.
    /// </summary>
    [DataContract()]
    public class CommandParam
    {
        #region Member Variables

        private DecisionsType decisionsType;
        private string name;
        private object value;
        private Type type;

        private IORMFieldConverter converter;

        #endregion

        #region Constructors

        public CommandParam(string name, object value)
        {
            this.name = name;
            this.value = value;
            this.converter = null;
        }

        public CommandParam(string name, object value, Type type): this(name, value)
        {
            this.type = type;
        }

        public CommandParam(string name, object value, DecisionsType decType) : this(name, value)
        {
            this.decisionsType = decType;
        }

        public CommandParam(string name, object value, IORMFieldConverter converter) : this(name, value)
        {
            this.converter = converter;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember()]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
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
        /// Gets or sets the type of the decisions.
        /// </summary>
        /// <value>The type of the decisions.</value>
        [DataMember()]
        public DecisionsType DecisionsType
        {
            get
            {
                return this.decisionsType;
            }
            set
            {
                this.decisionsType = value;
            }
        }

        /// <summary>
        /// Gets or sets the type converter.
        /// </summary>
        /// <value>The type converter.</value>
        [DataMember()]
        public IORMFieldConverter TypeConverter
        {
            get
            {
                return this.converter;
            }
            set
            {
                this.converter = value;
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

        #endregion


        #region Public Methods

        /// <summary>
        /// Builds and adds parameter to command.
        /// </summary>
        /// <returns>The to command.</returns>
        /// <param name="command">Command.</param>
        /// <param name="driver">Driver.</param>
        public virtual void AddToCommand(IDbCommand command, IORMDatabaseInterface driver)
        {
            // A DecisionsType supplies the native type only when no Type was given, so an explicit
            // Type wins.
            if (this.type == null && this.DecisionsType != null)
            {
                this.type = this.DecisionsType.GetNativeType();
            }

            IDataParameter newParam = null;

            // The name is made driver-safe here, so callers give the bare name.
            string parameterName = driver.GetSafeParameterName(this.Name, IsQuoted);

            if (this.type == null)
            {
                // Without a type or converter, the driver's default handling decides the parameter
                // type.
                if (this.converter == null)
                {
                    newParam = ORMHelper.BuildParameter(command, parameterName, this.value, driver);
                }
                else
                {
                    newParam = ORMHelper.BuildParameter(command, parameterName, this.value, this.converter, driver);
                }
            }
            else
            {
                if (this.converter == null)
                {
                    // The converter is looked up from the type and stored, so later calls reuse
                    // it.
                    this.converter = driver.GetMappingConverter(this.type);
                }
                newParam = ORMHelper.BuildParameter(command, parameterName, this.value, this.converter, driver);
            }

            // Each call adds a new parameter with no check for duplicates, so calling twice on one
            // command repeats the name.
            command.Parameters.Add(newParam);
        }
        #endregion
    }
}
