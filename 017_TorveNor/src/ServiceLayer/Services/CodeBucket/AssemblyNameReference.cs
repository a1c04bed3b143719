/*
 * Points at an assembly by name and finds its file by loading that assembly, stored through the
 * ORM under a string key. Equality and hashing use AssemblyName alone, and saving requires a
 * non-empty name.
 */
using System;
using System.IO;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    [ORMEntity]
    public class AssemblyNameReference : AbstractAssemblyReference
    {
        [ORMPrimaryKeyField]
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }


        [ORMField]
        public string AssemblyName { get; set; }

        public AssemblyNameReference() { }

        public AssemblyNameReference(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentException("assemblyName cannot be null nor empty", nameof(assemblyName));
            }

            this.AssemblyName = assemblyName;
        }

        protected override FileInfo[] GetAssembliesFiles()
        {
            // A name containing the code-bucket assembly's base file name yields no files, so that
            // assembly is never tracked. This check runs before the empty-name check.
            if (AssemblyName != null && AssemblyName.Contains(Path.GetFileNameWithoutExtension(CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME)))
            {
                return new FileInfo[0];
            }

            if (string.IsNullOrEmpty(AssemblyName))
            {
                throw new LoggedException("AssemblyName property must be set");
            }

            // If loading fails or the assembly has no location on disk, null is returned, which
            // the base class treats as no files.
            var loadedAssemblyByName = AssemblyHandling.TryLoad(AssemblyName);
            if (loadedAssemblyByName?.Location == null)
            {
                return null;
            }

            return new[] { new FileInfo(loadedAssemblyByName.Location) };
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            if (!(obj is AssemblyNameReference)) return false;

            return ((AssemblyNameReference)obj).AssemblyName == this.AssemblyName;
        }

        public override int GetHashCode()
        {
            // A null name hashes like an empty string, keeping equal names (including two nulls)
            // on equal hashes.
            return (AssemblyName ?? "").GetHashCode();
        }

        public override void BeforeSave()
        {
            if (string.IsNullOrEmpty(AssemblyName))
            {
                // Checked before the base class serializes its record.
                throw new LoggedException("AssemblyNameReference.AssemblyName must be set");
            }
            base.BeforeSave();
        }
    }
}
