/*
 * Model for the matrix rule designer page that only stores the designer id in the inherited Id.
 * Its side bar loader and Initialize do nothing, and it supplies no editing context.
 */
using System.Web;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.FlowDesigner
{
    public class MatrixRuleDesignerModel : AbstractDesignersModel
    {
        public string MatrixRuleId { get; set; }

        /// <summary>
        /// Only the inherited Id is set; MatrixRuleId stays null until a caller assigns it.
        /// </summary>
        public MatrixRuleDesignerModel(string id)
        {
            this.Id = id;
        }

        public void Initialize() 
        {
        }

        public override void LoadSideBarGroup() {
        }

        protected override ContextProviderNodeModel EditingContextLoader() {
            return null;
        }
    }
}
