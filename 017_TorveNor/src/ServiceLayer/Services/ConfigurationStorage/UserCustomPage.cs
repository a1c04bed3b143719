/*
 * Holds two types. One is an obsolete extension-data class attached to ElementRegistration that
 * stores the id of an original registration. The other is a serializable summary of a custom page
 * with its ids, content length and last update time.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Marker userData extension to indicate that the ElementRegistration if a "user custom page" and can be used for replacing built-in ones
    /// </summary>
    [Obsolete]
    [Writable]
    [Exportable]
    [ExtensionForType(typeof(ElementRegistration))]
    public sealed class UserCustomPageData : AbstractEntityExtensionData
    {
        public UserCustomPageData()
            : base()
        {

        }

        /// <summary>
        /// Always false, so users are not offered this value to set.
        /// </summary>
        public override bool IsUserSettable
        {
            get { return false; } // Not user settable
        }

        /// <summary>
        /// Persisted in the originalId column through KeyFieldConverter, and included in the
        /// writable data.
        /// </summary>
        [WritableValue]
        [ORMField("originalId", typeof(KeyFieldConverter))]
        private string originalElementRegistrationId;

        public string OriginalElementRegistrationId
        {
            get { return originalElementRegistrationId; }
            set { originalElementRegistrationId = value; }
        }
    }

    [DataContract]
    public sealed class UserCustomPageInfo
    {
        [DataMember]
        public string ElementConfigurationId { get; set; }
        [DataMember]
        public string OriginalElementConfigurationId { get; set; }
        [DataMember]
        public long ContentLength { get; set; }
        [DataMember]
        public DateTime LastUpdate { get; set; }
    }
}
