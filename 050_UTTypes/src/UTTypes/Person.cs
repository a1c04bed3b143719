using System.Runtime.Serialization;

namespace UTTypes
{
    /// <summary>
    /// A dummy data type used for unit testing purposes.
    /// </summary>
    [DataContract]
    public class Person
    {
        #region Properties
        /// <summary>
        /// This sets the full name of the person
        /// </summary>
        /// <remarks>
        /// This is AI Hint 
        /// [aiischild]
        /// </remarks>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// This sets the age of the person
        /// </summary>
        [DataMember]
        public int Age { get; set; }

        /// <summary>
        /// This sets the address of the person
        /// </summary>
        [DataMember]
        public Address Address { get; set; }

        /// <summary>
        /// This sets the children of the person
        /// </summary>
        [DataMember]
        public Child[] Children { get; set; }

        #endregion
        
    }
}
