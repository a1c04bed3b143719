namespace TorveNor.ServiceLayer.Services.Module
{
	using TorveNor.Utilities;

	/// <summary>
	/// Gets module assemblies out of the way of a new deploy.
	/// </summary>
	public static class AssemblyDeployer
	{
		/// <summary>
		/// Deletes the file, or when it is in use moves it aside into the temp directory under a
		/// new name, so its path is free for the new copy.
		/// </summary>
		public static void MoveAssembly(string fileName)
		{
			AssemblyHandling.MoveFile(fileName);
		}
	}
}
