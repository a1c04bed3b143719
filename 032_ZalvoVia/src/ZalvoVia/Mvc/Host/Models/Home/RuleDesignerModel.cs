/*
 * Rule designer model that uses the caller's id as Id; with no LoadSideBarGroup override, its
 * SideBarGroup stays null.
 */
namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class RuleDesignerModel : AbstractDesignersModel
    {
        public RuleDesignerModel(string id)
        {
            Id = id;
        }

        public string RuleId { get; set; }
        public bool IsTruthTable { get; set; }
        public string SampleId { get; set; }
        public bool OpenTableAsStatementRule { get; set; }
    }
}
