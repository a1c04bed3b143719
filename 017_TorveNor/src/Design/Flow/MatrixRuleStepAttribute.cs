using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Attribute used to mark a rule step as compatible with Matrix rules.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MatrixRuleStepAttribute : Attribute
    {
         /// <summary>
        /// Creates a new MatrixRuleStepAttribute.
        /// When placed on an IRuleStep class, the type will be compatible with Matrix rules.
        /// </summary>
        public MatrixRuleStepAttribute()
        {
        }
    }

}
