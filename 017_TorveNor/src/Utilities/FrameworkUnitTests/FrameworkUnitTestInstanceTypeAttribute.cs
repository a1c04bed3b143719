/*
 * Attribute that limits a test class or interface to certain instance types. AllowsForCurrent
 * checks the type of the running instance against the listed types.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public class FrameworkUnitTestInstanceTypeAttribute : Attribute
    {
        private readonly InstanceType[] _allowedInstancesTypes;

        #region Constructors

        public FrameworkUnitTestInstanceTypeAttribute(params InstanceType[] allowedInstancesTypes)
        {
            _allowedInstancesTypes = allowedInstancesTypes;
        }

        #endregion

        #region Properties

        public InstanceType[] AllowedInstanceTypes
        {
            // A null list reads as empty.
            get { return _allowedInstancesTypes ?? new InstanceType[0]; }
        }
        #endregion

        #region Methods

        public bool AllowsForCurrent()
        {
            var allowed = AllowedInstanceTypes;
            // When no types are listed, nothing matches, so the attribute then allows no instance
            // at all.
            return allowed.Contains(ServiceLayer.Settings.InstanceSettings.TypeOfInstance);
        }
        #endregion
    }
}
