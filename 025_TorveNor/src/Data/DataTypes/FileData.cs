using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    /// <summary>
    /// Represents a file.
    /// </summary>
    /// 
    [ReflectionSize()]
    [KnownType(typeof(Decisions.DesignerRepository.ServerFileData))]
    [KnownType(typeof(ServiceLayer.Services.CodeBucket.CodeFileData))]
    [KnownType(typeof(FileDataWithReferencePath))]
    [DataContract]
    [ValidationRules]
    public class FileData
    {
        /// <summary>
        /// Identifier that travels with the serialized file; the two-argument constructor always
        /// assigns a new GUID.
        /// </summary>
        [DataMember]
        [EmptyStringRule]
        public string Id { get; set; }

        private string fileName;

        /// <summary>
        /// originalContents keeps the first contents that were replaced, as a baseline for
        /// detecting changes.
        /// </summary>
        protected byte[] originalContents;
        protected byte[] contents;

        /// <summary>
        /// Always false here.
        /// </summary>
        public bool HideRawContents
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Use this to get any data that maybe stored externally to FileData by its current implementation.
        /// </summary>
        /// <returns></returns>
        internal byte[] GetExternalData()
        {
            // Always null here, so Contents, GetRawContents and Length fall back to the local
            // contents.
            return null;
        }

        /// <summary>
        /// Default constructore for FileData
        /// </summary>
        public FileData()
        {

        }

        /// <summary>
        /// Creates a file of a given name and with the said contents.
        /// </summary>
        /// <param name="fileName">The file that this system should represent.  This is just the name.  No path</param>
        /// <param name="contents">The contents of the file.</param>
        public FileData(string fileName, byte[] contents):this()
        {
            this.fileName = fileName;
            this.contents = contents;
            this.Id = Guid.NewGuid().ToString();
        }

        public FileData(string fileName, byte[] contents, string id) : this()
        {
            this.fileName = fileName;
            this.contents = contents;
            // A null id gets a new GUID; an empty string is kept as given.
            if (id == null)
                this.Id = Guid.NewGuid().ToString();
            else
                this.Id = id;
        }

        /// <summary>
        /// Returns the locally (without absolute path) stored file name
        /// </summary>
        [DataMember]
        [EmptyStringRule]
        public string FileName 
        { 
            get
            {
                return fileName;
            }
            // A path is reduced to its last segment, for example C:\a\b.txt becomes b.txt. Null
            // and empty are stored as given.
            set
            {
                if (value != null &&  value.Length > 0)
                    value = Path.GetFileName(value);//maintain that we just have a file name and not a path with that file name.
                fileName = value;
            }
        }

        public string FileType
        {
            get
            {
                // The extension is the text after the last dot, for example "x.tar.gz" gives "gz";
                // a name with no dot gives "".
                if (fileName == null || fileName.IndexOf(".") == -1)
                    return "";
                return fileName.Substring(fileName.LastIndexOf(".") + 1);
            }
        }

        /// <summary>
        /// Returns the contents of the file.
        /// </summary>
        [DataMember]
        public virtual byte[] Contents
        {
            get
            {
                byte[] externalData = GetExternalData();//Override contents if we have data that is external to us.
                if (externalData != null)
                    return externalData;

                return contents;
            }
            set
            {
                // Only the first replacement is remembered; later sets keep that same original.
                if (originalContents == null)//this means that we are not comparing to the original contents.
                    originalContents = contents;
                contents = value;
            }
        }

        internal byte[] GetRawContents()
        {
            byte[] externalData = GetExternalData();
            if (externalData != null)
                return externalData;

            return contents;
        }
        /// <summary>
        /// Returns the size of the contents (or if the contents are null, -1)
        /// </summary>
        public int Length
        {
            get
            {
                //Override contents if there is external data associated with this.
                byte[] externalData = GetExternalData();
                if (externalData != null)
                {
                    return externalData.Length;
                }
                else if (contents == null)//if the file exists, but contents are null, then move on.
                {
                    // -1 tells null contents apart from an empty file, which gives 0.
                    return -1;
                }
                else
                {
                    return contents.Length;
                }
                
            }
        }

        /// <summary>
        /// What a reader made of the contents (a parsed workbook, say), kept so that it is not made
        /// again; it is not serialized.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The file at the path, named by its file name.
        /// </summary>
        public static FileData ReadFileData(string filePath)
        {
            return new FileData(System.IO.Path.GetFileName(filePath), System.IO.File.ReadAllBytes(filePath));
        }

        public override string ToString()
        {
            // A missing name is shown translated, for example "not named : -1".
            return (this.FileName == null ? "not named".Translate() : this.FileName) + " : " + this.Length;
        }
    }

    /// <summary>
    /// The description of a parameter that will be used in SQL.
    /// 
    /// name is the name of the param which will be injected into SQL text
    /// type is the type of the data being passed in
    /// direction is for stored procedures, the direction of the param.
    /// </summary>
    /// 
    [DataContract]
    public class DBParameterInfo
    {

        public DBParameterInfo()
        {
        }
        /// <summary>
        /// dbTypeName sets DBType and typeName sets Type; note the argument order.
        /// </summary>
        public DBParameterInfo(string name, string dbTypeName, string typeName, ParameterDirection direction)
        {
            this.Name = name;
            this.DBType = dbTypeName;
            this.Type = typeName;
            this.Direction = direction;

        }

        string name;
        string type; 
        string dbType; 
        ParameterDirection direction;
        /// <summary>
        /// New parameters are quoted unless this is turned off.
        /// </summary>
        bool isQuoted = true;

        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public string DBType
        {
            get
            {
                return dbType;
            }
            set
            {
                dbType = value;
            }
        }

        [DataMember]
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        [DataMember]
        public ParameterDirection Direction 
        { 
            get { return direction; }
            set { direction = value; }
        }


        [DataMember]
        public bool IsQuoted
        {
            get { return isQuoted; }
            set { isQuoted = value; }
        }

        /// <summary>
        /// Equal when Name, DBType, Type and Direction match. IsQuoted is not compared, and a null
        /// Name, DBType or Type on this instance throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is DBParameterInfo))
                return false;

            DBParameterInfo other = obj as DBParameterInfo;
            return this.Name.Equals(other.Name)
                    && this.DBType.Equals(other.DBType)
                    && this.Type.Equals(other.Type)
                    && this.Direction.Equals(other.Direction);
            
            
        }

        /// <summary>
        /// Direction and IsQuoted are left out, so objects that are equal still hash the same.
        /// Multiplying by 397 before each XOR keeps the field order significant.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;

            result = (result * 397) ^ (this.Name != null ? this.Name.GetHashCode() : 0);
            result = (result * 397) ^ (this.DBType != null ? this.DBType.GetHashCode() : 0);
            result = (result * 397) ^ (this.Type != null ? this.Type.GetHashCode() : 0);
            return result;
        }
    }
}
