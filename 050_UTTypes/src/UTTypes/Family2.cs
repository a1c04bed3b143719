using System.Runtime.Serialization;

namespace UTTypes
{
    /// <summary>
    /// A dummy data type used for unit testing purposes.
    /// </summary>
    [DataContract]
    public class Family2
    {
        #region(Properties)

        /// <summary>
        /// This sets the head of family
        /// </summary>
        [DataMember]
        public Person HeadOfFamily { get; set; }
        #endregion
    }
}
