using System.Runtime.Serialization;

namespace UTTypes
{
    /// <summary>
    /// A dummy data type used for unit testing purposes.
    /// </summary>
    [DataContract]
    public class Child
    {
        #region Properties
        /// <summary>
        /// This sets the name of the child
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// This sets the address of the child
        /// </summary>
        [DataMember]
        public Address Address { get; set; }
        #endregion
    }
}
