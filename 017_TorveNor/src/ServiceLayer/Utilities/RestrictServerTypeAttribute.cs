/*
 * Aspect attribute that blocks a method unless the current server's instance type is in an allowed
 * list. BeforeInvoke runs before the call and throws when the instance type is unknown or not
 * listed. AfterInvoke does nothing. RestrictServerTypeExceptAttribute reuses this check by passing
 * in the complement of an excluded list.
 */
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Restricts the method to certain server types
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = false)]
    public class RestrictServerTypeAttribute : AOP.AspectMethodAttribute
    {
        /// <summary>
        /// This holds the allowed list as given, and it may be null.
        /// </summary>
        private InstanceType[] _allowedInstancesTypes;
        /// <summary>
        /// creates the attribute specifying what types of instances are allowed
        /// </summary>
        /// <param name="allowedInstancesTypes">server types that are allowed</param> 
        public RestrictServerTypeAttribute(params InstanceType[] allowedInstancesTypes)
        {
            // With params, a call with no arguments gives an empty array, which allows no instance
            // types.
            _allowedInstancesTypes = allowedInstancesTypes;
        }
        /// <summary>
        /// The server types that are allowed
        /// </summary>
        public InstanceType[] AllowedInstancesTypes
        {
            get
            {
                // A null list is treated as empty, so the Contains check never sees null.
                return _allowedInstancesTypes ?? new InstanceType[] { };
            }
        }

        /// <summary>
        /// Method that is executed before method invocation, use it inPlatform to validate method parameters, permissions etc. 
        /// </summary>
        /// <param name="beforeInvokeData"></param>
        /// <returns></returns>
        public override AOP.AspectMethodAttribute.BeforeMethodInstructions BeforeInvoke(AOP.AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // This throws when instance settings are not loaded, or when the current type is not
            // in the list. An empty list rejects every instance.
            if (Settings.InstanceSettings == null || !AllowedInstancesTypes.Contains(Settings.InstanceSettings.TypeOfInstance))
            {
                throw new InvalidOperationException("This method cannot be executed on current instance");
            }
            // Reaching this line means the instance type is allowed, and no before-invoke
            // instructions are returned.
            return null;
        }

        /// <summary>
        /// Method that is executed after method invocation, use it to modify return value, permissions etc. 
        /// </summary>
        /// <param name="afterInvokeData"></param>
        public override void AfterInvoke(AOP.AspectMethodAttribute.AfterInvokeData afterInvokeData)
        {
        }
    }
}
