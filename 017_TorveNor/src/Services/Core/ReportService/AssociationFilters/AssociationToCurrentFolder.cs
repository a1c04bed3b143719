/*
 * Folder filter for association reports that matches association_to_id against the current folder
 * id, through the base class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.AssociationFilters;

[Writable]
public class AssociationToCurrentFolder : BaseAssociationFolderAwareFilter
{
	public override string FieldNameToMatchToCurrentFolderId
	{
		get
		{
			return "association_to_id";
		}
	}

	public override string ToString()
	{
		return "Association To Current Folder";
	}
}
