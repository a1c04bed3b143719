/*
 * Turns invalid model state into an HTTP 400 partial view for AJAX callers, and returns null when
 * the state is valid so the caller carries on with its normal result.
 */
using System.Net;
using System.Web.Mvc;

public static class ControllerExtentions
{
    public static ActionResult GetAjaxModelValidationResult(this ControllerBase controller, string title = null)
    {
        if (controller.ViewData.ModelState.IsValid == false)
        {
            var response = controller.ControllerContext.HttpContext.Response;
            response.TrySkipIisCustomErrors = true;
            response.StatusCode = (int) HttpStatusCode.BadRequest;
            response.StatusDescription = "Model Error";

            controller.ViewData.Model = controller.ViewData.ModelState;
            // Add throws if ViewData already holds a Title key.
            controller.ViewData.Add("Title", title);
            return new PartialViewResult
            {
                ViewName = "_AjaxModelErrors",
                ViewData = controller.ViewData,
                TempData = controller.TempData
            };
        }
        return null;
    }
}
