/*
 * Assignment target kinds; unlike AssigneeType, this is not a flags enum, and it includes Folder.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
	public enum AssigneTo
	{
		Account,
		Group,
		Folder,
		Role
	}
}
