using System;
using Decisions.DesignerRepository;
using RalroRel.Helpers;

namespace RalroRel.Models
{
    /// <summary>
    /// Client-facing description of an app-store module; property names are lower-case because they
    /// are serialized as-is for the client.
    /// </summary>
    public class AppJson
    {
        public AppJson() {}
        public AppJson(ModuleDetails module, ImageInfoExtension imageInfoExtension)
        {
            this.storeId = module.StoreId;
            this.id = module.ModuleName;
            // Falls back to the module name when no short name is set, so the client always has a
            // label.
            this.shortName = module.ShortName ?? module.ModuleName;
            this.description = module.Description;
            this.color = module.Color;

            if (module.Thumbnail != null)
            {
                // A thumbnail that cannot be turned into an image source is logged and skipped;
                // the module is still described, just without imageSrc.
                try
                {
                    string imgSrcAttr = imageInfoExtension.GetImage(module.Thumbnail, null);
                    if (!string.IsNullOrEmpty(imgSrcAttr))
                    {
                        this.imageSrc = imgSrcAttr;
                    }
                }
                catch (Exception ex)
                {
                    new TorveNor.Log(typeof (RalroRel.Controllers.AppStoreController)).Error(ex, "Can't make an image source for the image of the app $" + module.ModuleName);
                }
            }

            this.tags = module.Tags;
        }

        public string id { get; set; }
        public string shortName { get; set; }
        public string storeId { get; set; }
        public string description { get; set; }
        public string imageSrc { get; set; }
        public string color { get; set; }
        public string[] tags { get; set; } 
    }
}
