/*
 * Walks up a generator's parent chain to find the flow step that any nested generator belongs to.
 */
namespace TorveNor.Design.Flow.Service.Contexts
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Internal;
    using TorveNor.Utilities;

    internal static class Extenders
    {
        /// <summary>
        /// Returns the nearest non-null FlowStep from the generator or its ancestors, skipping
        /// providers that have none; null if nothing is found.
        /// </summary>
        public static IFlowStepWrapper GetFlowStep(this IGenerator generator)
        {
            while (generator != null)
            {
                if (generator is IFlowStepProvider)
                {
                    IFlowStepWrapper wrapper = ((IFlowStepProvider)generator).FlowStep;
                    if (wrapper != null)
                    {
                        return wrapper;
                    }
                }

                generator = generator.Parent;
            }

            return null;
        }
    }
}
