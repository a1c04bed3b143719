/*
 * Holds a replaceable provider of startup instructions and a helper that asks it for the
 * instruction for a user context. The helper returns null when no provider is set, or when the
 * provider throws, in which case the error is logged as a warning.
 */
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Portal
{
    public static class StartupFormProvider
    {
        /// <summary>
        /// Settable at any time; GetInstruction reads it again on each call.
        /// </summary>
        public static IStartupFormProvider Provider { get; set; }
    }

    public static class StartupInstructionHolder
    {
        static Log logger = new Log(typeof(StartupInstructionHolder));
        public static FlowExecutionStateInstruction GetInstruction(AbstractUserContext context)
        {
            FlowExecutionStateInstruction instructions = null;
            if (StartupFormProvider.Provider != null)
            {
                try
                {
                    instructions = StartupFormProvider.Provider.GetStartupInstruction(context);
                }
                catch (Exception ex)
                {
                    logger.Warn(ex, "Error Getting Instructions");
                    instructions = null; //ok to swallow this exception here.
                }
            }
            return instructions;
        }
    }
}
