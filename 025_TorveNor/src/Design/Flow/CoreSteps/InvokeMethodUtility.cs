/*
 * Checks a reflected method's parameters against null arguments and raises a BusinessRuleException
 * for the first non-nullable parameter that was given null. parameterValues must line up by index
 * with the method's parameters and be at least as long.
 */
using TorveNor.Utilities;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.Flow.CoreSteps
{
    public static class InvokeMethodUtility
    {
        public static void ThrowErrorIfNullIsNotAllowed(MethodInfo methodInfo, object[] parameterValues, string errorMessage = null)
        {
            var parameters = methodInfo.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!parameters[i].ParameterType.CanBeNull() && parameterValues[i] == null)
                {
                    throw new BusinessRuleException(errorMessage ?? "Parameter '" + parameters[i].Name + "' can not be null");
                }
            }
        }

        public static bool ContainsCanNotBeNullParameter(MethodInfo methodInfo)
        {
            // A null method yields false.
            return methodInfo != null && methodInfo.GetParameters().Any(p => !p.ParameterType.CanBeNull());
        }
    }
}
