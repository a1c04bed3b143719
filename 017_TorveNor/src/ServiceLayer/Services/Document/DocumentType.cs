using System;
using System.Runtime.Serialization;
using Microsoft.AspNetCore.StaticFiles;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// A kind of document, by file extension (lower case, without the dot), and whether the
    /// portal opens it in its own viewer.
    /// </summary>
    [DataContract]
    [ORMEntity]
    public class DocumentType : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string extension;

        [ORMField]
        private bool openInInternalViewer;

        public DocumentType()
        {
        }

        public DocumentType(string extension, bool openInInternalViewer)
        {
            this.extension = extension;
            this.openInInternalViewer = openInInternalViewer;
        }

        [DataMember]
        public string Extension
        {
            get { return extension; }
            set { extension = value; }
        }

        [DataMember]
        public bool OpenInInternalViewer
        {
            get { return openInInternalViewer; }
            set { openInInternalViewer = value; }
        }

        /// <summary>
        /// The MIME type of a file extension (without the dot), from the table the server's static
        /// files use; null for an unknown extension.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            string mimeType;
            return new FileExtensionContentTypeProvider().TryGetContentType("." + extension, out mimeType) ? mimeType : null;
        }
    }
}
