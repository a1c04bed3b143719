/*
 * Defines a WCF contract for themes, plus the theme enums. Themes are addressed by name or id.
 * Calls read and save ThemeData, set and test the default theme, list names and ids, return CSS,
 * document bytes, splash source and timestamp, and generate CSS. They also read or set theme
 * variables and variable trees for studio, user portal and mobile. The calls from GetThemeCss
 * through GenerateCssFromTheme, and GenerateThemeCssForMobile, take no user context.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using TorveNor.Utilities;
using System.Drawing;
using TorveNor.ServiceLayer.Services.Theme.ThemeEdit;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [ServiceContract]
	public interface IThemeService
	{
        [OperationContract]
        ThemeData GetThemeDataByName(AbstractUserContext userContext,string themeName);

        [OperationContract]
        string GetThemeIdByName(AbstractUserContext userContext,string themeName);

        [OperationContract]
        bool ThemeExists(AbstractUserContext userContext, string themeName);

        [OperationContract]
        ThemeData GetThemeDataById(AbstractUserContext userContext, string themeId);

        [OperationContract]
        string GetThemeNameById(AbstractUserContext userContext,string themeId);

        [OperationContract]
        string GetDefaultThemeID(AbstractUserContext userContext);

        [OperationContract]
        void SetDefaultTheme(AbstractUserContext userContext, string themeID);

        [OperationContract]
        bool IsThemeDefault(AbstractUserContext userContext, string themeId);

        [OperationContract]
        void CreateTheme(AbstractUserContext userContext, string themeName, ThemeData themeData, string folderId);

        [OperationContract]
        void SaveThemeData(AbstractUserContext userContext, ThemeData theme, string themeId);

        [OperationContract]
        string[] GetThemeNames(AbstractUserContext userContext);

        [OperationContract]
        ThemeNameAndId[] GetThemeNameAndIds(AbstractUserContext userContext);

        [OperationContract]
        ThemeCss GetThemeCss(string themeName);
        
        /// <summary>
        /// Unlike the other reads here, this takes a bare id and returns raw bytes.
        /// </summary>
        [OperationContract]
        byte[] GetDocumentData(string id);

        [OperationContract]
        string GetSplashScreenSource(string themeName);

        [OperationContract]
        string GetThemeTimestamp(string themeName);

        [OperationContract]
        ThemeCss GetMobileTheme(string themeName);

        [OperationContract]
        void GenerateCssFromTheme(string themeName, string themeCssData, bool generateDefault);

        [OperationContract]
        void WriteThemeData(AbstractUserContext userContext, ThemeCssData[] themeCssDatas);

        [OperationContract]
        void GenerateThemeCssForMobile(string pathToWrite,string themeName);

        /// <summary>
        /// Studio, user portal and mobile each have a matching trio: Get…ThemeVariables,
        /// Get…TreeCategory and Set…Theme, built on ThemeVariableNode arrays or a
        /// ThemeTreeCategory.
        /// </summary>
        [OperationContract]
        ThemeVariableNode[] GetStudioThemeVariables(AbstractUserContext userContext);
        [OperationContract]
        ThemeVariableNode[] GetUserPortalThemeVariables(AbstractUserContext userContext);
        [OperationContract]
        ThemeVariableNode[] GetMobileThemeVariables(AbstractUserContext userContext);

        /// <summary>
        /// path and search default to empty strings for C# callers that omit them, and the three
        /// tree operations share this signature.
        /// </summary>
        [OperationContract]
        ThemeTreeCategory GetStudioTreeCategory(AbstractUserContext userContext, string path = "", string search = "");
        [OperationContract]
        ThemeTreeCategory GetUserPortalTreeCategory(AbstractUserContext userContext, string path = "", string search = "");
        [OperationContract]
        ThemeTreeCategory GetMobileTreeCategory(AbstractUserContext userContext, string path = "", string search = "");

        [OperationContract]
        void SetStudioTheme(AbstractUserContext userContext, ThemeVariableNode[] variables);
        [OperationContract]
        void SetUserPortalTheme(AbstractUserContext userContext, ThemeVariableNode[] variables);
        [OperationContract]
        void SetMobileTheme(AbstractUserContext userContext, ThemeVariableNode[] variables);


    }



    /// <summary>
    /// Values are 0 to 2 in declaration order, so Yes is the default.
    /// </summary>
    public enum ThemeDefaultAction
    {
        Yes, No, SaveUserPreference
    }

    /// <summary>
    /// SolidColor is 0 and the default; members are numbered in declaration order, so appending
    /// keeps existing numbers while inserting shifts them.
    /// </summary>
    public enum ThemeGradientType
    {
        SolidColor, LinearGradient, RadialGradient, Key, LinearHorizontal, LinearDiagonalTopLeftToBottomRight
    }

    /// <summary>
    /// Numbered in declaration order, from Colors (0) to SlateDefaults (10).
    /// </summary>
    public enum FragmentType
    {
        Colors, Icons, Gradients, Fonts, Shapes, Brushes, Images, Defaults, DesktopDefaults, MobileDefaults, SlateDefaults
    }

    /// <summary>
    /// Runs from Color (0), the default, to Text (4).
    /// </summary>
    public enum ThemeVariableType
    {
        Color, Size, Number, Icon, Text
    }
}
