/*
 * Data shapes for translations. TranslationData holds one source string with its translated text,
 * a NotTranslated flag, an IgnoreCase flag and tags, and LanguageTranslationData adds a language
 * to it. LanguageData is an extension attached to Folder entities that stores a culture code and
 * is marked writable and exportable.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Translation
{
	/// <summary>
	/// This entity is used to hold a translation for a string.
	/// </summary>
	[DataContract]
	public class TranslationData
	{
		/// <summary>
		/// Backing fields for the DataMember properties; the translated text lives in the field
		/// toString, which is exposed as TranslatedString.
		/// </summary>
		string fromString, toString;
		bool notTranslated, ignoreCase;
		string[] tags;

		[DataMember]
		public string FromString { get { return this.fromString; } set { this.fromString = value; } }
		[DataMember]
		public string TranslatedString { get { return this.toString; } set { this.toString = value; } }
		[DataMember]
		public bool NotTranslated { get { return this.notTranslated; } set { this.notTranslated = value; } }
        [DataMember]
        public bool IgnoreCase { get { return this.ignoreCase; } set { this.ignoreCase = value; } }
        [DataMember]
        public string[] Tags { get { return this.tags; } set { this.tags = value; } }
    }

	[DataContract]
	public class LanguageTranslationData : TranslationData
	{
		string language;

		[DataMember]
		public string Language { get { return this.language; } set { this.language = value; } }
	}

    [Writable]
    [TorveNor.ServiceLayer.Utilities.Exportable]
    [ExtensionForType(typeof(TorveNor.ServiceLayer.Services.Folder.Folder))]
    public class LanguageData : AbstractEntityExtensionData
    {
        /// <summary>
        /// The Writable handling acts on the field marked WritableValue, while the CultureCode
        /// property carries the DataMember attribute.
        /// </summary>
        [WritableValue]
        string cultureCode;

        [DataMember]
        public string CultureCode { get { return this.cultureCode; } set { this.cultureCode = value; } }

        /// <summary>
        /// Returns false unconditionally, whatever culture code is stored.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
    }
}
