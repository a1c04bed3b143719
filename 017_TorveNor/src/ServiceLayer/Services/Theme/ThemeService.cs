/*
 * Finds, creates and updates ThemeEntity rows by name or by id, and treats the theme name stored
 * in the portal settings as the default theme. It passes css generation to CssGenerator and writes
 * the resulting files into the web host's style folder. WriteCssFile rejects any name that would
 * resolve outside that folder. It also passes theme variable reads and edits to ThemeEditHelper.
 * Edits run inside CompileManually, which raises the static CompilingLessManually flag for the
 * duration of the write and compile.
 */
using System;
using System.IO;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Theme.ThemeEdit;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using DocumentType = TorveNor.ServiceLayer.Services.Document.Document;

namespace TorveNor.ServiceLayer.Services.Theme
{
    /// <summary>
    /// Registered as the IThemeService implementation. Themes are ThemeEntity rows found by name
    /// (the entity name) or by id; the default theme is the theme name held in the portal
    /// settings.
    /// </summary>
    [AutoRegisterService("ThemeService", typeof(IThemeService))]
    public class ThemeService : IThemeService
    {
        public static IThemeService Instance
        {
            get
            {
                // The factory passed to ServicesHolder builds a plain ThemeService.
                return ServicesHolder.GetService<IThemeService>(
                    () => new ThemeService());
            }
        }

        /// <summary>
        /// The web host's style folder, where the compiled style sheets are written.
        /// </summary>
        public static string StyleFileDirectory => Path.Combine(BaseDirectoryConstant.ContentRootDirectory, "styles");

        /// <summary>
        /// The working less files; conflict copies of locally edited files are left here.
        /// </summary>
        public static string LessFileDirectory => LessFileUtilities.LessFileDirectory;

        /// <summary>
        /// True while a theme edit writes and compiles the less files itself, so the less file
        /// watcher skips the compile its file change would start.
        /// </summary>
        public static bool CompilingLessManually { get; private set; }

        private static Log log = new Log("ThemeService");

        /// <summary>
        /// Protected, so a subclass can use or replace the ORM used by every lookup.
        /// </summary>
        protected ORM<ThemeEntity> orm = new ORM<ThemeEntity>();

        #region Themes

        public ThemeData GetThemeDataByName(AbstractUserContext userContext, string themeName)
        {
            // Null when the name is null or empty or no theme has it.
            return GetThemeEntityByName(themeName)?.ThemeData;
        }

        public string GetThemeIdByName(AbstractUserContext userContext, string themeName)
        {
            return GetThemeEntityByName(themeName)?.ThemeDataID;
        }

        public bool ThemeExists(AbstractUserContext userContext, string themeName)
        {
            return GetThemeEntityByName(themeName) != null;
        }

        public ThemeData GetThemeDataById(AbstractUserContext userContext, string themeId)
        {
            // Null when no theme has that id.
            return orm.Fetch(themeId)?.ThemeData;
        }

        public string GetThemeNameById(AbstractUserContext userContext, string themeId)
        {
            return orm.Fetch(themeId)?.ThemeName;
        }

        public string GetDefaultThemeID(AbstractUserContext userContext)
        {
            string themeName = PortalSettingsService.GetInternalPortalSettings().Theme;
            if (string.IsNullOrEmpty(themeName))
            {
                // No theme name is set in the portal settings, so there is no default.
                return null;
            }
            // Also null when the stored name matches no existing theme.
            return GetThemeIdByName(userContext, themeName);
        }

        public void SetDefaultTheme(AbstractUserContext userContext, string themeID)
        {
            // An unknown id throws before the settings are touched.
            ThemeEntity theme = orm.Fetch(themeID);
            if (theme == null)
            {
                throw new LoggedException(string.Format("Theme '{0}' not found", themeID));
            }
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The name, not the id, is stored, so the default is found again by name in
            // GetDefaultThemeID.
            settings.Theme = theme.ThemeName;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        public bool IsThemeDefault(AbstractUserContext userContext, string themeId)
        {
            // The null check matters: with no default set GetDefaultThemeID returns null, and a
            // null id would otherwise count as the default.
            return themeId != null && themeId == GetDefaultThemeID(userContext);
        }

        public void CreateTheme(AbstractUserContext userContext, string themeName, ThemeData themeData, string folderId)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                throw new ArgumentNullException("themeName");
            }
            // Names must be unique; a duplicate throws before anything is stored.
            if (GetThemeEntityByName(themeName) != null)
            {
                throw new LoggedException(string.Format("A theme named '{0}' already exists", themeName));
            }
            ThemeEntity theme = new ThemeEntity();
            // The id is a new GUID in its default hyphenated form.
            theme.ThemeDataID = Guid.NewGuid().ToString();
            theme.ThemeName = themeName;
            theme.EntityFolderID = folderId;
            theme.ThemeData = themeData;
            orm.Store(theme);
        }

        public void SaveThemeData(AbstractUserContext userContext, ThemeData theme, string themeId)
        {
            ThemeEntity themeEntity = orm.Fetch(themeId);
            if (themeEntity == null)
            {
                throw new LoggedException(string.Format("Theme '{0}' not found", themeId));
            }
            // The whole ThemeData is replaced, not merged.
            themeEntity.ThemeData = theme;
            orm.Store(themeEntity);
        }

        public string[] GetThemeNames(AbstractUserContext userContext)
        {
            // Fetch(false, false) returns every theme; names are sorted with the default string
            // comparer.
            return orm.Fetch(false, false).Select(t => t.ThemeName).OrderBy(n => n).ToArray();
        }

        public ThemeNameAndId[] GetThemeNameAndIds(AbstractUserContext userContext)
        {
            // Sorting happens on the entities before they are turned into name, id and
            // last-modified entries.
            return orm.Fetch(false, false)
                .OrderBy(t => t.ThemeName)
                .Select(t => new ThemeNameAndId { Name = t.ThemeName, Id = t.ThemeDataID, LastModifiedOn = t.ModifiedDate })
                .ToArray();
        }

        /// <summary>
        /// Returns null when no theme has that name.
        /// </summary>
        private ThemeEntity GetThemeEntityByName(string themeName)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                return null;
            }
            // Matches the "entity_name" column exactly; if several rows match, the first one
            // returned is used.
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, themeName) }, false, false).FirstOrDefault();
        }

        #endregion

        #region Generated Css

        public ThemeCss GetThemeCss(string themeName)
        {
            return CssGenerator.GetCss(themeName);
        }

        public ThemeCss GetMobileTheme(string themeName)
        {
            return CssGenerator.GetMobileCss(themeName);
        }

        /// <summary>
        /// The contents of a document the theme refers to (an image), by document id.
        /// </summary>
        public byte[] GetDocumentData(string id)
        {
            DocumentType document = new ORM<DocumentType>().Fetch(id);
            // Null when the document, its data or its file data is missing.
            return document?.Data?.GetFileData()?.Contents;
        }

        public string GetSplashScreenSource(string themeName)
        {
            return SplashScreenSourceGenerator.GetSplashScreenSource(themeName);
        }

        public string GetThemeTimestamp(string themeName)
        {
            // Read with a system user context, since no caller context is passed in; the timestamp
            // is null when no theme has the name.
            ThemeData themeData = GetThemeDataByName(new SystemUserContext(), themeName);
            return themeData?.Timestamp.ToString();
        }

        /// <summary>
        /// Writes the given css as &lt;themeName&gt;.css in the style folder; with generateDefault
        /// the theme's default style sheet is written beside it as &lt;themeName&gt;.default.css.
        /// </summary>
        public void GenerateCssFromTheme(string themeName, string themeCssData, bool generateDefault)
        {
            // The given css is written first; the default sheet is then generated from the stored
            // theme by CssGenerator.
            WriteCssFile(themeName + ".css", themeCssData);
            if (generateDefault)
            {
                WriteCssFile(themeName + ".default.css", CssGenerator.GetCss(themeName).Css);
            }
        }

        public void WriteThemeData(AbstractUserContext userContext, ThemeCssData[] themeCssDatas)
        {
            // A null array writes nothing.
            if (themeCssDatas == null)
            {
                return;
            }
            foreach (ThemeCssData themeCssData in themeCssDatas)
            {
                // Each entry is written under its own theme name; a name that fails the folder
                // check throws and stops the loop, leaving earlier files written.
                WriteCssFile(themeCssData.ThemeName + ".css", themeCssData.Css);
            }
        }

        public void GenerateThemeCssForMobile(string pathToWrite, string themeName)
        {
            // The mobile css is written to the caller's path as given, replacing any file already
            // there.
            File.WriteAllText(pathToWrite, CssGenerator.GetMobileCss(themeName).Css);
        }

        /// <summary>
        /// The file name is checked to stay inside the style folder, since theme names come from
        /// callers.
        /// </summary>
        private static void WriteCssFile(string fileName, string css)
        {
            string styleFolder = Path.GetFullPath(StyleFileDirectory);
            string path = Path.GetFullPath(Path.Combine(styleFolder, fileName));
            // With a style folder of "/app/styles", the name "../x.css" resolves to "/app/x.css"
            // and throws. The separator appended after trimming also rejects a sibling folder such
            // as "/app/styles2".
            if (!path.StartsWith(styleFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
            {
                throw new ArgumentException("Invalid theme name.");
            }
            // The folder is created on first use, so writing works before any style sheet exists.
            if (!Directory.Exists(styleFolder))
            {
                Directory.CreateDirectory(styleFolder);
            }
            // Any existing file is overwritten; null css produces an empty file.
            File.WriteAllText(path, css ?? string.Empty);
            log.Debug("wrote theme css {0}", path);
        }

        #endregion

        #region Theme Variables

        public ThemeVariableNode[] GetStudioThemeVariables(AbstractUserContext userContext)
        {
            return ThemeEditHelper.LoadStudioThemeVariableList().ToArray();
        }

        public ThemeVariableNode[] GetUserPortalThemeVariables(AbstractUserContext userContext)
        {
            return ThemeEditHelper.LoadUserPortalThemeVariableList().ToArray();
        }

        public ThemeVariableNode[] GetMobileThemeVariables(AbstractUserContext userContext)
        {
            return ThemeEditHelper.LoadMobileThemeVariableList().ToArray();
        }

        /// <summary>
        /// An empty path and an empty search are passed through when the caller gives none.
        /// </summary>
        public ThemeTreeCategory GetStudioTreeCategory(AbstractUserContext userContext, string path = "", string search = "")
        {
            return ThemeEditHelper.GetStudioThemeTreeCategory(path, search);
        }

        public ThemeTreeCategory GetUserPortalTreeCategory(AbstractUserContext userContext, string path = "", string search = "")
        {
            return ThemeEditHelper.GetUserPortalThemeTreeCategory(path, search);
        }

        public ThemeTreeCategory GetMobileTreeCategory(AbstractUserContext userContext, string path = "", string search = "")
        {
            return ThemeEditHelper.GetMobileThemeTreeCategory(path, search);
        }

        public void SetStudioTheme(AbstractUserContext userContext, ThemeVariableNode[] variables)
        {
            // Wrapped so the less file watcher skips the compile that this edit's file changes
            // would start.
            CompileManually(() => ThemeEditHelper.SetStudioTheme(variables));
        }

        public void SetUserPortalTheme(AbstractUserContext userContext, ThemeVariableNode[] variables)
        {
            CompileManually(() => ThemeEditHelper.SetUserPortalTheme(variables));
        }

        public void SetMobileTheme(AbstractUserContext userContext, ThemeVariableNode[] variables)
        {
            CompileManually(() => ThemeEditHelper.SetMobileTheme(variables));
        }

        private static void CompileManually(Action writeAndCompile)
        {
            // The flag is static, so it is seen by every instance and by the watcher.
            CompilingLessManually = true;
            try
            {
                writeAndCompile();
            }
            finally
            {
                // Reset in finally, so a failed write or compile does not leave the watcher
                // skipping compiles.
                CompilingLessManually = false;
            }
        }

        #endregion
    }
}
