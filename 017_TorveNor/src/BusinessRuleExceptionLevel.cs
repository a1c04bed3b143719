namespace TorveNor 
{
    /// <summary>
    /// The severity level of a business rule exception.
    /// </summary>
    public enum BusinessRuleExceptionLevel
    {
        /// <summary>
        /// A business rule exception that represents a error and should cause problems with the logic.
        /// </summary>
	    Error, 
        /// <summary>
        /// A business rule exception that represents a problem with the data but the logic is still fine.
        /// </summary>
        Warning,
        /// <summary>
        /// A business rule exception that is informational, no rule is being broken.
        /// </summary>
	    Info
    } 		
}
