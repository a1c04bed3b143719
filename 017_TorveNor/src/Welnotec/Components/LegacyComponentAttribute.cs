using System;
using TorveNor.Design.Form;

namespace Welnotec.Components
{
    /// <summary>
    /// Toolbox entry of a component from the older component libraries: the library and component
    /// names, the preferred tab, the normal and greyed icons, the assemblies it came from, its key
    /// and the description the designer shows for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class LegacyComponentAttribute : Attribute
    {
        public LegacyComponentAttribute(string library, string name, PreferredTab preferredTab, string image, string greyImage, bool isContainer,
            string assemblies, bool showInToolbox, string key, bool isHidden, string description, bool isPublic)
        {
            Library = library;
            Name = name;
            PreferredTab = preferredTab;
            Image = image;
            GreyImage = greyImage;
            IsContainer = isContainer;
            Assemblies = assemblies;
            ShowInToolbox = showInToolbox;
            Key = key;
            IsHidden = isHidden;
            Description = description;
            IsPublic = isPublic;
        }

        public string Library { get; }
        public string Name { get; }
        public PreferredTab PreferredTab { get; }
        public string Image { get; }
        public string GreyImage { get; }
        public bool IsContainer { get; }
        public string Assemblies { get; }
        public bool ShowInToolbox { get; }
        public string Key { get; }
        public bool IsHidden { get; }
        public string Description { get; }
        public bool IsPublic { get; }
    }
}
