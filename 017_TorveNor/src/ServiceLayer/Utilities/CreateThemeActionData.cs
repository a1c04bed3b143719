/*
 * Input form for creating a theme from an uploaded file: a theme name and a file, grouped under
 * "Theme Data" with the name first.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Utilities.Extenders;
using TorveNor.Utilities.validation.Rules;
using System.IO;
using System.Runtime.Serialization.Json;

namespace TorveNor.ServiceLayer.Utilities
{
    public class CreateThemeActionData
    {
        [EmptyStringRule]
        [PropertyClassification(new string[] { "Theme Data" }, 0)]
        public string ThemeName { get; set; }

        /// <summary>
        /// ThemesFolderBehavior deserializes File.Contents with DataContractSerializer as
        /// ThemeData, so the upload must hold a data-contract serialized theme.
        /// </summary>
        [NullRule]
        [PropertyClassification(new string[] { "Theme Data" }, 1)]
        public FileData File { get; set; }
    }
}
