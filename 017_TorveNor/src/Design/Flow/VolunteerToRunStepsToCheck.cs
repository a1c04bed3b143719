/*
 * Writable holder for an array of FlowStep objects, with DATA_MEMBER_NAME as an internal constant
 * name. Steps is a public field and may be null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class VolunteerToRunStepsToCheck
    {

        internal const string DATA_MEMBER_NAME = "__VOLUNTEER_TO_RUN_STEP_LIST__";
        [WritableValue]
        public FlowStep[] Steps;
    }
}
