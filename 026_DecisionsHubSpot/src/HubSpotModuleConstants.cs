/*
 * Defines one internal constant: a category path string for the module.
 */
namespace Decisions.HubSpot 
{
    internal static class HubSpotModuleConstants
    {
        public const string STEP_CATEGORY = "/Integration/HubSpot";
    }
}
