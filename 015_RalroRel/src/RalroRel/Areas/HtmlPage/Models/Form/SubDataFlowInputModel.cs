/*
 * Pairs a form session id and an instance id with a surface component info object.
 */
using TorveNor.Design.Form;

namespace RalroRel.Areas.HtmlPage.Models.Form
{
    public class SubDataFlowInputModel
    {
        public string FormSessionInfoId { get; set; }
        public SurfaceComponentInfo SurfaceComponentInfo { get; set; }
        public string InstanceId { get; set; }
    }
}
