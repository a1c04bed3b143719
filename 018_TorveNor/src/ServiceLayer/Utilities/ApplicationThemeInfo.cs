/*
 * This is a plain holder for a theme's name, timestamp and file name strings.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public class ApplicationThemeInfo
    {
        public string Name { get; set; }
        public string Timestamp { get; set; }
        public string FileName { get; set; }
    }
}
