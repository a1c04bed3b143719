using System.Linq;
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    public static class InvokeMethodUtility
    {
        /// <summary>
        /// parameterValues must follow GetParameters order, including any leading user context, and
        /// hold at least one entry per parameter. The first null in a parameter that cannot be null
        /// throws.
        /// </summary>
        public static void ThrowErrorIfNullIsNotAllowed(MethodInfo methodInfo, object[] parameterValues, string errorMessage = null)
        {            
            ParameterInfo[] parameterInfos = methodInfo.GetParameters();            
            
            // The array of parameterValues contains the value to pass to Invoke for each argument in
            // the same order the arguments appear in the array returned by GetParameters.
            for (int i = 0; i < parameterInfos.Length; i++)
            {
                if (!parameterInfos[i].ParameterType.CanBeNull() && parameterValues[i] == null)
                {
                    throw new BusinessRuleException(errorMessage ?? $"Parameter '{parameterInfos[i].Name}' of '{methodInfo.Name}' can not be null");
                }             
            }
        }

        public static bool ContainsCanNotBeNullParameter(MethodInfo methodInfo)
        {
            // A null method, or one with no parameters, yields false.
            return methodInfo?.GetParameters()?.Any(p => !p.ParameterType.CanBeNull()) == true;
        }
    }
}
