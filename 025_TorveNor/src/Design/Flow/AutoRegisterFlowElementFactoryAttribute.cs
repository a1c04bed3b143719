using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

#pragma warning disable 1591
namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Summary description for AutoRegisterFlowFactoryAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AutoRegisterFlowElementFactoryAttribute : BaseAutoRegisterElementAttribute
	{
		/// <param name="name">A name given to the step</param>
		/// <param name="category">The category the step will appear under in the step palette</param>
		public AutoRegisterFlowElementFactoryAttribute(String name, params String[] category) : base(name, category)
		{
		}

        /// <summary>
        /// Marks the class as a factory that produces flow elements, rather than an element itself.
        /// </summary>
        public override ElementType TypeOfElement
        {
            get { return ElementType.FlowElementFactory; }
        }
    }
}
