/*
 * Image source kinds; RawData is 0 and shown as "File", and Url is shown as "URL".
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
