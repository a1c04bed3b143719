/*
 * Carries the form's title, message, tracking IDs and callback URL from the GET page to the POST
 * redirect.
 */
namespace Decisions.UnitTests.Web.Core.Models
{
    public class ExternalFormTestModel
    {

        public string Title { get; set; }
        public string Message { get; set; }
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
        public string CallBackUrl { get; set; }
    }
}
