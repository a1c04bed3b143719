namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// A flow that was run under the profiler: the flow, the tracking id of the profiled run, and the
    /// page instance the profiler result is shown in.
    /// </summary>
    public class FlowProfileRanModel
    {
        public string FlowId { get; set; }
        public string FlowTrackingId { get; set; }
        public string InstanceId { get; set; }
    }
}
