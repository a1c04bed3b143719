using TorveNor.Design;

namespace TorveNor.Design.Properties.Attributes
{
	/// <summary>
	/// Restricts the type picker to one kind of type.
	/// </summary>
	public enum TypePick
	{
		All, // All
		ORMEntity, // Persistent Entity
		FolderEntity, // Folder Entity
		EntityExtension, // Entity Extension
		Enum, // Enumeration
		Class, // Class
		TagsOnly // Tag Types
    }
}
