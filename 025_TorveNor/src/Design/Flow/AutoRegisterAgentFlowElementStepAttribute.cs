/*
 * Marks a class for automatic registration as a flow element step, passing its name and categories
 * to the base attribute.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;


namespace TorveNor.Design.Flow
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterAgentFlowElementStepAttribute : BaseAutoRegisterElementStepAttribute
    {
        /// <summary>
        /// The params array lets callers list zero or more categories after the name.
        /// </summary>
        public AutoRegisterAgentFlowElementStepAttribute(string name, params string[] category) : base(name, category) { }

        public override ElementType TypeOfElement
        {
            get
            {
                // This value is fixed whatever the constructor receives, so every class carrying
                // this attribute reports the agent flow element type.
                return ElementType.AgentFlowElement;
            }
        }
    }
}
