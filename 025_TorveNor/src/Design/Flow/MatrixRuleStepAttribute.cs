using System;

namespace TorveNor.Design.Flow
{

    /// <summary>
    /// An attribute to place on flow shapes for more information on how to use the element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class  MatrixRuleStepAttribute : System.Attribute
    {
	}
}
