/*
 * Models a named outcome of an external form reference and its data parameters, both as ORM
 * entities that raise property-change notifications. Outcome and parameter names pass through
 * StringUtils.StripInvalidCharactersFromLanguageName when the outcome's Name or Parameters are
 * assigned. They pass through it again in BeforeSave. Parameters are fetched lazily through a
 * one-to-many relationship the first time they are read. Each parameter resolves its Type name to
 * a DecisionsType to build a PlaceholderData or FlowInputDataDescription, and the outcome uses the
 * latter to build a DefaultCustomFormStepOutcome.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using System.ComponentModel;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor;
using System.Linq;

namespace TorveNor.Design.Flow.ExternalForm
{
    [DataContract]
    [ORMEntity]
    [Exportable]
    [Writable]

    public class ExternalFormReferenceOutcome: BaseORMEntity, INotifyPropertyChanged
    {
        [ORMPrimaryKeyField]
        private string externalFormReferenceOutcomeId;
        [PropertyHidden]
        [DataMember]
        public string ExternalFormReferenceOutcomeId
        {
            get { return externalFormReferenceOutcomeId; }
            set { externalFormReferenceOutcomeId = value; }
        }

        [WritableValue]
        [ORMField]
        private string name;
        [DataMember]
        [PropertyClassification(0, "Outcome Name", new string[] { "Outcome" } )]
        [EmptyStringRule]
        public string Name
        {
            get { return name; }
            set 
            {
                // A null assignment leaves the stored name unchanged, yet the change notification
                // below is still raised.
                if (value != null)
                {
                    // "Result" is passed as the third argument here and in BeforeSave, so setting
                    // the name and saving treat it the same way.
                    name = StringUtils.StripInvalidCharactersFromLanguageName(value, null, "Result");
                }
                OnPropertyChanged( "Name" );
            }
        }



        /// <summary>
        /// The relationship links parameters to this outcome through the
        /// "external_form_reference_outcome_id" column.
        /// </summary>
        private ORMOneToManyRelationship<ExternalFormReferenceDataParameter> parameters = new ORMOneToManyRelationship<ExternalFormReferenceDataParameter>( "external_form_reference_outcome_id", false );
        [DataMember]
        [PropertyClassification(1, "Parameters", new string[] { "Outcome" })]
        [WritableValue]
        public ExternalFormReferenceDataParameter[] Parameters
        {
            get
            {
                // Fetch runs only when the relationship hasn't been fetched yet, so later reads
                // reuse the loaded items.
                if ( !parameters.WasFetched() )
                    parameters.Fetch();
                return parameters.Items;
            }
            set
            {
                if (value != null)
                {
                    // Each parameter name is sanitized as it is assigned, with a null name treated
                    // as an empty string. This matters because
                    // ExternalFormReferenceDataParameter.Name itself stores whatever it is given.
                    Array.ForEach(value, d =>
                        d.Name = StringUtils.StripInvalidCharactersFromLanguageName(d.Name ?? "", null, "ResultValue")
                    );
                }
                parameters.Items = value;
                OnPropertyChanged( "Parameters" );
            }
        }


        public override string ToString()
        {
            // Falls back to the base text when the name is null or empty.
            if ( !string.IsNullOrEmpty( Name ) )
                return Name;
            return base.ToString();
        }

        //whats required to keep names under new rules
        public override void BeforeSave()
        {
            // This re-sanitizes names that may have been written straight to the field or onto
            // parameter objects since they were assigned. It keeps the same rules as the setters,
            // except that a null parameter name becomes "Unknown" here instead of an empty string.
            base.BeforeSave();
            name = StringUtils.StripInvalidCharactersFromLanguageName(name, null, "Result");
            // Reading Parameters here triggers the lazy fetch if the parameters haven't been
            // loaded yet.
            if (Parameters != null)
            {
                Array.ForEach(Parameters, d =>
                     d.Name = StringUtils.StripInvalidCharactersFromLanguageName(d.Name ?? "Unknown", null, "ResultValue")
                );
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            // The callers pass explicit names, and an empty or null name raises nothing.
            if ( string.IsNullOrEmpty( propertyName ) )
                return;
            if ( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }

        /// <summary>
        /// Each parameter's type is resolved during this conversion through
        /// ConvertToFlowInputDataDescription.
        /// </summary>
        public DefaultCustomFormStepOutcome ConvertToDefaultCustomFormStepOutcome()
        {
            return new DefaultCustomFormStepOutcome()
            {
                Name = this.Name,
                Parameters = this.Parameters.Select( p => p.ConvertToFlowInputDataDescription()).ToArray()
            };
        }
    }


    [DataContract]
    [ORMEntity]
    [Writable]
    public class ExternalFormReferenceDataParameter : BaseORMEntity, INotifyPropertyChanged
    {

        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;
        /// <summary>
        /// Hidden from the property editor but still part of the data contract.
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }


        [WritableValue]
        [ORMField]
        private string name;
        [PropertyClassification(0, "Name", new string[] { "Data" })]
        [DataMember]
        [EmptyStringRule]
        public string Name
        {
            get { return name; }
            set 
            { 
                // Unlike the outcome's Name, this setter stores the value as given. Sanitizing
                // happens when the owning outcome's Parameters setter or BeforeSave runs.
                name = value;
                OnPropertyChanged( "Name" );
            }
        }

        [WritableValue]
        [ORMField]
        private string typeName;
        [EmptyStringRule]
        [DataMember]
        [EntityPickerEditor(
                new Type[]{ typeof( TorveNor.Design.DataStructure.NativeDataType ), typeof( TorveNor.Design.DataStructure.DefinedDataStructure ),
                    typeof( TorveNor.Design.DataStructure.EnumDataType ), typeof( TorveNor.Design.DataStructure.SimpleDataStructure ), 
                    typeof( TorveNor.Design.DataStructure.LeasedDataStructure ),  typeof( TorveNor.Design.DataStructure.FolderEntityDataStructure ),
                    typeof( TorveNor.Design.DataStructure.SimpleFlowStructure ), typeof( TorveNor.Design.DataStructure.DefinedExternalEntity ),
                    typeof(TorveNor.Design.DataStructure.CsvDatabaseStoredDataStructure), typeof(TorveNor.Design.DataStructure.CsvDataStructure) },
                "DATA STRUCTURES FOLDER",
                "DataMemberType",
                true,
                true,
                true,
                PickerActions.Default
            )]
        [PropertyClassification(1, "Type", new string[] { "Data" })]
        public string Type
        {
            get { return typeName; }
            set 
            { 
                typeName = value;
                OnPropertyChanged( "Type" );
            }
        }

        [WritableValue]
        [ORMField]
        private bool isList;
        [PropertyClassification(2, "Is List", new string[] { "Data" })]
        [DataMember]
        public bool IsList
        {
            get { return isList; }
            set { isList = value; }
        }

        [WritableValue]
        [ORMField]
        private bool allowNull;
        [PropertyClassification(3, "Allow Null", new string[] { "Data" })]
        [DataMember]
        public bool AllowNull
        {
            get { return allowNull; }
            set { allowNull = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
                return;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public override string ToString()
        {
            if ( !string.IsNullOrEmpty( Name ) )
                return Name;
            return base.ToString();
        }

        /// <summary>
        /// Looks up the CLR type whose full name matches Type and maps it to a DecisionsType. The
        /// true argument is passed through to TypeUtilities.FindTypeByFullName unchanged.
        /// </summary>
        private Design.Flow.Mapping.DecisionsType GetDecisionsType()
        {
            return TorveNor.Utilities.Data.SelveNo.GetDecisionsTypeByName( TorveNor.Utilities.TypeUtilities.FindTypeByFullName( this.Type, true ) );
        }

        public PlaceholderData ConvertToPlaceholderData()
        {
            // Maps IsList to IsArray and AllowNull to CanBeNull.
            return new PlaceholderData()
            {
                DataName = this.Name,
                DataType = this.GetDecisionsType(),
                IsArray = this.IsList,
                CanBeNull = this.AllowNull
            };
        }

        /// <summary>
        /// Carries the same four values as ConvertToPlaceholderData, using the field names of
        /// FlowInputDataDescription.
        /// </summary>
        public FlowInputDataDescription ConvertToFlowInputDataDescription()
        {
            return new FlowInputDataDescription()
            {
                Name = this.Name,
                Type = this.GetDecisionsType(),
                IsList = this.IsList,
                CanBeNull = this.AllowNull
            };
        }
    }
}
