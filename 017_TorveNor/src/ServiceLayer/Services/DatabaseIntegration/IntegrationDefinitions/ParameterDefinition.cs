/*
 * Parameter descriptions for database integration are built here, each holding a name, a database
 * type name, a .NET type name and flags, in versions for procedures and queries. Holder classes
 * wrap each array type so the configuration store can persist it as one value. The procedure
 * version checks its string default value against the resolved .NET type and raises
 * PropertyChanged when that value really changes. The query version compares and hashes by Name
 * alone, so two definitions with the same name are treated as the same parameter.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Extensions;
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions
{
    [Writable] 
    [DataContract] 
    [Serializable]
    public class ParameterDefinition
    {
        [WritableValue]
        private string dbTypeName;
        [WritableValue]
        private string typeName;
        [WritableValue]
        private string name;

        /// <summary>
        /// A definition built empty starts nullable. The column constructor instead copies the
        /// column's own nullability.
        /// </summary>
        public ParameterDefinition()
        {
            this.IsNullable = true;
        }

        /// <summary>
        /// Copies type and name text from the column as is, and the column must not be null.
        /// </summary>
        public ParameterDefinition(DBColumnInfo column)
        {
            this.DBTypeName = column.DBType;
            this.TypeName = column.Type;
            this.Name = column.Name;
            this.IsNullable = column.IsNullable;
        }

        public ParameterDefinition(string name, string dbTypeName, string typeName)
        {
            this.DBTypeName = dbTypeName;
            this.TypeName = typeName;
            this.Name = name;
            this.IsNullable = true;
        }

        [DataMember] 
        [PropertyHidden]
        public string DBTypeName
        {
            get { return this.dbTypeName; }
            set { this.dbTypeName = value; }
        }

        [DataMember] 
        [PropertyHidden]
        public string TypeName
        {
            get { return this.typeName; }
            set { this.typeName = value; }
        }

        [DataMember] 
        [PropertyHidden]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }


        [DataMember] [WritableValue][PropertyHidden]
        public bool IsNullable {get;set;}

        /// <summary>
        /// For DBTypeName "int" and Name "CustomerId" this gives "int CustomerId".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1}", this.DBTypeName, this.Name);
        }

        /// <summary>
        /// No constructor sets this, so it stays false until assigned.
        /// </summary>
        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public bool IsQuoted
        {
            get;set;
        }
    }

    [Writable]
    public class ParameterDefinitionHolder
    {
        [WritableValue]
        private ParameterDefinition[] definitions;
        public ParameterDefinitionHolder() { }
        public ParameterDefinitionHolder(ParameterDefinition[] definitions)
        {
            this.definitions = definitions;
        }

        public ParameterDefinition[] Definitions
        {
            get { return this.definitions; }
            set { this.definitions = value; }
        }

    }

    [Writable]
    [DataContract]
    [Serializable]
    public class ProcedureParameterDefinition : ParameterDefinition, IValidationSource, INotifyPropertyChanged
    {
        /// <summary>
        /// Input is kept by every constructor except the one taking a direction.
        /// </summary>
        [WritableValue]
        private ParameterDirection direction = ParameterDirection.Input;
        [DataMember]
        [PropertyHidden]
        public ParameterDirection Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        [WritableValue]
        private string defaultValue;

        [DataMember]
        [PropertyClassification(new string[] {"Configuration"}, "Default Value", 1)]
        public string DefaultValue
        {
            get { return this.defaultValue; }
            // The early return on an equal string means PropertyChanged fires only on an actual
            // change, including changes to or from null.
            set
            {
                if (this.defaultValue == value)
                {
                    return;
                }
                this.defaultValue = value;
                this.OnPropertyChanged(nameof(this.DefaultValue));
            }
        }

        public ProcedureParameterDefinition()
        {
        }

        public ProcedureParameterDefinition(string name, string dbTypeName, string typeName) : base(name, dbTypeName, typeName)
        {
        }

        public ProcedureParameterDefinition(string name, string dbTypeName, string typeName, ParameterDirection direction) : base(name, dbTypeName, typeName)
        {
            this.Direction = direction;
        }


        /// <summary>
        /// The placeholders are out of order and the text opens with a space. For Name "Id",
        /// DBTypeName "int", TypeName "System.Int32" and direction Output it gives " Output Id;
        /// database type: int; .Net type: System.Int32".
        /// </summary>
        public override string ToString()
        {
            return String.Format(" {3} {0}; database type: {1}; .Net type: {2}",
                this.Name,
                this.DBTypeName,
                this.TypeName,
                Enum.GetName(typeof (ParameterDirection), this.Direction));
        }

        /// <summary>
        /// A null or empty default yields no issues. Otherwise TypeName is resolved and the string
        /// is converted. Guid goes through the Guid constructor because Convert.ChangeType cannot
        /// turn a string into a Guid. Any exception inside the try, including a null type from the
        /// lookup, becomes one Fatal issue on DefaultValue. For example, TypeName "System.Int32"
        /// with default "abc" fails to parse and reports "Can't convert Value = abc to Type
        /// System.Int32". Conversion uses the current culture because the provider is null.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (!string.IsNullOrEmpty(this.DefaultValue))
            {
                Type parameterType = TypeUtilities.FindTypeByFullName(this.TypeName, true);
                try
                {
                    if (parameterType.FullName == typeof(Guid).FullName)
                    {
                        Guid guidCheck = new Guid(this.DefaultValue);
                    }
                    else
                    {
                        Convert.ChangeType(this.DefaultValue, parameterType, null);
                    
                    }
                }
                catch (Exception e)
                {
                    issues.Add(new ValidationIssue(this.DefaultValue, $"Can't convert Value = {this.DefaultValue} to Type {this.TypeName}", "", BreakLevel.Fatal, "DefaultValue"));                 
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Keeps subscribers out of serialized copies; after deserialization the event starts with
        /// no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Reads the delegate once into a local so a handler removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    [Writable]
    public class ProcedureParameterDefinitionHolder
    {
        [WritableValue]
        private ProcedureParameterDefinition[] definitions;
        public ProcedureParameterDefinitionHolder() { }
        public ProcedureParameterDefinitionHolder(ProcedureParameterDefinition[] definitions)
        {
            this.definitions = definitions;
        }
        public ProcedureParameterDefinition[] Definitions
        {
            get { return this.definitions; }
            set { this.definitions = value; }
        }
    }

    /// <summary>
    /// MaximumSize starts at 0 and DefaultValue at null. Neither is checked here.
    /// </summary>
    [Writable]
    [DataContract]
    public class QueryParameterDefinition : ParameterDefinition
    {
        [WritableValue]
        private int maximumSize;
        [WritableValue]
        private DataPair defaultValue;

        [DataMember]
        public int MaximumSize
        {
            get { return this.maximumSize; }
            set { this.maximumSize = value; }
        }

        [DataMember]
        public DataPair DefaultValue
        {
            get { return this.defaultValue; }
            set { this.defaultValue = value; }
        }

        /// <summary>
        /// Between query definitions only Name is compared, with ordinal string equality, so two
        /// null names count as equal. Any other object, null included, falls back to the inherited
        /// reference equality, which gives false for null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is QueryParameterDefinition))
            {
                return base.Equals(obj);
            }

            return (obj as QueryParameterDefinition).Name == this.Name;
        }

        /// <summary>
        /// Null and empty names both hash to 0, which keeps the hash consistent with the Name-only
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(Name))
                return 0;
            else
                return Name.GetHashCode();
        }
    }

    [Writable]
    public class QueryParameterDefinitionHolder
    {
        [WritableValue]
        private QueryParameterDefinition[] definitions;
        public QueryParameterDefinitionHolder() { }
        public QueryParameterDefinitionHolder(QueryParameterDefinition[] definitions)
        {
            this.definitions = definitions;
        }
        public QueryParameterDefinition[] Definitions
        {
            get { return this.definitions; }
            set { this.definitions = value; }
        }

    }
}
