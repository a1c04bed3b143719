using System;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Every public static method here is registered as a designer step under this group, so
    /// renaming or changing a signature alters the step the designer offers.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Flow Management")]
    public static class FlowManagementSteps
    {
        /// <summary>
        /// Throws a normal exception
        /// </summary>
        /// <param name="message">The exception message.</param>
        public static void ThrowException(string message)
        {           
            throw new Exception(message);
        }

        /// <summary>
        /// Throws a BusinessRuleException that is expected by business rules.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public static void ThrowBusinessRuleException(string message)
        {
            // Business rules expect this exception type; a plain Exception would not be treated as
            // a rule failure.
            throw new BusinessRuleException(message);
        }
    }
}
