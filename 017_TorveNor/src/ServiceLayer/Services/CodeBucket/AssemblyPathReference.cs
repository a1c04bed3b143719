/*
 * Points at an assembly by file path, stored through the ORM under a string key, and the base
 * class records that single file. Equality and hashing use the path string as written, so two
 * spellings of one file are separate references.
 */
using System;
using TorveNor.Data.ORMapper;
using System.IO;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    [ORMEntity]
    public class AssemblyPathReference : AbstractAssemblyReference
    {
        [ORMPrimaryKeyField]
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [ORMField]
        public string AssemblyPath { get; set; }

        public AssemblyPathReference() { }

        public AssemblyPathReference(string assemblyPath)
        {
            if (string.IsNullOrEmpty(assemblyPath))
            {
                throw new ArgumentException("assemblyPath cannot be null nor empty", nameof(assemblyPath));
            }

            this.AssemblyPath = assemblyPath;
        }

        protected override FileInfo[] GetAssembliesFiles()
        {
            // An empty path gives no files rather than an error; BeforeSave is where an empty path
            // is rejected.
            if (string.IsNullOrEmpty(AssemblyPath))
            {
                return new FileInfo[0];
            }

            // Creating the FileInfo does not check that the file exists, but reading its Length
            // later in the base class does.
            return new[] { new FileInfo(AssemblyPath) };
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            if (!(obj is AssemblyPathReference)) return false;

            return ((AssemblyPathReference)obj).AssemblyPath == this.AssemblyPath;
        }

        public override int GetHashCode()
        {
            return (AssemblyPath ?? "").GetHashCode();
        }

        public override void BeforeSave()
        {
            // Checked before the base class serializes its record.
            if (string.IsNullOrEmpty(AssemblyPath))
            {
                throw new LoggedException("AssemblyPathReference.AssemblyPath must be set");
            }
            base.BeforeSave();
        }
    }
}
