/*
 * Serializable record pairing a file name, written as an XML attribute, with a string array of
 * what it depends on.
 */
using System;
using System.Xml.Serialization;

namespace RenroNix
{
    [Serializable]
    public class FileDependency
    {
        [XmlAttribute]
        public string FileName { get; set; }

        public string[] DependsOn { get; set; }
    }
}
