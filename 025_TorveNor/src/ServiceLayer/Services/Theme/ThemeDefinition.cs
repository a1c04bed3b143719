/*
 * Defines theme data. ThemeColor is a serializable named color that keeps its original value next
 * to the current one. Theme and Fragment carry no serialization attributes and describe a theme's
 * path and its list of fragments.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [Writable]
    [DataContract]
    public class ThemeColor
    {
        [WritableValue]
        [DataMember]
        public string Name { get; set; }
        [WritableValue]
        [DataMember]
        public string Color { get; set; }
        [WritableValue]
        [DataMember]
        public string OriginalColor { get; set; }
    }

    public class Fragment
    {
        public FragmentType Type { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string DependsOn { get; set; }
        public bool UseInThemeDefinition { get; set; }
    }

    public class Theme
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Stays null unless a caller assigns it, because a new Theme creates no list.
        /// </summary>
        public List<Fragment> Fragments { get; set; }
    }
}
