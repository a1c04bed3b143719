using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Translation
{
    /// <summary>
    /// One string of the translation lists. In the master translation list it is a string that
    /// needs translating (or, with a help key, a help message and its default text); in a
    /// language folder it is that string's translation into the language.
    /// </summary>
    [DataContract]
    [ORMEntity("translation_entity")]
    [Writable]
    [Exportable]
    public class TranslationEntity : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string translationEntityId;

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string fromString;

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string translatedString;

        [ORMField]
        [WritableValue]
        private string helpMessageKey;

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        private string[] tags;

        [DataMember]
        [PropertyHidden]
        public string TranslationEntityId
        {
            get { return translationEntityId; }
            set { translationEntityId = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Translation" }, "String", 0)]
        public string FromString
        {
            get { return fromString; }
            set { fromString = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Translation" }, "Translation", 1)]
        public string TranslatedString
        {
            get { return translatedString; }
            set { translatedString = value; }
        }

        /// <summary>
        /// Set on help messages: the key the help is looked up by. FromString then holds the
        /// default message.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Translation" }, "Help Message Key", 2)]
        public string HelpMessageKey
        {
            get { return helpMessageKey; }
            set { helpMessageKey = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Translation" }, "Tags", 3)]
        public string[] Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        public bool IsHelpMessage
        {
            get { return !string.IsNullOrEmpty(HelpMessageKey); }
        }

        public override void BeforeSave()
        {
            if (string.IsNullOrEmpty(EntityName))
            {
                EntityName = IsHelpMessage ? HelpMessageKey : FromString;
            }
            base.BeforeSave();
        }
    }
}
