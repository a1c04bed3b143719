/*
 * Method aspect that, before the decorated method runs, asks the current license policy whether
 * the configured LicenseActions value is allowed and throws BusinessRuleException when it is not;
 * the after-invoke step does nothing.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.LicensingCore;
using TorveNor.AOP;

namespace TorveNor.Utilities
{
    class LicenseLevelCheckAttribute : AspectMethodAttribute
    {
        LicenseActions desiredAction;

        public LicenseLevelCheckAttribute(LicenseActions action)
        {
            desiredAction = action;
        }

        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            if (!LicensePolicyRegistry.GetLicensePolicy().IsAllowed(desiredAction))
            {
                throw new BusinessRuleException("Your current license does not permit this action.  Please contact support for additional assistance.");
            }
            return null;
        }
        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {

        }
    }
}
