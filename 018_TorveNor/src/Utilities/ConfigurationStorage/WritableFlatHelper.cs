/*
 * Both conversions, from a string to int ids and back, return null for any input.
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
