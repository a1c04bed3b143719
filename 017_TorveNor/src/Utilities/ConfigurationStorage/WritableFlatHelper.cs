/*
 * Two static helpers between a string and an int array; each returns null for any input.
 */
namespace TorveNor.Utilities.ConfigurationStorage
{
	public static class WritableFlatHelper
	{
		public static int[] GetArrayObjectIds(string value)
		{
			return null;
		}

		public static string GetArrayInfo(int[] objectIds)
		{
			return null;
		}
	}
}
