using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Attribute to mark a factory to be registered in the rule flow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterFlowElementFactoryAttribute : BaseAutoRegisterElementAttribute
    {
        /// <summary>
        /// Attribute to mark a factory to be registered in the rule flow.
        /// </summary>
        /// <param name="name">name of the factory</param>
        /// <param name="category">Categories in which this step will be available in the Palette of Flows. The "/" can be used in any category to indicate subpath, just like a folder structure in the DDE. All steps will be registered in the Steps folder by default if category is not otherwise specified.</param>
        public AutoRegisterFlowElementFactoryAttribute(string name, params string[] category)
            : base(name, category)
		{
		}

        /// <inheritdoc />
        public override ElementType TypeOfElement
        {
            // Server-side flows use this element type; the agent variant below uses a separate
            // type.
            get { return ElementType.FlowElementFactory; }
        }
    }

    /// <summary>
    /// Attribute to mark a factory to be registered in the rule flow for an Agent
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterAgentFlowElementFactoryAttribute : BaseAutoRegisterElementAttribute
    {
        /// <summary>
        /// Attribute to mark a factory to be registered in the rule flow in agent.
        /// </summary>
        /// <param name="name">name of the factory</param>
        /// <param name="category">Categories in which this step will be available in the Palette of Flows. The "/" can be used in any category to indicate subpath, just like a folder structure in the DDE. All steps will be registered in the Steps folder by default if category is not otherwise specified.</param>
        public AutoRegisterAgentFlowElementFactoryAttribute(string name, params string[] category)
            : base(name, category)
        {

        }

        /// <inheritdoc />
        public override ElementType TypeOfElement
        {
            // A separate element type, so agent and server factories are stored and listed apart
            // even when their names match.
            get { return ElementType.AgentFlowElementFactory; }
        }
    }
}
