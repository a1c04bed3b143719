/*
 * Marks a class for automatic registration as an agent flow element step, passing the name and
 * categories to the base attribute and fixing the element type.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterAgentFlowElementStepAttribute : BaseAutoRegisterElementStepAttribute
    {
        public AutoRegisterAgentFlowElementStepAttribute(string name, params string[] category)
            : base(name, category)
        {
        }

        public override ElementType TypeOfElement
        {
            get { return ElementType.AgentFlowElement; }
        }
    }
}
