/*
 * Image source kinds; RawData displays as File and Url as URL through their Descriptions.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Image
{
    public enum ImageInfoType
    {
        [Description("File")]
        RawData,
        [Description("URL")]
        Url,
        [Description("Stored Image")]
        StoredImage,
        [Description("Document")]
        Document
    }
}
