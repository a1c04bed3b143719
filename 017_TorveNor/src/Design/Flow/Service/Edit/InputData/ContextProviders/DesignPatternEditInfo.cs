/*
 * Edit model for a design pattern's name and description, copied from a DeclaredInterface and
 * exposed as data-contract members carrying property-editor attributes. Each setter raises
 * PropertyChanged only when the new value differs, so assigning the same value again produces no
 * event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    // ReSharper disable once ClassCanBeSealed.Global
    [DataContract]
    [ValidationRules]
    class DesignPatternEditInfo : INotifyPropertyChanged
    {
        private string entityName;

        /// <summary>
        /// Leaves both properties null.
        /// </summary>
        public DesignPatternEditInfo(){}

        /// <summary>
        /// Assigns through the setters, so a non-null source value raises PropertyChanged, although
        /// no handler can be attached yet during construction.
        /// </summary>
        public DesignPatternEditInfo(DeclaredInterface designPattern)
        {
            EntityDescription = designPattern.EntityDescription;
            EntityName = designPattern.EntityName;
        }

        [DataMember]
        [RequiredProperty("Name is Required")]
        [PropertyClassification(10, "Name", new[] { "[nocategory]" })]
        public string EntityName
        {
            get 
            { 
                return entityName;
            }
            set
            {
                if (entityName == value)
                    return;
                entityName = value;
                OnPropertyChanged(nameof(EntityName));
            }
        }

        private string entityDescription;

        [DataMember]
        [PropertyClassification(20, "Description", new[] { "[nocategory]" })]
        [RichTextInputEditor]
        public string EntityDescription {
            get
            {
                return entityDescription;
            }
            set
            {
                if (entityDescription == value)
                    return;
                entityDescription = value;
                OnPropertyChanged(nameof(EntityDescription));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both setters pass the name explicitly with nameof; CallerMemberName fills it in only
        /// when a caller omits the argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
