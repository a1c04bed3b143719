/*
 * Exposes four lookups on stored designer configurations as flow steps, each resolved for the
 * current user context. Three take an id and return the name, the element type flags or the short
 * type name. The fourth returns an id for a folder path plus a name.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design
{
	[AutoRegisterMethodsOnClass(true, "System", "Advanced", "Studio")]
	public static class DesignerElementSteps
	{
		[ShapeImageAndColorProvider(null, "flow step images|get_designer_name_from_Id.svg")]
		public static string GetDesignerNameFromId(string id)
		{
			return TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), id).Name;
		}
		[ShapeImageAndColorProvider(null, "flow step images|get_designer_type_from_Id.svg")]
		public static TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] GetDesignerTypeFromId(string id)
		{
			return TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.GetElementAttributesByDesignerId(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), id);
		}
		[ShapeImageAndColorProvider(null, "flow step images|get_designer_type_name_from_Id.svg")]
		public static string GetDesignerTypeNameFromId(string id)
		{
			return TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), id).GetEntityShortName();
		}

		[ShapeImageAndColorProvider(null, "flow step images|Get_Desigenr_Id_from_path_and_name.svg")]
		public static string GetDesignerIdFromPathAndName(string path, string name)
		{
			// Path and name are joined with a backslash, so path Designs\Flows with name Main
			// looks up Designs\Flows\Main.
			return TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.FindConfigurationIdByFullPath(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), path + @"\" + name);
		}
	}
}
