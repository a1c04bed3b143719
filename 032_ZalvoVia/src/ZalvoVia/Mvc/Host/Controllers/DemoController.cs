/*
 * Serves demo pages. Each action stores the result of GenerateThemeData in ViewBag.ThemeFilePath
 * and renders a view. The plain actions render the view named after the action. The picker actions
 * first fetch settings from the entity picker service under the current user context, then render
 * the shared EntityPickerDemo view with a model that matches the picker kind.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.EntityPicker;
using ZalvoVia.Security;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;

namespace ZalvoVia.Mvc.Host.Controllers
{
	/// <summary>
	/// Controller for demonstration elements. 
	/// </summary>
	public class DemoController : DecisionsController
	{
		public ActionResult ContextMenu()
		{
			// Every action in this controller sets ViewBag.ThemeFilePath before rendering.
			ViewBag.ThemeFilePath = GenerateThemeData();
			return View();
		}	

		public ActionResult View2()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			return View();
		}

		public ActionResult MappingEditor()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			return View();
		}
		public ActionResult FormDesigner()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			return View();
		}
		public ActionResult FlowShapes()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			return View();
		}

		public ActionResult AccountPicker()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			// Settings are looked up by the type's full name; GroupPicker and FolderPicker differ
			// only in that type and, for folders, in the model class.
			EntityPickerSettings settings = ServiceHolder.EntityPickerService.GetEntityPickerSettingsForType(ContextHolder.GetCurrentUserContext(), typeof(Account).FullName);
			return View("EntityPickerDemo", new DefaultEntityPickerModel(settings));
		}
		public ActionResult GroupPicker()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			EntityPickerSettings settings = ServiceHolder.EntityPickerService.GetEntityPickerSettingsForType(ContextHolder.GetCurrentUserContext(), typeof(Group).FullName);
			return View("EntityPickerDemo", new DefaultEntityPickerModel(settings));
		}

		public ActionResult TypePicker()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			// Passes null where the other pickers pass a type name.
			DecisionsTypePickerSettings settings = ServiceHolder.EntityPickerService.GetDecisionsTypePickerSettings(ContextHolder.GetCurrentUserContext(), null);
			return View("EntityPickerDemo", new DecisionsTypePickerModel(settings));
		}
		public ActionResult FolderPicker()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			EntityPickerSettings settings = ServiceHolder.EntityPickerService.GetEntityPickerSettingsForType(ContextHolder.GetCurrentUserContext(), typeof(Folder).FullName);
			return View("EntityPickerDemo", new FolderPickerModel(settings));
		}
		public ActionResult RulePicker()
		{
			ViewBag.ThemeFilePath = GenerateThemeData();
			// Limits the picker to the Rule element type, passing an empty string, false and null
			// for the remaining arguments.
			ElementRegistrationPickerSettings settings = ServiceHolder.EntityPickerService.GetElementRegistrationPickerSettings(ContextHolder.GetCurrentUserContext(), new ElementType[] { ElementType.Rule }, "", false, null);
			// Presets the picked entity to a fixed id so the demo opens with a selection.
			settings.PickedEntityId = "06552adb-3819-493c-9179-17c4a341dcae";
			return View("EntityPickerDemo", new ElementRegistrationPickerModel(settings));
		}
	}
}
