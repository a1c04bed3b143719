/*
 * Keeps one static settings object that lists browser names. SetCertainBrowsers replaces it and
 * ClearCurrent nulls it, so CurrentSettings is null until a set call.
 */
namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class NUnitTestExecutionSettings
    {
        public string[] CertainBrowsers { get; set; }




        public static NUnitTestExecutionSettings CurrentSettings { get; private set; }

        internal static string[] GetAllBrowserNames()
        {
            // Builds a new array on each call, so a caller that edits it does not affect later
            // callers.
            return new[] { "Firefox", "Chrome", "InternetExplorer" };
        }

        public static void SetCertainBrowsers(params string[] browsers)
        {
            // Replaces rather than merges earlier settings; a call with no arguments stores an
            // empty array.
            CurrentSettings = new NUnitTestExecutionSettings
            {
                CertainBrowsers = browsers
            };
        }
        public static void ClearCurrent()
        {
            CurrentSettings = null;
        }
    }
}
