/*
 * Holds the matrix rule designer's model, keeping the component id as Id. Initialize is empty,
 * LoadSideBarGroup assigns no sidebar group, and EditingContextLoader returns null, so this
 * designer supplies no editing context.
 */
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.CoreUtilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Models.FlowDesigner
{
    public class MatrixRuleDesignerModel : AbstractDesignersModel
    {
        public string MatrixRuleId { get; set; }

        public MatrixRuleDesignerModel(string id)
        {
            Id = id;
        }

        public void Initialize()
        {
        }

        public override void LoadSideBarGroup()
        {
            //no toolbox
        }

        protected override ContextProviderNodeModel EditingContextLoader()
        {
            return null;
        }
    }
}
