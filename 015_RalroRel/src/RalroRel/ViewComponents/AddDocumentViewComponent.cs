/*
 * Renders the add-document partial for a folder. The component copies the part, folder and
 * instance ids into an AddDocumentModel, attaches the documents DocumentService returns for that
 * folder under the current user's context, and returns the _AddDocument view.
 */
using Decisions.Models;
using RalroRel.Areas.HtmlPage.Models.Page;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Document;
using Microsoft.AspNetCore.Mvc;
using Welnotec.Components.Page;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class AddDocumentViewComponent : ViewComponent
	{
		private readonly ContextHolder contextHolder;
		private readonly DocumentService documentService;
		public AddDocumentViewComponent(ContextHolder contextHolder, DocumentService documentService)
		{
			this.contextHolder = contextHolder;
			this.documentService = documentService;
		}
		public async Task<IViewComponentResult> InvokeAsync(AddDocumentPart model, string folderId, string InstanceId)
		{
			// model must not be null, because its CssClass is read while the model is being built.
			AddDocumentModel objAddDocumentModel = new AddDocumentModel
			{
				addDocumentpart = model,
				FolderID = folderId,
				InstanceID = InstanceId,
				CssClass = model.CssClass
			};
			// The existing documents come from the current user's context, so the list shows what
			// that user's context returns for folderId.
			TorveNor.ServiceLayer.Services.Document.Document[] objDocument = documentService.GetDocumentsByFolderId(contextHolder.GetCurrentUserContext(), folderId);
			objAddDocumentModel.AllExistingDocument = objDocument;

			return View("~/Areas/HtmlPage/Views/Page/_AddDocument.cshtml", objAddDocumentModel);
		}
	}
}
