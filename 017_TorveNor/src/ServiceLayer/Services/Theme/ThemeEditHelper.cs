/*
 * Reads and writes LESS theme variables for the studio, user portal and mobile themes, and shapes
 * them for an editor. Each theme has an origin file and a "-custom" copy in LessFileDirectory. The
 * copy starts as the origin's expanded lines, each commented out with '//', and SetTheme turns a
 * line into a live declaration when a variable is edited. Reading parses both files through
 * GetThemeValues and CreateThemeVariable, lets uncommented custom entries override origin values,
 * drops system variables and filters by search. GetTreeCategory then groups the nodes into
 * categories and leaf variables by their Path segments.
 */
namespace TorveNor.ServiceLayer.Services.Theme
{
    using TorveNor.ServiceLayer.Services.Theme.ThemeEdit;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;

    public static class ThemeEditHelper
    {
        public static string STUDIO_THEME_NAME = "theme.studio";
        public static string USER_PORTAL_THEME_NAME = "theme.portal";
        public static string MOBILE_THEME_NAME = "theme.mobile";

        public static string CUSTOM_POSTFIX = "-custom";

        public static string THEME_SYSTEM_FILE_NAME = "theme.system.less";

        internal static string LessFileDirectory => Path.Combine(ThemeService.StyleFileDirectory, "less/themes");


        /// <summary>
        /// Deepest path level at which GetTreeCategory still groups nodes into categories; requests
        /// deeper than this return only leaf variables, and search hits past this segment index are
        /// not grouped.
        /// </summary>
        public static int PATH_DEEP_LIMIT = 1;

        #region Lists

        /// <summary>
        /// Markers that make a value a color when found at index 0 or 1 of the value (see IsColor).
        /// </summary>
        private static List<string> COLOR_VALUE_KEYS = new List<string> { "#", "rgb" };
        private static List<string> ICON_VALUE_KEYS = new List<string> { "url" };
        /// <summary>
        /// Unit suffixes checked by IsSize; a value qualifies when it ends in one of these and the
        /// rest is digits.
        /// </summary>
        private static List<string> SIZE_VALUE_KEYS = new List<string> { "em", "ex", "%", "px", "cm", "mm", "in", "pt", "pc", "ch", "rem", "vh", "vw", "vmin", "vma" };

        #endregion

        public static void SetStudioTheme(ThemeVariableNode[] variables)
        {
            SetTheme(STUDIO_THEME_NAME, variables);
        }

        public static void SetUserPortalTheme(ThemeVariableNode[] variables)
        {
            SetTheme(USER_PORTAL_THEME_NAME, variables);
        }

        public static void SetMobileTheme(ThemeVariableNode[] variables)
        {
            SetTheme(MOBILE_THEME_NAME, variables);
        }

        /// <summary>
        /// Each variable becomes an uncommented "name: value;" line in the theme's custom file,
        /// either replacing the existing line for that name or appended at the end. The file is
        /// then rewritten and all LESS files are recompiled. A missing or empty custom file is
        /// first generated from the origin by CreateLessFile. Validation runs inside the loop
        /// before the write, so an invalid variable throws with nothing written to disk.
        /// </summary>
        private static void SetTheme(string themeName, ThemeVariableNode[] variables)
        {
            List<string> customFile = LoadCustomFile(themeName).ToList();
            if (customFile.Count == 0)
            {
                customFile = CreateLessFile(themeName).ToList();
            }
            foreach (ThemeVariableNode variable in variables)
            {
                EnsureSingleDeclaration(variable);

                // Index 0 matches a live declaration and index 2 a line commented out with the
                // two-character '//' prefix that CreateLessFile adds, e.g. "//@link-color: blue;"
                // is found for FullName "@link-color"; the trailing ':' keeps "@link" from
                // matching "@link-color:".
                int variableLineIndex = customFile.FindIndex(p => p.IndexOf(variable.FullName + ":") == 0 || p.IndexOf(variable.FullName + ":") == 2);

                // Writing the line without '//' is what makes it read back as changed, since
                // CreateThemeVariable sets IsChanged only for lines not starting with '//'.
                string lessLine = variable.FullName + ": " + variable.Value + ";";

                if (variableLineIndex != -1)
                {
                    customFile[variableLineIndex] = lessLine;
                }
                else
                {
                    customFile.Add(lessLine);
                }
            }

            File.WriteAllLines(Path.Combine(LessFileDirectory, Path.Combine(LessFileDirectory, themeName + CUSTOM_POSTFIX + ".less")), customFile);

            LessFileUtilities.CompileLessFiles();
        }

        /// <summary>
        /// Throws ArgumentException when the name contains CR, LF, ';' or ':', or the value
        /// contains CR, LF or ';', so each variable stays one "name: value;" line; a ':' is allowed
        /// in values because CreateThemeVariable rejoins everything after the first colon. Null
        /// name or value skips its check.
        /// </summary>
        private static void EnsureSingleDeclaration(ThemeVariableNode variable)
        {
            if ((variable.FullName != null && variable.FullName.IndexOfAny(new[] { '\r', '\n', ';', ':' }) != -1) ||
                (variable.Value != null && variable.Value.IndexOfAny(new[] { '\r', '\n', ';' }) != -1))
            {
                throw new ArgumentException("Theme variable names and values must not contain line breaks or statement separators.", nameof(variable));
            }
        }

        #region Load Less Files

        private static IEnumerable<string> LoadOriginFile(string fileName)
        {
            return LoadFile(Path.Combine(LessFileDirectory, fileName + ".less"));
        }

        private static IEnumerable<string> LoadCustomFile(string fileName)
        {
            return LoadFile(Path.Combine(LessFileDirectory, fileName + CUSTOM_POSTFIX + ".less"));
        }

        /// <summary>
        /// A missing file yields an empty sequence rather than an exception; SetTheme uses the
        /// empty result to decide that the custom file must be created.
        /// </summary>
        private static IEnumerable<string> LoadFile(string themePath)
        {
            if (File.Exists(themePath))
            {
                return File.ReadAllLines(themePath, Encoding.UTF8);
            }

            return new string[] { };
        }
        #endregion


        public static ThemeTreeCategory GetStudioThemeTreeCategory(string path, string search = "")
        {
            return GetThemeList(STUDIO_THEME_NAME, path, search);
        }

        public static ThemeTreeCategory GetUserPortalThemeTreeCategory(string path, string search = "")
        {
            return GetThemeList(USER_PORTAL_THEME_NAME, path, search);
        }

        public static ThemeTreeCategory GetMobileThemeTreeCategory(string path, string search = "")
        {
            return GetThemeList(MOBILE_THEME_NAME, path, search);
        }

        /// <summary>
        /// The path uses '.' between levels and is converted to the '-' form that GetTreeCategory
        /// splits on, e.g. "button.primary" becomes "button-primary". Only the three known theme
        /// names load variables; any other name gives an empty category.
        /// </summary>
        private static ThemeTreeCategory GetThemeList(string fileName, string path, string search = "")
        {
            string convertedPath = "";
            foreach (char chr in path)
            {
                convertedPath += (chr == '.' ? '-' : chr).ToString();
            }
            List<ThemeVariable> themeValues = new List<ThemeVariable>();
            if (fileName == STUDIO_THEME_NAME || fileName == MOBILE_THEME_NAME || fileName == USER_PORTAL_THEME_NAME)
            {
                themeValues = LoadCustomThemeVariableList(fileName, search);
            }

            return GetTreeCategory(themeValues.ToVariableNodes(), convertedPath, search);
        }

        public static List<ThemeVariableNode> LoadStudioThemeVariableList(string search = "")
        {
            return LoadCustomThemeVariableList(STUDIO_THEME_NAME, search).ToVariableNodes();
        }

        public static List<ThemeVariableNode> LoadUserPortalThemeVariableList(string search = "")
        {
            return LoadCustomThemeVariableList(USER_PORTAL_THEME_NAME, search).ToVariableNodes();
        }

        public static List<ThemeVariableNode> LoadMobileThemeVariableList(string search = "")
        {
            return LoadCustomThemeVariableList(MOBILE_THEME_NAME, search).ToVariableNodes();
        }

        /// <summary>
        /// Wraps each variable in a ThemeVariableNode, keeping list order.
        /// </summary>
        public static List<ThemeVariableNode> ToVariableNodes(this List<ThemeVariable> variables)
        {
            List<ThemeVariableNode> nodes = new List<ThemeVariableNode>();
            variables.ForEach(v => nodes.Add(new ThemeVariableNode(v)));

            return nodes;
        }

        /// <summary>
        /// Both files are parsed, origin variables take the custom value, type and picked flag
        /// where the custom entry is uncommented, and the merged list is then filtered. Variables
        /// present only in the custom file are not returned, because the origin list drives the
        /// merge.
        /// </summary>
        private static List<ThemeVariable> LoadCustomThemeVariableList(string fileName, string search = "")
        {
            List<string> originFileContent = LoadOriginFile(fileName).ToList();
            List<string> customFileContent = LoadCustomFile(fileName).ToList();

            List<ThemeVariable> originVariablesList = GetThemeValues(originFileContent.ToArray());
            List<ThemeVariable> customVariablesList = GetThemeValues(customFileContent.ToArray());


            originVariablesList = OverrideThemeVariableList(originVariablesList.ToArray(), customVariablesList.ToArray()).ToList();

            return SearchVariablesValues(search, originVariablesList);
        }

        /// <summary>
        /// System variables are always removed; a non-empty search then keeps variables whose value
        /// or full name contains it, ignoring case.
        /// </summary>
        private static List<ThemeVariable> SearchVariablesValues(string search, List<ThemeVariable> variables)
        {
            ThemeEditValuesSearcher themeEditValuesSearcher = new ThemeEditValuesSearcher(variables);
            List<ThemeVariable> customThemeVariableList = themeEditValuesSearcher.GetThemeVariables().Where(theme => !theme.IsSystem).ToList();
            if (search != "")
            {
                return customThemeVariableList.Where(v => v.Value.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1 ||
                        v.FullName.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1).ToList();
            }

            return customThemeVariableList;
        }

        /// <summary>
        /// Mutates and returns the origin objects themselves; IsChanged ends up true only for those
        /// overridden by a changed custom entry, and the first such entry wins. The Select is lazy,
        /// so nothing changes until the caller enumerates it.
        /// </summary>
        private static IEnumerable<ThemeVariable> OverrideThemeVariableList(IEnumerable<ThemeVariable> originList, IEnumerable<ThemeVariable> customList)
        {
            return originList.Select(origin =>
            {
                ThemeVariable newVariable = customList.FirstOrDefault(p => p.FullName == origin.FullName && p.IsChanged);
                if (newVariable != null)
                {
                    origin.Value = newVariable.Value;
                    origin.Type = newVariable.Type;
                    origin.IsPicked = newVariable.IsPicked;
                    origin.IsChanged = true;
                }
                else
                {
                    origin.IsChanged = false;
                }

                return origin;
            });
        }

        /// <summary>
        /// Reads only the origin file, so custom edits are not applied and IsChanged reflects only
        /// whether the origin line itself is commented.
        /// </summary>
        public static IEnumerable<ThemeVariable> LoadThemeVariableList(string fileName, string search = "")
        {
            List<ThemeVariable> variableList = GetThemeValues(LoadOriginFile(fileName).ToArray());
            return SearchVariablesValues(search, variableList);
        }

        #region Create Files
        private static List<ThemeVariable> GetThemeValues(string[] lessFileLines)
        {
            List<string> filteredList = lessFileLines.Where(c => c != "").Where(c => c.Length > 3 && (c[0] == '@' || c[2] == '@'))
                .Where(c => c.IndexOf(':') != -1 || c.IndexOf("@import") == 0).ToList();
            
            List<ThemeVariable> themeEditVariables = new List<ThemeVariable>();
            for (int i = 0; i < filteredList.Count; i++)
            {
                if (filteredList[i].IndexOf("@import") == 0)
                {
                    ThemeEditImporter importer = new ThemeEditImporter(filteredList[i], true);
                    bool isImported = false;
                    string fromTheme = "";
                    // Only imports whose line names one of the three theme files are flagged as
                    // imported and labelled with that theme; other imports still contribute
                    // variables, with IsImported false.
                    if (filteredList[i].IndexOf(STUDIO_THEME_NAME) != -1)
                    {
                        isImported = true;
                        fromTheme = "Studio";
                    }
                    else if (filteredList[i].IndexOf(USER_PORTAL_THEME_NAME) != -1)
                    {
                        isImported = true;
                        fromTheme = "User Portal";
                    }
                    else if (filteredList[i].IndexOf(MOBILE_THEME_NAME) != -1)
                    {
                        isImported = true;
                        fromTheme = "Mobile";
                    }

                    importer.GetThemeEditImporterList(true).ForEach(import =>
                    {
                        // Imported lines without ':' are not declarations and are skipped.
                        if (import.ImportedLine == null || import.ImportedLine.IndexOf(':') == -1)
                        {
                            return;
                        }
                        ThemeVariable themeVariable = CreateThemeVariable(import.ImportedLine);
                        themeVariable.IsSystem = import.IsSystem;
                        themeVariable.IsImported = isImported;
                        themeVariable.ImportedFrom = fromTheme;

                        themeEditVariables.RemoveAll(v => v.FullName == themeVariable.FullName);
                        themeEditVariables.Add(themeVariable);
                    });

                    // Removing the import line and stepping i back keeps the loop on the element
                    // that moved into this slot.
                    filteredList.RemoveAt(i);
                    i--;
                }
                else
                {
                    ThemeVariable variable = CreateThemeVariable(filteredList[i]);
                    themeEditVariables.RemoveAll(v => v.FullName == variable.FullName && v.IsImported);
                    themeEditVariables.Add(variable);
                }
            }

            return themeEditVariables;
        }

        private static ThemeVariable CreateThemeVariable(string line)
        {
            // True unless the line starts with '//'; it is stored as IsChanged.
            bool isCommentedVar = true;
            line = line.Replace("/*", "").Replace("*/", "");
            if (line.IndexOf("//") == 0)
            {
                line = line.Substring(2);
                isCommentedVar = false;
            }

            List<string> splittedLine = line.Split(':').ToList();


            // Rejoins the pieces after the first ':' so values containing colons survive, e.g.
            // "@sep: a:b;" keeps the value "a:b".
            if (splittedLine.Count > 2)
            {
                splittedLine[1] = string.Join(":", splittedLine.GetRange(1, splittedLine.Count - 1).ToList());
            }

            ThemeVariable output = new ThemeVariable()
            {
                FullName = splittedLine[0].Replace(" ", ""),
                Value = splittedLine[1].Split(';')[0],
                IsChanged = isCommentedVar
            };

            if (output.Value[0] == ' ')
            {
                output.Value = output.Value.Substring(1);
            }

            output.IsImported = false;
            output.Type = GetThemeVariableType(output);
            // A value starting with '@' refers to another variable and is not marked picked.
            output.IsPicked = output.Value[0] == '@' ? false : true;
            return output;
        }

        public static string[] CreateLessFile(string lessFileName)
        {
            string[] newCustomFile = new ThemeEditImporter(LoadOriginFile(lessFileName).ToArray()).GetImportedStringList().ToArray().Where(p => p.IndexOf("@import") == -1).ToArray();
            newCustomFile = ConvertToCommentedString(newCustomFile.ToArray());
            File.WriteAllLines(Path.Combine(LessFileDirectory, lessFileName + CUSTOM_POSTFIX + ".less"), newCustomFile);
            return newCustomFile;
        }

        private static string[] ConvertToCommentedString(string[] fileLines)
        {
            return fileLines.Select(p => p = "//" + p).ToArray();
        }

        #endregion

        #region Variable Type Checks

        /// <summary>
        /// A value starting with '@' is a reference and is always Text; otherwise the checks run in
        /// the order color, icon, number, size and the first match wins, e.g. "12px" is Size, "12"
        /// Number and "1.5em" Text since the dot is not a digit.
        /// </summary>
        private static ThemeVariableType GetThemeVariableType(ThemeVariable themeVariable)
        {
            if (themeVariable.Value[0] != '@')
            {
                if (IsColor(themeVariable))
                {
                    return ThemeVariableType.Color;
                }
                else if (IsImage(themeVariable))
                {
                    return ThemeVariableType.Icon;
                }
                else if (IsNumber(themeVariable))
                {
                    return ThemeVariableType.Number;
                }
                else if (IsSize(themeVariable))
                {
                    return ThemeVariableType.Size;
                }
            }

            return ThemeVariableType.Text;
        }

        /// <summary>
        /// Looks for '#' or "rgb" and then each KnownColor name, ignoring case, recording where
        /// each is found until one lands at index 0 or 1; only such an early hit counts. "#fff",
        /// "rgba(0,0,0,.5)" and "Red" are colors, while "1px solid red" is not, because "red" sits
        /// at index 10.
        /// </summary>
        public static bool IsColor(ThemeVariable themeVariable)
        {
            int keyIndexOf = -1;
            COLOR_VALUE_KEYS.ForEach(key =>
            {
                if (keyIndexOf != 1 && keyIndexOf != 0)
                {
                    int keyIndex = themeVariable.Value.IndexOf(key, StringComparison.OrdinalIgnoreCase);
                    if (keyIndex != -1)
                    {
                        keyIndexOf = keyIndex;
                    }
                }
            });
            GetKnownColorValues().ForEach(key =>
            {
                if (keyIndexOf != 1 && keyIndexOf != 0)
                {
                    int keyIndex = themeVariable.Value.IndexOf(key, StringComparison.OrdinalIgnoreCase);
                    if (keyIndex != -1)
                    {
                        keyIndexOf = keyIndex;
                    }
                }
            });

            return keyIndexOf == 0 || keyIndexOf == 1;
        }

        /// <summary>
        /// Builds the list of KnownColor enum names anew on each call.
        /// </summary>
        private static List<string> GetKnownColorValues()
        {
            List<string> colors = new List<string>();
            Array values = Enum.GetValues(typeof(KnownColor));
            foreach (var val in values)
            {
                colors.Add(val.ToString());
            }

            return colors;
        }

        /// <summary>
        /// A value counts as an icon when "url" appears at index 0 or 1, e.g. "url(icons/a.svg)".
        /// </summary>
        public static bool IsImage(ThemeVariable themeVariable)
        {
            int keyIndexOf = -1;
            ICON_VALUE_KEYS.ForEach(key =>
            {
                if (keyIndexOf != 1 && keyIndexOf != 0)
                {
                    int keyIndex = themeVariable.Value.IndexOf(key, StringComparison.OrdinalIgnoreCase);
                    if (keyIndex != -1)
                    {
                        keyIndexOf = keyIndex;
                    }
                }
            });

            return keyIndexOf == 0 || keyIndexOf == 1;
        }

        /// <summary>
        /// True when every character is numeric, so "12" passes and "-1" or "1.5" do not.
        /// </summary>
        public static bool IsNumber(ThemeVariable themeVariable)
        {
            return themeVariable.Value.All(p => char.IsNumber(p));
        }

        /// <summary>
        /// A key matches when its first occurrence ends the value and the value with every
        /// occurrence of the key removed is all digits. "2rem" fails for "em" (leaving "2r") but
        /// passes for "rem", and "100%" passes.
        /// </summary>
        public static bool IsSize(ThemeVariable themeVariable)
        {
            bool result = false;
            SIZE_VALUE_KEYS.ForEach(key =>
            {
                if (themeVariable.Value.IndexOf(key) != -1 && themeVariable.Value.IndexOf(key) == themeVariable.Value.Length - key.Length)
                {
                    if (themeVariable.Value.Replace(key, "").All(p => char.IsNumber(p)))
                    {
                        result = true;
                    }
                }

            });

            return result;
        }
        #endregion

        public static ThemeTreeCategory GetTreeCategory(List<ThemeVariableNode> themeVariableList, string path, string search = "")
        {
            int Index = 1;
            List<string> splittedPath = path.Split('-').ToList();

            if (path != "")
            {
                themeVariableList = themeVariableList.Where(p => p.Path.Any(pth => pth == splittedPath[splittedPath.Count - 1])).ToList();
                themeVariableList = themeVariableList.Where(p => (p.FullName.IndexOf(path + "-") <= Index && p.FullName.IndexOf(path + "-") > -1) ||
                                                            p.FullName.IndexOf("-" + path) <= Index && p.FullName.IndexOf("-" + path) > -1).ToList();
            }
            int pathDeep = path == "" ? 0 : splittedPath.Count;
            return GetTreeCategory(themeVariableList, splittedPath, pathDeep, search);
        }

        /// <summary>
        /// Walks the nodes in order. A node sharing its Path segment at depth pathDeep with a later
        /// multi-segment node becomes a category named by that segment, and those later nodes are
        /// removed from the given list. Any other node becomes a leaf through CreateNode, and nodes
        /// with fewer segments than pathDeep are dropped. With an empty path, the list removed from
        /// is the caller's own. At depth 0, Paths [button,color], [button,size] and [link] give
        /// category "button" and leaf "link".
        /// </summary>
        private static ThemeTreeCategory GetTreeCategory(List<ThemeVariableNode> themeVariableList, List<string> splittedPath, int pathDeep, string search = "")
        {
            List<ThemeVariableNode> themeVariableFinal = new List<ThemeVariableNode>();
            List<string> categories = new List<string>();
            for (int i = 0; i < themeVariableList.Count; i++)
            {
                bool categoryAdded = false;
                if (themeVariableList[i].Path.Count >= pathDeep)
                {
                    for (int j = i + 1; j < themeVariableList.Count; j++)
                    {
                        // A single-segment node cannot open a category and stays a leaf.
                        if (themeVariableList[i].Path.Count == 1)
                        {
                            break;
                        }

                        if (themeVariableList[j].Path.Count != 1)
                        {
                            // Past PATH_DEEP_LIMIT no grouping happens, so each remaining node
                            // becomes a leaf.
                            if(pathDeep > PATH_DEEP_LIMIT)
                            {
                                break;
                            }

                            // During a search, a node whose match lies deeper than the limit, or
                            // that does not match at all, is not merged here and keeps its own
                            // entry.
                            if(search != "" && IsSearchOutOfDeepLimit(themeVariableList[j], search))
                            {
                                continue;
                            }

                            if(pathDeep > 0)
                            {
                                // When every node shares node i's segment at this depth, the loop
                                // stops before grouping and node i is listed as a leaf.
                                if (themeVariableList.All(p => p.Path[pathDeep] == themeVariableList[i].Path[pathDeep]))
                                {
                                    break;
                                }
                            }

                            if (themeVariableList[i].Path[pathDeep] == themeVariableList[j].Path[pathDeep])
                            {
                                themeVariableList.Remove(themeVariableList[j]);
                                j--;
                                categoryAdded = true;
                            }
                        }

                    }


                    if (categoryAdded)
                    {
                        // Node i itself is represented only by the category name, not returned as
                        // a variable.
                        categories.Add(themeVariableList[i].Path[pathDeep]);
                    }
                    else
                    {
                        themeVariableFinal.Add(CreateNode(themeVariableList[i], splittedPath, pathDeep));
                    }
                }
            }
            return new ThemeTreeCategory()
            {
                ThemeVariables = themeVariableFinal.ToArray(),
                Categories = categories.ToArray()
            };
        }

        /// <summary>
        /// Sets Name to the node's Path segments from depth pathDeep onward joined with '-', or to
        /// its last segment when it has exactly pathDeep segments, e.g. [button,primary,color] at
        /// depth 1 gives "primary-color" and [button,color] at depth 2 gives "color".
        /// </summary>
        private static ThemeVariableNode CreateNode(ThemeVariableNode themeVariable, List<string> splittedPath, int pathDeep)
        {
            themeVariable.Name = pathDeep == themeVariable.Path.Count ? themeVariable.Path[pathDeep - 1] : themeVariable.Path[pathDeep];
            for (int i = pathDeep + 1; i < themeVariable.Path.Count; i++)
            {
                themeVariable.Name = themeVariable.Name + "-" + themeVariable.Path[i];
            }

            return themeVariable;
        }


        /// <summary>
        /// True when the full name does not contain the search, or when the first Path segment
        /// containing the search term sits beyond PATH_DEEP_LIMIT. A hyphenated search is reduced
        /// to its first non-empty piece, e.g. "-hover" becomes "hover", found at index 2 of
        /// [button,primary,hover] and so out of the limit. No matching segment gives -1, which
        /// counts as within the limit.
        /// </summary>
        private static bool IsSearchOutOfDeepLimit(ThemeVariableNode themeVariable, string search)
        {
            if (themeVariable.FullName.IndexOf(search, StringComparison.OrdinalIgnoreCase) == -1)
            {
                return true;
            }

            string searchPathStr = search;
            if (searchPathStr.IndexOf("-") != -1)
            {
                searchPathStr = searchPathStr.Split('-').FirstOrDefault(p => p != "");
            }

            return themeVariable.Path.FindIndex(p => p.IndexOf(searchPathStr, StringComparison.OrdinalIgnoreCase) != -1) > PATH_DEEP_LIMIT;
        }
    }
}
