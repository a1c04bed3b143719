using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

#pragma warning disable 1591
namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Summary description for AutoRegisterFlowFactoryAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AutoRegisterAgentFlowElementFactoryAttribute : BaseAutoRegisterElementAttribute
	{
		/// <param name="name">A name given to the step</param>
		/// <param name="category">The category the step will appear under in the step palette</param>
		public AutoRegisterAgentFlowElementFactoryAttribute(String name, params String[] category) : base(name, category)
		{
		}

        /// <summary>
        /// Same as AutoRegisterFlowElementFactoryAttribute but registered under the agent factory
        /// element type.
        /// </summary>
        public override ElementType TypeOfElement
        {
            get { return ElementType.AgentFlowElementFactory; }
        }
    }
}
