/*
 * Plain property holders with no logic: a Theme has a name, a path, a default flag and a list of
 * Fragments, and each Fragment records its type, path, name, a DependsOn name and a
 * theme-definition flag.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace TorveNor.ServiceLayer.Services.Theme
{
    public class Fragment
    {
        public FragmentType Type { get; set; }
        public String Path { get; set; }
        public string Name { get; set; }
        public String DependsOn { get; set; }
        public bool UseInThemeDefinition { get; set; }
    }

    public class Theme
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDefault { get; set; }
        public List<Fragment> Fragments { get; set; }
    }
}
