using System.Runtime.Serialization;

namespace UTTypes
{
    /// <summary>
    /// A dummy data type used for unit testing purposes.
    /// </summary>
    [DataContract]
    public class Address
    {
        #region Properties
        /// <summary>
        /// This sets the city of the Address
        /// </summary>
        /// <remarks>
        /// This is AI Hint 
        /// [aiischild]
        /// </remarks>
        [DataMember]
        public string City { get; set; }
        /// <summary>
        /// This sets the state of the Address
        /// </summary>
        [DataMember]
        public string State { get; set; }

        /// <summary>
        /// This sets the zip of the Address
        /// </summary>
        [DataMember]
        public string Zip { get; set; }
        #endregion
    }
}
