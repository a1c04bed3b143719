namespace TorveNor.ServiceLayer.Actions
{
	/// <summary>
	/// Category names under which actions are grouped in the menus.
	/// </summary>
	public static class Categories
	{
		public const string Open = "Open";
		public const string Manage = "Manage";
		public const string Add = "Add";
	}
}
