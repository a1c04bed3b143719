/*
 * Defines database entities for stored documents, which keep their content either as bytes inside
 * the row (DocumentDBStorage) or as a path to a file under the configured base directory
 * (DocumentFileStorage). Both expose the name, content and size through the abstract GetFileData
 * and GetFileInfo pair. Callers can therefore read a document without knowing where its bytes
 * live. Both kinds share the primary key declared on the abstract base.
 */
using System;
using System.IO;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// This class represents the document data.  It is an abstract class that is fleshed out in it's subclasses.
    /// </summary>
    [ORMEntity]
    [Writable]
    public abstract class AbstractDocumentStorage : BaseORMEntity
    {
        /// <summary>
        /// Declared once on the base, so rows of both storage kinds are identified by this same key
        /// field.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string documentStorageID;

        public string DocumentStorageID
        {
            get { return documentStorageID; }
            set { documentStorageID = value; }
        }

        /// <summary>
        /// The database variant builds this from fields already in memory, while the file variant
        /// reads the disk on every call.
        /// </summary>
        public abstract FileData GetFileData();
        public abstract FileInfoData GetFileInfo();
    }

    /// <summary>
    /// This class provides a wrapper around the document data that will be stored in the entity system.
    /// </summary>
    [ObjectSizeSampling(SamplingAllowed = false)]
    [ORMEntity(ORMCachePolicy.DoNotCache, ORMCacheUpdatePolicy.DoNotCache)]
    [Writable]
    [Exportable]
    public class DocumentDBStorage : AbstractDocumentStorage
    {
        /// <summary>
        /// The whole document body is kept in the row, and the entity attribute sets DoNotCache for
        /// both cache policies.
        /// </summary>
        [ORMField]
        [WritableValue]
        private byte[] documentData;
        [ORMField]
        [WritableValue]
        private string fileName;

        public DocumentDBStorage()
        {
        }

        public byte[] DocumentData
        {
            get { return this.documentData; }
            set { this.documentData = value; }
        }
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public override FileData GetFileData()
        {
            // Passes DocumentStorageID as a third argument, which the file variant's two-argument
            // FileData never receives.
            return new FileData(FileName, documentData, DocumentStorageID);
        }

        public override FileInfoData GetFileInfo()
        {
            // Length is read straight from documentData, so the content must be set before this is
            // called.
            return new FileInfoData() { FileName = FileName, Length = documentData.Length };
        }
    }

    /// <summary>
    /// This class references a document that is stored on disk in the document directory.
    /// </summary>
    [ORMEntity]
    [Writable]
    [Exportable]
    public class DocumentFileStorage : AbstractDocumentStorage
    {
        private static Log log = new Log("Document");

        [ORMField]
        [WritableValue]
        private string relativeFileName;
        [ORMField]
        [WritableValue]
        private string fileName;

        public string RelativeFileName
        {
            get { return this.relativeFileName; }
            set { this.relativeFileName = value; }
        }

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public override FileData GetFileData()
        {
            // Settings are fetched again on each call, so a changed BaseDirectory applies at once.
            string filePath = Path.Combine(DocumentModuleSettings.GetSettings().BaseDirectory, relativeFileName);

            log.Debug("reading content from {0}", filePath);

            // Loads the whole file into memory, and a read failure propagates without the wrapping
            // done in GetFileInfo.
            byte[] documentData = File.ReadAllBytes(filePath);

            return new FileData(FileName, documentData);
        }

        public override FileInfoData GetFileInfo()
        {
            string filePath = Path.Combine(DocumentModuleSettings.GetSettings().BaseDirectory, relativeFileName);

            try
            {
                return new FileInfoData(filePath);
            }
            catch (Exception ex)
            {
                // Rethrows with the resolved path in the message and keeps the original exception
                // as the inner one.
                throw new LoggedException(String.Format("error getting info from file '{0}'", filePath), ex);
            }
        }
    }
}
