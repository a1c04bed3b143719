/*
 * Describes one toolbox entry as a data contract: a label, a dot-separated Path, either a
 * ClassName or raw Data bytes, a registration id, favorite flags, two images and instance info.
 * The constructors chain to the parameterless one, and Category is derived from Path unless it has
 * been set explicitly.
 */
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Form
{
    [DataContract()]
    public sealed class FormToolboxInformation
    {
        [DataMember()]
        public string Label { get; set; }
        [DataMember()]
        public string ClassName { get; set; }
        [DataMember()]
        public byte[] Data { get; set; }
        [DataMember()]
        public string RegistrationId { get; set; }
        [DataMember()]
        public string Path { get; set; }
        [DataMember()]
        public DataPair[] ConfigurationData { get; set; }
        [DataMember()]
        public bool CanBeFavorite { get; set; }
        [DataMember()]
        public bool IsFavorite { get; set; }
        [DataMember()]
        public FavoriteType FavoriteType { get; set; } = FavoriteType.None;
        [DataMember()]
        public ImageInfo Image { get; set; }
        [DataMember()]
        public ImageInfo HoveredImage { get; set; }
        [DataMember()]
        public FormComponentInstanceInfo InstanceInfo { get; set; } = FormComponentInstanceInfo.Default;

        /// <summary>
        /// Backs an explicit Category; it has no DataMember attribute, so a data-contract copy
        /// carries only Path and rebuilds categories from it.
        /// </summary>
        private string[] category;

        public string[] Category
        {
            get
            {
                // An assigned array wins even if it is empty; otherwise Path "Inputs.Text" yields
                // {"Inputs", "Text"}, and a null or empty Path yields an empty array, built anew
                // on each read.
                if (category != null) return category;
                if (!string.IsNullOrEmpty(Path))
                {
                    return Path.Split('.');
                }
                return new string[] { };
            }
            set
            {
                category = value;
            }
        }

        public FormToolboxInformation()
        {
            CanBeFavorite = IsFavorite = false;
        }

        public FormToolboxInformation(string label, string path, string className, string registrationId)
            : this()
        {
            this.Label = label;
            this.Path = path;
            this.ClassName = className;
            this.Data = null;
            this.RegistrationId = registrationId;
        }

        public FormToolboxInformation(string label, string path, byte[] data, string registrationId)
            : this()
        {
            Label = label;
            Path = path;
            // Data entries get an empty ClassName, while the class-name constructor leaves Data
            // null, so each entry uses one of the two.
            ClassName = string.Empty;
            this.Data = data;
            this.RegistrationId = registrationId;
        }

        public FormToolboxInformation(string label, string path, string className, string registrationId,
            ImageInfo image, ImageInfo hoveredImage)
            : this(label, path, className, registrationId)
        {
            this.Image = image;
            this.HoveredImage = hoveredImage;
        }
    }
}
