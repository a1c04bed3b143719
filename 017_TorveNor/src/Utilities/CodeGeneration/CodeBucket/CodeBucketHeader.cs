/*
 * Stores a code bucket as an ORM record keyed by its name. The record holds the bucket's assembly
 * references, two lists of type names, the assembly file's recorded size and write time, the id of
 * a linked data record, and a flavour. IsAssemblyUptoDate compares a file on disk with the stored
 * size and time. ReferencesHasChanged asks each reference whether it changed. Deleting the header
 * also deletes the linked CodeBucketData row in AfterDelete.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CodeBucket;
using System;
using System.IO;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    [ORMEntity]
    public class CodeBucketHeader : BaseORMEntity
    {
        [ORMPrimaryKeyField("code_bucket_name")]
        public string Name { get; set; }                              

        /// <summary>
        /// References are joined on code_bucket_name, with cascading delete and orphan deletion
        /// switched on for this relationship.
        /// </summary>
        private readonly ORMOneToManyRelationship<AbstractAssemblyReference> references = 
            new ORMOneToManyRelationship<AbstractAssemblyReference>("code_bucket_name", true) { CascadingDelete = true, DeleteOrphans = true};
        public AbstractAssemblyReference[] References {
            get => references.Items;
            set => references.Items = value;
        }

        [ORMField(typeof(TextFieldConverter))]
        private string allTypes;
        public string[] AllTypes {
            get {
                // Null storage gives an empty array, and empty segments are dropped, so "A||B"
                // reads back as ["A","B"].
                return (allTypes ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }
            set {
                // A null array is stored as an empty string, which reads back as an empty array.
                allTypes = String.Join("|", value ?? new string[0]);
            }
        }

        [ORMField(typeof(TextFieldConverter))]
        private string servicesContractsTypes;
        public string[] ServicesContractsTypes {
            get {
                return (servicesContractsTypes ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }
            set {
                servicesContractsTypes = String.Join("|", value ?? new string[0]);
            }
        }        

        [ORMField]
        public DateTime? AssemblyLastModified { get; set; }
        [ORMField]
        public long? AssemblySize { get; set; }

        private string _bucketDataId;
        [ORMField]
        public string BucketDataId {
            get => _bucketDataId;
            set => _bucketDataId = value;
        }
        
        private CodeBucketFlavour flavour = CodeBucketFlavour.Core;
        [ORMField("flavour")]
        public CodeBucketFlavour Flavour {
            get => flavour;
            set => flavour = value;
        }

        public bool IsAssemblyUptoDate(FileInfo file) {
            // Both stored values must be present and the size must match exactly. Write times only
            // need to be less than one second apart, so a stored 5.0 s and a file time of 5.4 s
            // count as up to date.
            const long tolerance = TimeSpan.TicksPerSecond;
            return AssemblyLastModified != null && AssemblySize != null &&
                AssemblySize == file.Length && Math.Abs(AssemblyLastModified.Value.Ticks - file.LastWriteTime.Ticks) < tolerance;
        }

        public bool ReferencesHasChanged() { 
            // Null References counts as no references, and the loop returns true at the first
            // reference that reports a change.
            foreach(var reference in References ?? new AbstractAssemblyReference[0]) {
                if (reference.HasChanged())
                    return true;
            }
            return false;
        }

        public override void AfterDelete()
        {
            base.AfterDelete();            
            // Runs after the base cleanup and deletes the CodeBucketData row whose
            // code_bucket_data_id equals BucketDataId.
            new ORM<CodeBucketData>().Delete(new FieldWhereCondition("code_bucket_data_id", QueryMatchType.Equals, BucketDataId) { FieldConverter = new KeyFieldConverter() });
        }
    }
}
