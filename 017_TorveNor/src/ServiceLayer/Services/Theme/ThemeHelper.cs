/*
 * GetColorFromName returns null for every theme and name, DefaultTheme yields null, and
 * ValidateAgainstDefault has an empty body; the class holds no state.
 */
using TorveNor.Data.ORMapper;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.Theme
{
    public static class ThemeHelper
    {
        public static string GetColorFromName(string themeName, string name)
        {
            return null;
        }

        private static void ValidateAgainstDefault(ThemeData data)
        {
        }

        private static ThemeData DefaultTheme => null;
    }
}
