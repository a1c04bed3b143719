/*
 * After a method returns a form-in-session instruction, this aspect stamps it with the
 * modification time of the form's element registration, and of the background element's
 * registration when one is set. Only AfterInvoke acts. Registrations are looked up by ID through
 * one shared ORM instance, and a missing ID or registration leaves that timestamp unchanged.
 */
using TorveNor.AOP;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Form
{
    public class SetFormTimestampIdAttribute : AspectMethodAttribute
    {
        /// <summary>
        /// Static, so every attribute instance and every call shares this ORM.
        /// </summary>
        private static TorveNor.Data.ORMapper.ORM<ElementRegistration> orm = new TorveNor.Data.ORMapper.ORM<ElementRegistration>();
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData) => null;

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            // Null or any other result type passes through unchanged.
            if (afterInvokeData.ResultValue != null && afterInvokeData.ResultValue is BaseFormInSessionInstruction)
            {
                var formElementResponse = afterInvokeData.ResultValue as BaseFormInSessionInstruction;
                if (!string.IsNullOrEmpty(formElementResponse.FormID))
                {
                    var registration = orm.Fetch(formElementResponse.FormID);
                    if (registration != null)
                    {
                        // Ticks turn the date into a long count of 100-nanosecond intervals.
                        formElementResponse.TimeStamp = registration.ModifiedDate.Ticks;
                        if (!string.IsNullOrEmpty(registration.BackgroundElementID))
                        {
                            // The background lookup happens only once the form's own registration
                            // has been found.
                            var backgroundFormRegistration = orm.Fetch(registration.BackgroundElementID);
                            if (backgroundFormRegistration != null)
                            {
                                formElementResponse.BackgroundFormTimeStamp = backgroundFormRegistration.ModifiedDate.Ticks;
                            }
                        }
                    }
                }
            }
        }
    }
}
