using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
    /// <summary>
    /// The generated CSS of one theme, as written to the style files by WriteThemeData.
    /// </summary>
    [DataContract]
    public class ThemeCssData
    {
        [DataMember]
        public string ThemeName { get; set; }

        [DataMember]
        public string Css { get; set; }
    }
}
