/*
 * Holds an entity ID, type name, theme file path and an actions flag.
 */
using System;

namespace JalroTia.Models
{
    public class DescriptionAndAction
    {
        public DescriptionAndAction()
        {
            // Each instance gets a fresh GUID string as its Id.
            Id = Guid.NewGuid().ToString();
        }
        public string Id { get; set; }
        public string ThemeFilePath { get; set; }
        public string ActionEntityID { get; set; }
        public string EntityTypeName { get; set; }

        public bool ShowActions { get; set; }
    }
}
