/*
 * Exposes a list check as a method that is registered, through its attributes, as a flow step, a
 * matrix rule and a rule step.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "List")]
    [AutoRegisterMethodsAsRuleSteps(true, "List Rules")]
    public class ListSteps
    {
        /// <summary>
        /// Returns true for a null array and for a zero-length one. An array holding one null
        /// element has length 1, so it returns false.
        /// </summary>
        [AutoRegisterMethod("Is List Empty", false), AutoRegisterMethodForMatrixRule, AutoRegisterMethodAsRuleStep("Is List Empty")]
        public bool ListIsNullOrEmpty(object[] values)
        {
            if(values == null)
            {
                return true;
            }
            if(values.Length == 0)
            {
                return true;
            }
            return false;
        }
    }
}
