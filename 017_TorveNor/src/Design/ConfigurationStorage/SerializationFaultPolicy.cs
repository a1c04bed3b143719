namespace TorveNor.Design.ConfigurationStorage
{
    /// <summary>
    /// Chosen per type via ISerializationFaultPolicyBehavior; ThrowException stops the whole
    /// object, Tolerant keeps partly read data.
    /// </summary>
    public enum SerializationFaultPolicy
    {
        /// <summary>
        /// Will throw the exception, meaning that whole object will not be serialized
        /// </summary>
        ThrowException,
        /// <summary>
        /// Will continue to serialize. Use this to serialize data that has errors with the idea that it can be used partially serialized.
        /// </summary>
        Tolerant
    }
}
