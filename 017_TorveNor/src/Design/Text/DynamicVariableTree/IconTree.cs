/*
 * Offers stored SVG images as insertable variables in the HTML merge's dynamic variable tree. The
 * tree has a single root category whose path is the prefix "SHARED IMAGES FOLDER".
 * GetSubCategories lists the folders under a path, and GetVariableNames lists the SVG images in a
 * folder, using each image id as the node path. Every lookup acts only on paths that begin with
 * that prefix and returns null for any other path. For an image, GetData returns the raw SVG
 * markup, while GetDesignText wraps that markup in a span sized from the SVG's own attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System.Xml;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Text.DynamicVariableTree
{
    internal class IconTree : IVariableTreeProvider
    {
        /// <summary>
        /// Fallback width and height in pixels. A size parsed from the SVG is used only if it is
        /// below the upper limit.
        /// </summary>
        private const int DEFAULT_SVG_IMAGE_SIZE = 100;
        private const int MAX_SVG_IMAGE_SIZE = 1100;

        public bool Applies(DataDescription[] data, MergeDataType type)
        {
            // Only HTML merges get this provider.
            if (type == MergeDataType.Html)
                return true;
            return false;
        }

        public object GetData(string path, DataPair[] data)
        {
            if (path.StartsWith("SHARED IMAGES FOLDER"))
            {
                return ImageService.Instance.GetStoredSvgImageById(UserContextHolder.GetCurrent(), path);
            }
            return null;
        }

        /// <summary>
        /// Starts from 100 by 100. Width counts only if it parses and is under 1100, and height is
        /// tried only after width succeeds. If either fails, the viewBox's third and fourth
        /// space-separated values are tried instead. Example: width="50" with no height and no
        /// viewBox gives 50 by 100; width="2000" with viewBox="0 0 48 32" gives 48 by 32. A viewBox
        /// with fewer than four parts throws inside the try, and the exception is swallowed,
        /// keeping whatever sizes were already set.
        /// </summary>
        private ImageParams GetSizeFromSVG(string svgData)
        {
            int resultWidth = DEFAULT_SVG_IMAGE_SIZE;
            int resultHeight = DEFAULT_SVG_IMAGE_SIZE;
            
            XmlDocument doc = new XmlDocument();
            // With no resolver set, no external resources referenced by the document are fetched
            // during loading.
            doc.XmlResolver = null;
            doc.LoadXml(svgData);
            XmlNodeList nodeImage = doc.GetElementsByTagName("svg");
            if (nodeImage.Count > 0)
            {
                XmlNode svgNode = nodeImage.Item(0);
                string height = (svgNode.Attributes["height"] != null) ? svgNode.Attributes["height"].Value : string.Empty;
                string width = (svgNode.Attributes["width"] != null) ? svgNode.Attributes["width"].Value : string.Empty;
                string viewBox = (svgNode.Attributes["viewBox"] != null) ? svgNode.Attributes["viewBox"].Value : string.Empty;

                try
                {
                    float result = 0;
                    bool properSizeFound = false;
                    // Before parsing, decimal points are replaced by commas and "px" is removed,
                    // so "24px" parses as 24.
                    if (float.TryParse(width.Replace('.', ',').Replace("px", ""), out result) && result < MAX_SVG_IMAGE_SIZE)
                    {
                        resultWidth = (int)Math.Round(result);
                        properSizeFound = true;
                    }
                    if (properSizeFound && float.TryParse(height.Replace('.', ',').Replace("px", ""), out result) && result < MAX_SVG_IMAGE_SIZE)
                        resultHeight = (int)Math.Round(result);
                    else
                        properSizeFound = false;

                    if (!string.IsNullOrEmpty(viewBox) && !properSizeFound)
                    {
                        if (float.TryParse(viewBox.Replace('.', ',').Replace("px", "").Split(' ')[2], out result) && result < MAX_SVG_IMAGE_SIZE)
                             resultWidth = (int)Math.Round(result);

                        if (float.TryParse(viewBox.Replace('.', ',').Replace("px", "").Split(' ')[3], out result) && result < MAX_SVG_IMAGE_SIZE)
                            resultHeight = (int)Math.Round(result);
                    }
                }
                catch { }
            }

            return new ImageParams(string.Empty, resultWidth, resultHeight, null);
        }

        public string GetDesignText(string path)
        {
            if (path.StartsWith("SHARED IMAGES FOLDER"))
            {
                string svgImage = ImageService.Instance.GetStoredSvgImageById(UserContextHolder.GetCurrent(), path);
                ImageParams newSize = GetSizeFromSVG(svgImage);

                // The SVG markup itself becomes the span's content. Note the argument order: {2}
                // is the markup and {3} puts the image path into data-dpath.
                return string.Format("<span class=\"me_field_designtext me_field_designtext_resizable\" style=\"width: {0}px; height: {1}px; display: inline-block;\" data-dpath=\"{3}\">{2}</span>",
                    newSize.width, newSize.height, svgImage, path);
            }

            return null;
        }

        public DynamicTreeNode[] GetRootCategories()
        {
            return new DynamicTreeNode[] {
                new DynamicTreeNode() {
                     Name = "Icons",
                     Path = "SHARED IMAGES FOLDER"
                }
            };
        }

        public DynamicTreeNode[] GetSubCategories(string parentCategoryPath)
        {
            if (parentCategoryPath.StartsWith("SHARED IMAGES FOLDER"))
            {
                // Folder ids become the child paths, so deeper calls resolve only if those ids
                // also start with the prefix. An empty folder list falls through to null rather
                // than an empty array.
                FolderForTree[] subFolders = FolderService.Instance.GetSubFoldersForTree(UserContextHolder.GetCurrent(), parentCategoryPath);
                if (subFolders.Length > 0)
                {
                    return subFolders
                        .Select(x =>
                        {
                            return new DynamicTreeNode()
                            {
                                Name = x.FolderName,
                                Path = x.FolderID
                            };
                        })
                        .ToArray();
                }
            }
             
            return null;
        }

        public DynamicTreeNode[] GetVariableNames(string categoryPath)
        {
            if (categoryPath.StartsWith("SHARED IMAGES FOLDER"))
            {
                ImageDocument[] images = ImageService.Instance.GetStoredImages(UserContextHolder.GetCurrent(), categoryPath);
                if (images.Length > 0)
                {
                    List<DynamicTreeNode> nodes = new List<DynamicTreeNode>();
                    foreach (ImageDocument image in images)
                    {
                        // Only names ending in ".svg", case-sensitive, are listed. So a folder
                        // holding only other images gives an empty array, while a folder with no
                        // images at all gives null.
                        if (image.Name.EndsWith(".svg"))
                        {
                            DynamicTreeNode node = new DynamicTreeNode();
                            node.Name = image.Name.Substring(0, image.Name.Length - 4); // Truncate .svg extension;
                            node.Path = image.ImageId;
                            node.HasDesignText = true;
                            nodes.Add(node);
                        }
                    }

                    return nodes.ToArray();
                }
            }

            return null;
        }
    }
}
