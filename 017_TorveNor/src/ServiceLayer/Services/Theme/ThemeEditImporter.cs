/*
 * Expands LESS @import lines recursively into one flat list of ThemeImport entries, each holding
 * its line, the import line it came from and whether that import names the system theme file.
 * Imported content goes before the file's own lines; for a variable declared in several places the
 * later import, and then the file itself, wins. Callers read the list through
 * GetImportedStringList or GetThemeEditImporterList, which leave system entries out unless asked.
 */
namespace TorveNor.ServiceLayer.Services.Theme
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class ThemeEditImporter
    {
        public ThemeEditImporter(IEnumerable<string> lessLines, bool onlyVariables = false)
        {
            themeImports = LoadImports(GetThemeImportList(lessLines)).ToList();
            if (onlyVariables)
            {
                themeImports = FilterOnlyVariablesValues(themeImports);
            }

        }

        /// <summary>
        /// Starts from an import line whose quoted path is read directly, so a missing file throws
        /// here, while nested imports below it are read with failures ignored.
        /// </summary>
        public ThemeEditImporter(string importedFrom, bool onlyVariables = false)
        {
            string[] contents = File.ReadAllLines(Path.Combine(ThemeEditHelper.LessFileDirectory, GetImportPathValue(importedFrom)), Encoding.UTF8);
            themeImports = LoadImports(GetThemeImportList(contents, importedFrom)).ToList();
            if (onlyVariables)
            {
                themeImports = FilterOnlyVariablesValues(themeImports);
            }
        }

        /// <summary>
        /// Same test as GetThemeValues: more than three characters with '@' at index 0 or, after a
        /// '//' prefix, at index 2.
        /// </summary>
        private List<ThemeImport> FilterOnlyVariablesValues(IEnumerable<ThemeImport> imports)
        {
            int minLessLineLength = 3;
            int commentPosition = 2;
            return imports.Where(p => p.ImportedLine.Length > minLessLineLength && (p.ImportedLine[0] == '@' || p.ImportedLine[commentPosition] == '@')).ToList();
        }

        public List<string> GetImportedStringList(bool includeSystem = false)
        {
            List<string> result = new List<string>();
            themeImports.ForEach(import =>
            {
                if (includeSystem || !import.IsSystem)
                {
                    result.Add(import.ImportedLine);
                }
            });

            return result;
        }
        public List<ThemeImport> GetThemeEditImporterList(bool includeSystem = false)
        {
            return themeImports.Where(p => includeSystem || !p.IsSystem).ToList();
        }


        private List<ThemeImport> themeImports = new List<ThemeImport>();
        private IEnumerable<ThemeImport> LoadImports(IEnumerable<ThemeImport> lessFileLines)
        {
            List<ThemeImport> lessLinesList = lessFileLines.Where(p => p.ImportedLine.IndexOf("@import", StringComparison.OrdinalIgnoreCase) == -1).ToList();
            List<ThemeImport> lessImportLines = lessFileLines.Where(p => p.ImportedLine.IndexOf("@import", StringComparison.OrdinalIgnoreCase) != -1).ToList();
            if (lessImportLines.Count > 0)
            {
                List<ThemeImport> list = new List<ThemeImport>();
                for (int i = 0; i < lessImportLines.Count; i++)
                {
                    try
                    {
                        string[] importedFileContents = File.ReadAllLines(Path.Combine(ThemeEditHelper.LessFileDirectory, GetImportPathValue(lessImportLines[i].ImportedLine)), Encoding.UTF8);
                        // IsSystem is decided from this import line alone, so files nested under
                        // the system file are not system unless their own import line names it.
                        List<ThemeImport> localLessLinesList = GetThemeImportList(importedFileContents, lessImportLines[i].ImportedLine).ToList();
                        localLessLinesList = LoadImports(localLessLinesList).ToList();

                        list = RemoveLessLines(list, localLessLinesList);
                        list.AddRange(localLessLinesList);
                    }
                    catch { }
                }
                list = RemoveLessLines(list.ToArray(), lessLinesList.ToArray());
                lessLinesList.InsertRange(0, list);
            }

            return lessLinesList;
        }

        private IEnumerable<ThemeImport> GetThemeImportList(IEnumerable<string> lessFileLines, string importedFrom = "")
        {
            List<ThemeImport> result = new List<ThemeImport>();
            bool isSystem = importedFrom.IndexOf(ThemeEditHelper.THEME_SYSTEM_FILE_NAME) != -1;

            lessFileLines.ToList().ForEach(line =>
            {
                result.Add(new ThemeImport()
                {
                    ImportedLine = line,
                    ImportedFrom = importedFrom,
                    IsSystem = isSystem
                });
            });

            return result;
        }

        private static List<ThemeImport> RemoveLessLines(IEnumerable<ThemeImport> list, IEnumerable<ThemeImport> ImportsToRemove)
        {
            List<ThemeImport> result = list.Select(p => (ThemeImport)p.Clone()).ToList();
            ImportsToRemove.Select(p => (ThemeImport)p.Clone()).ToList().ForEach(toRemove =>
            {
                toRemove.ImportedLine = ExtractVariable(toRemove.ImportedLine);
                if (toRemove.ImportedLine != "")
                {
                    result.RemoveAll(p => p.ImportedLine.IndexOf(toRemove.ImportedLine) != -1);
                }
            });

            return result;
        }


        private static string ExtractVariable(string variableString)
        {
            if (variableString.IndexOf("//") == 0)
            {
                variableString = variableString.Substring(2);
            }
            if (variableString != "" && variableString[0] == '@' && variableString.IndexOf(':') != -1)
            {
                return variableString.Split(':')[0] + ":";
            }

            return "";
        }

        private static string GetImportPathValue(string line)
        {
            int index = -1;
            index = line.IndexOf('"') != -1 ? line.IndexOf('"') : line.IndexOf('\'');
            if (index != -1)
            {
                return line.Substring(index).Replace(";", "").Replace("\"", "").Replace("'", "");
            }

            return "";
        }
    }
}
