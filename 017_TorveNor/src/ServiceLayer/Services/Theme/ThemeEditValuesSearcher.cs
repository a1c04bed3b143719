/*
 * Resolves theme variables to final values in place. The constructor builds a static link table
 * from clones of the picked Text variables. While doing so it expands "@{key}" references and
 * strips quotes, semicolons and '@'. It then walks every variable: an unpicked variable's Value
 * names another variable, and the code follows that reference to a picked variable. The picked
 * variable's Value, or for Icon types an expanded url(...) string, becomes DefinedValue.
 * GetThemeVariables returns the caller's own list.
 */
using TorveNor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Theme
{
    public class ThemeEditValuesSearcher
    {
        /// <summary>
        /// Caps the number of reference hops. Iteration grows by one per hop, so the chain A to B
        /// to C to D resolves when D is picked. Longer chains and cycles stop once iteration
        /// exceeds 2 and are marked Text.
        /// </summary>
        private static int DEPENDENCY_LIMIT = 2;
        private static Log log = new Log("Theme Editor");
        internal static string StyleFileDirectory => Path.Combine(BaseDirectoryConstant.ContentRootDirectory,
            "styles");
        internal static string LessFileDirectory => Path.Combine(StyleFileDirectory, "less/themes");
        internal static string IconsDirectoryFilePath => Path.Combine(StyleFileDirectory, LessFileDirectory);
        private List<ThemeVariable> themeVariableList;

        private class LinkHelper
        {
            public string LinkName { get; set; }
            public string LinkValue { get; set; }
        }

        /// <summary>
        /// Because this table is static, each constructor replaces the table that every later
        /// GetLinkValue and GetThemeUrl call reads, whichever instance makes the call.
        /// </summary>
        private static List<ThemeVariable> imageLinks = new List<ThemeVariable>();

        /// <summary>
        /// Variables whose expansion throws, for example on an unknown key or an '@' with no '}',
        /// are logged and left out of the result. The remaining variables have their Value
        /// rewritten in place.
        /// </summary>
        public static List<ThemeVariable> ParseIconsDirectory(IEnumerable<ThemeVariable> variables, string directory = "")
        {
            var returnList = new List<ThemeVariable>();
            foreach (var variable in variables)
            {
                try
                {
                    variable.Value = GetLinkValue(variable.Value);

                    returnList.Add(variable);
                }
                catch (Exception e)
                {
                    log.Warn(e, $"can't parse {variable}");
                }
            }

            return returnList;
        }

        public static string GetLinkValue(string pathVariableValue)
        {
            if (pathVariableValue.IndexOf('@') != -1)
            {
                var linkStart = pathVariableValue.IndexOf('{') + 1;
                var linkEnd = pathVariableValue.IndexOf('}');
                var linkLength = linkEnd - linkStart;
                var linkKey = pathVariableValue.Substring(linkStart, linkLength);
                return ClearStringValue(imageLinks.FirstOrDefault(p => p.FullName == "@" + linkKey).Value +
                                        pathVariableValue.Substring(linkEnd + 1));
            }
            else
            {
                return ClearStringValue(pathVariableValue);
            }
        }

        private static string ClearStringValue(string value) =>
            value.Replace("'", "").Replace(";", "").Replace("@", "");

        public ThemeEditValuesSearcher(List<ThemeVariable> themeVariableList)
        {
            var linkList = themeVariableList
                .Where(v => v.Type == ThemeVariableType.Text && v.IsPicked).Select(v => (ThemeVariable) v.Clone()).ToList();
            // imageLinks must point at linkList before parsing, because GetLinkValue searches it.
            // Entries are rewritten in place, so a key that names an earlier entry gets that
            // entry's already expanded Value.
            imageLinks = linkList;
            imageLinks = ParseIconsDirectory(linkList, "");
            this.themeVariableList = themeVariableList;
            if (this.themeVariableList.Count > 0)
            {
                FindValues();
            }
        }

        private void FindValues()
        {
            for (var index = 0; index < themeVariableList.Count; index++)
            {
                FindDefineValue(index);
            }
        }

        /// <summary>
        /// An unpicked variable takes its values from the first variable whose FullName equals its
        /// Value. With no match, its Type becomes Text and DefinedValue is left unchanged. Picked
        /// variables are treated as literals.
        /// </summary>
        private ThemeVariable FindDefineValue(int valueIndex, int iteration = 0)
        {
            if (iteration > DEPENDENCY_LIMIT)
            {
                log.Warn("Circular Theme Variable dependency: " + themeVariableList[valueIndex].FullName);
                themeVariableList[valueIndex].Type = ThemeVariableType.Text;
                return themeVariableList[valueIndex];
            }

            if (!themeVariableList[valueIndex].IsPicked)
            {
                for (var index = 0; index < themeVariableList.Count; index++)
                {
                    if (themeVariableList[index].FullName == themeVariableList[valueIndex].Value)
                    {
                        ExtractValue(iteration, index);
                        themeVariableList[valueIndex].DefinedValue = themeVariableList[index].DefinedValue;
                        themeVariableList[valueIndex].Type = themeVariableList[index].Type;
                        return themeVariableList[valueIndex];
                    }
                }

                themeVariableList[valueIndex].Type = ThemeVariableType.Text;
                return themeVariableList[valueIndex];
            }

            themeVariableList[valueIndex].DefinedValue = themeVariableList[valueIndex].Type == ThemeVariableType.Icon
                ? GetThemeUrl(valueIndex)
                : themeVariableList[valueIndex].Value;
            return themeVariableList[valueIndex];
        }

        private void ExtractValue(int iteration, int extractIndex)
        {
            if (!themeVariableList[extractIndex].IsPicked)
            {
                iteration++;
                var definedValue = FindDefineValue(extractIndex, iteration);
                themeVariableList[extractIndex].DefinedValue = definedValue.DefinedValue;
                themeVariableList[extractIndex].Type = definedValue.Type;
            }
            else
            {
                themeVariableList[extractIndex].DefinedValue =
                    themeVariableList[extractIndex].Type == ThemeVariableType.Icon
                        ? GetThemeUrl(extractIndex)
                        : themeVariableList[extractIndex].Value;
            }
        }

        /// <summary>
        /// Values that do not contain "url" pass through unchanged. Any exception, such as an
        /// unknown link key, logs a warning and returns an empty string.
        /// </summary>
        private string GetThemeUrl(int valueIndex)
        {
            try
            {
                if (themeVariableList[valueIndex].Value.IndexOf("url") != -1)
                {
                    string imageSubLink;
                    // The path is taken from between single quotes, else double quotes, else
                    // parentheses. For example, "url('img/a.png') no-repeat" yields the path
                    // "img/a.png" and the tail ") no-repeat", and is returned as "url('img/a.png')
                    // no-repeat".
                    var splitArray = themeVariableList[valueIndex].Value.Split('\'').Length < 3
                        ? themeVariableList[valueIndex].Value.Split('"').ToList()
                        : themeVariableList[valueIndex].Value.Split('\'').ToList();
                    if (splitArray.Count < 3)
                    {
                        splitArray = themeVariableList[valueIndex].Value.Split('(').ToList();
                        var endSplit = splitArray[1].Split(')');
                        splitArray[1] = endSplit[0];
                        splitArray.Add(endSplit[1]);
                    }

                    var backgroundPathString = splitArray[1];
                    var endOfLink = splitArray[2];
                    if (backgroundPathString.IndexOf("@") != -1)
                    {
                        // The length IndexOf('}') - 2 gives the key when '{' is the second
                        // character. In "@{base}/a.png" it takes 4 characters from index 2, giving
                        // "base".
                        imageSubLink = backgroundPathString.Substring(backgroundPathString.IndexOf('{') + 1,
                            backgroundPathString.IndexOf('}') - 2);
                    }
                    else
                    {
                        return "url('" + backgroundPathString + "')" + endOfLink.Replace(")", "");
                    }

                    // With @base = "/img", the format "url('{0}/a.png')" gives "url('/img/a.png')"
                    // plus the tail. Storing the result in Value means a later call finds no '@'
                    // and takes the plain path.
                    backgroundPathString = "url('{0" + backgroundPathString.Substring(backgroundPathString.IndexOf('}')) + "')";
                    themeVariableList[valueIndex].Value =
                        String.Format(backgroundPathString, imageLinks.Find(p => p.FullName == "@" + imageSubLink).Value) +
                        endOfLink.Replace(")", "");
                    return themeVariableList[valueIndex].Value;
                }
                else
                {
                    return themeVariableList[valueIndex].Value;
                }
            }
            catch
            {
                log.Warn("Unknown Image Url: " + themeVariableList[valueIndex].FullName);
                return "";
            }
        }

        /// <summary>
        /// Returns the same list instance the constructor received, now mutated.
        /// </summary>
        public List<ThemeVariable> GetThemeVariables()
        {
            return themeVariableList;
        }
    }
}
