namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// The validation logic to perform when matching the DesignPattern signature Outcomes
    /// </summary>
    public enum OutcomesMatch 
    { 
        /// <summary>
        /// Every signature outcome has to match.
        /// </summary>
        All,
        /// <summary>
        /// One matching outcome is enough.
        /// </summary>
        Any
    };
}
