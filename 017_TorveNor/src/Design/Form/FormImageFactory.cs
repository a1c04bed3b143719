/*
 * Builds the toolbox entries offered for one shared image, so it can be placed on a form in three
 * ways: as an image button, a plain image, or an image button that opens a URL. Each entry pairs
 * an assembly-qualified component type name with the icon data looked up for that type. Each entry
 * also carries the same image id as configuration data, and all sit in a folder path built from
 * the image's node names.
 */
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Form
{
    public sealed class FormImageFactory : BaseImageFactory
    {
        /// <summary>
        /// Passes the base class the fixed label of the shared images folder.
        /// </summary>
        public FormImageFactory() : base("SHARED IMAGES FOLDER")
        {
        }

        /// <summary>
        /// Called per image by the base factory; currentFolderId is not used here.
        /// </summary>
        protected override FormToolboxInformation[] CreateImageLinks(string imageId, string[] nodes, string currentFolderId)
        {
            // Holds the single "imageId" pair that tells each created component which image to
            // show.
            List<DataPair> data = new List<DataPair>();
            data.Add(new DataPair("imageId", imageId));

            // Joins the node names with dots, e.g. ["Logos","Dark"] becomes "Logos.Dark"; a null
            // array gives an empty folder.
            string folder = string.Join(".",nodes ?? new string[0]);

            // These strings are assembly-qualified type names, so each names the exact component
            // class the toolbox entry will create.
            String imageButtonPath = "Silverdark.Components.SilverImageButton, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            String imagePath = "Silverdark.Components.SilverImage, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            String imageButtonOpenUrlPath = "Silverdark.Components.OpenURLComponents.SilverImageButtonOpenURL, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

            // Each lookup returns a tuple whose two items fill the last two constructor arguments
            // of the matching entry below.
            var imageData = FormToolboxImageInfo.GetFormControlImageInfo(imageButtonPath);
            var imageData2 = FormToolboxImageInfo.GetFormControlImageInfo(imagePath);
            var imageData3 = FormToolboxImageInfo.GetFormControlImageInfo(imageButtonOpenUrlPath);

            return new FormToolboxInformation[] {
                new FormToolboxInformation(
                        "As Image Button",
                        folder,
                        imageButtonPath,
                        string.Empty,
                        imageData.Item1,
                        imageData.Item2)
                {
                    // ToArray makes a new array for each entry, so no two entries share the same
                    // array instance.
                    ConfigurationData = data.ToArray()
                },
                new FormToolboxInformation(
                        "As Image",
                        folder,
                        imagePath,
                        string.Empty,
                        imageData2.Item1,
                        imageData2.Item2)
                {
                    ConfigurationData = data.ToArray()
                },
                 new FormToolboxInformation(
                        "As Open URL Image Button",
                        folder,
                        imageButtonOpenUrlPath,
                        string.Empty,
                        imageData3.Item1,
                        imageData3.Item2)
                {
                    ConfigurationData = data.ToArray()
                },
            };
        }
    }
}
