/*
 * Holds a serializable summary of a repository module, filled either from a RepositoryModule's
 * extension data plus its folder, tags and flow definitions, or from a bare Folder and its
 * look-and-feel. Equality compares a chosen subset of the text fields, the tag and project arrays
 * and the thumbnail's string form. The hash uses only the name, store id and root folder, all of
 * which Equals also checks. Properties that neither constructor sets keep their defaults until a
 * caller assigns them.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Image;

namespace Decisions.DesignerRepository
{
    [DataContract]
    [Writable]
    public class ModuleDetails : IEquatable<ModuleDetails>
    {
        /// <summary>
        /// Leaves every property at its default: null references, false flags and a zero count.
        /// </summary>
        public ModuleDetails() { }
        /// <summary>
        /// Copies the module's own fields, then takes creation data from its folder and tags from
        /// the tagging service, keyed by the module's entity id and the Folder type name. Type and
        /// flow-parameter lists come from RootFolderId. StoreId, ResourcesCount,
        /// ModuleInfoItemSummary and Installed are not set here.
        /// </summary>
        public ModuleDetails(RepositoryModule module)
        {
            ModuleName = module.ModuleName;
            DescriptionURL = module.DescriptionURL;
            Folder folder = module.GetEntity<Folder>();
            // With no folder found, CreatedBy becomes an empty string and CreatedOn stays null
            // instead of throwing.
            CreatedBy = folder?.CreatedBy ?? "";
            CreatedOn = folder?.CreatedOnDate ?? default(DateTime?);
            RequiredProjects = module.ProjectDependencies;
            Description = module.ModuleDescription;
            ForceCopy = module.ForceCopy;
            RootFolderId = module.RootFolderId;
            Category = module.Category;
            ApplicationState = module.ApplicationState;
            Thumbnail = module.ProjectImage;
            AppSupportedOnVersion = module.AppSupportedOnVersion;
            DisclaimerText = module.DisclaimerText;
            Image = module.Image;
            Color = module.Color;
            Tags = TaggingService.GetTagsForEntity(module.EntityId, typeof (Folder).FullName);
            ShortName = module.ShortName;
            // RootFolderId is assigned above, so this check sees the module's value. A null or
            // empty id gives empty arrays here and for FlowParameters without calling either
            // lookup.
            Types = string.IsNullOrEmpty(RootFolderId) ? new string[0]  : FlowUtilitiesCore.GetAllDefinedTypes(RootFolderId);
            FlowParameters = string.IsNullOrEmpty(RootFolderId) ? new DefinedData[0] : Flow.GetFlowParametersForFolder(RootFolderId);
            VideoLink = module.VideoLink;
            PreviewImageURL = module.PreviewImagesUrl;
        }
        /// <summary>
        /// Builds a lighter summary from a folder: ModuleName takes the folder's id, while the
        /// folder's entity name goes to ShortName.
        /// </summary>
        public ModuleDetails(Folder folder)
        {
            ModuleName = folder.FolderID;
            ShortName = folder.EntityName;
            Description = folder.EntityDescription;
            LookAndFeel lookAndFeel = LookAndFeelHelper.GetForFolder(folder.FolderID);
            // Without a look-and-feel record, Color, Thumbnail and Image stay null.
            if(lookAndFeel != null)
            {
                Color = lookAndFeel.Color;
                Thumbnail = lookAndFeel.Thumbnail;
                Image = lookAndFeel.Icon;
            }
        }
        [WritableValue]
        [DataMember]
        public string ModuleName { get; set; }
        [WritableValue]
        [DataMember]
        public string ShortName { get; set; }
        [WritableValue]
        [DataMember]
        public string CreatedBy { get; set; }
        [WritableValue]
        [DataMember]
        public DateTime? CreatedOn { get; set; }
        [WritableValue]
        [DataMember]
        public string DescriptionURL { get; set; }
        [WritableValue]
        [DataMember]
        public string Description { get; set; }
        [WritableValue]
        [DataMember]
        public string[] RequiredProjects { get; set; }
        [WritableValue]
        [DataMember]
        public bool ForceCopy { get; set; }
        [WritableValue]
        [DataMember]
        public string RootFolderId { get; set; }
        [WritableValue]
        [DataMember]
        public int ResourcesCount { get; set; }
        [WritableValue]
        [DataMember]
        public bool Category { get; set; }
        [WritableValue]
        [DataMember]
        public string[] Tags { get; set; }
        [WritableValue]
        [DataMember]
        public string Color { get; set; }
        [WritableValue]
        [DataMember]
        public ImageInfo Thumbnail { get; set; }
        [WritableValue]
        [DataMember]
        public string AppSupportedOnVersion { get; set; }
        [WritableValue]
        [DataMember]
        public string DisclaimerText { get; set; }
        [WritableValue]
        [DataMember]
        public ImageInfo Image { get; set; }
        [WritableValue]
        [DataMember]
        public string StoreId { get; set; }
        [WritableValue]
        [DataMember]
        public ApplicationState ApplicationState { get; set; }
        [WritableValue]
        [DataMember]
        public string VideoLink { get; set; }
        [WritableValue]
        [DataMember]
        public string[] PreviewImageURL { get; set; }

        /// <summary>
        /// These three carry DataMember but not WritableValue, unlike the properties above.
        /// </summary>
        [DataMember]
        public string[] Types { get; set; }
        [DataMember]
        public DefinedData[] FlowParameters { get; set; }
        [DataMember]
        public ModuleInfoItemSummary ModuleInfoItemSummary { get; set; }

        [WritableValue]
        [DataMember]
        public bool Installed { get; set; }
        /// <summary>
        /// Any object that is not a ModuleDetails, or null, casts to null and so compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ModuleDetails);
        }
        public override int GetHashCode()
        {
            // The hash comes from the name, store id and root folder, which Equals also compares, so
            // two equal summaries produce the same hash in hashed collections.
            unchecked
            {
                // Null parts count as 0. With all three null the hash is 0*31+0, then 0*31+0,
                // giving 0. The unchecked block lets the multiplication wrap instead of throwing
                // on overflow.
                int hash = ModuleName?.GetHashCode() ?? 0;
                hash = hash * 31 + (StoreId?.GetHashCode() ?? 0);
                hash = hash * 31 + (RootFolderId?.GetHashCode() ?? 0);
                return hash;
            }
        }

        /// <summary>
        /// Equality ignores CreatedBy, CreatedOn, ShortName, ForceCopy, Category, Image, Installed
        /// and every other property not listed. Thumbnails match when both are null or when their
        /// ToString results are equal.
        /// </summary>
        public bool Equals(ModuleDetails other)
        {
            if(other == null)
            {
                return false;
            }
            return string.Equals(ModuleName, other.ModuleName)
                && string.Equals(StoreId, other.StoreId)
                && string.Equals(Description, other.Description)
                && string.Equals(DescriptionURL, other.DescriptionURL)
                && string.Equals(Color, other.Color)
                && string.Equals(RootFolderId, other.RootFolderId)
                && ArrayUtilities.AreArraysEqual(Tags, other.Tags, false)
                && ArrayUtilities.AreArraysEqual(RequiredProjects, other.RequiredProjects, false)
                && (
                    (Thumbnail == null && other.Thumbnail == null) ||
                    (Thumbnail != null && other.Thumbnail != null && string.Equals(Thumbnail.ToString(), other.Thumbnail.ToString()))
                    );
        }
    }
}
