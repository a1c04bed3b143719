/*
 * Wraps the given action-bar actions model in an ActionsBarModel and renders that wrapper through
 * a fixed shared view; it reads no services or request state.
 */
using ZalvoVia.Mvc.Host.Models;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class RenderActionBar : ViewComponent
    {
        public async Task<IViewComponentResult> InvokeAsync(BaseActionBarActionsModel actionBarActionsModel)
        {
            var actionBarModel = new ActionsBarModel(actionBarActionsModel);
            return View("~/Views/Shared/Components/DisplayComponent/BaseActionsBarView.cshtml", actionBarModel);
        }
    }
}
