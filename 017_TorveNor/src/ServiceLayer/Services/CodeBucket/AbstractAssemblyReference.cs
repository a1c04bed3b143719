/*
 * Keeps a stored record of the name, size and last-write time of the assembly files a subclass
 * points at, so a later call can tell whether those files have changed on disk. Subclasses supply
 * the files through GetAssembliesFiles. ResolveAssemblies takes a fresh record and returns the
 * full paths. BeforeSave serializes the record into the ORM byte field, AfterRead restores it, and
 * HasChanged compares the current files against it. ResolveAssemblies must run before a save for a
 * new record to be stored.
 */
using System;
using System.IO;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
    public abstract class AbstractAssemblyReference : BaseORMEntityWithLogicalDelete
    {
        /// <summary>
        /// Serialized form of lastestAssemblies; it is null whenever that array is empty.
        /// </summary>
        [ORMField]
        private byte[] lastestAssembliesData;
        /// <summary>
        /// In-memory record, starting empty so HasChanged can run before any read or resolve.
        /// </summary>
        private AssemblyFile[] lastestAssemblies = new AssemblyFile[0];


        /// <summary>
        /// May return null; every caller here treats null as no files.
        /// </summary>
        protected abstract FileInfo[] GetAssembliesFiles();

        public string[] ResolveAssemblies()
        {
            var filesInfo = GetAssembliesFiles() ?? new FileInfo[0];
            // Replaces the record even when there are no files, but it reaches storage only on the
            // next save.
            lastestAssemblies = filesInfo.Select(AssemblyFile.Create).ToArray();

            return filesInfo.Select(f => f.FullName).ToArray();
        }

        public override void BeforeSave()
        {
            // An empty record is stored as null and read back as an empty array, so both sides of
            // the round trip agree.
            if (ArrayUtilities.IsEmpty(lastestAssemblies))
            {
                lastestAssembliesData = null;
            }
            else
            {
                lastestAssembliesData = ObjectGraphSerializer.Serialize(new AssembliesData(lastestAssemblies ?? new AssemblyFile[0]));
            }

            base.BeforeSave();
        }

        public override void AfterRead()
        {
            base.AfterRead();

            if (lastestAssembliesData != null)

                lastestAssemblies = ObjectGraphSerializer.Deserialize<AssembliesData>(lastestAssembliesData, ReferenceUpdatePolicy.ForceUpdate).Assemblies ?? new AssemblyFile[0];
            else
                lastestAssemblies = new AssemblyFile[0];
        }

        public bool HasChanged()
        {
            // Keyed by file name only, so two files in different folders with the same name throw
            // here instead of being compared.
            var assembliesFilesDictionary = new Dictionary<string, FileInfo>();

            foreach (var fileInfo in GetAssembliesFiles() ?? new FileInfo[0])
            {
                if (assembliesFilesDictionary.ContainsKey(fileInfo.Name))
                {
                    throw new LoggedException(string.Format("Assembly with name '{0}' is duplicated", fileInfo.Name));
                }
                assembliesFilesDictionary.Add(fileInfo.Name, fileInfo);
            }

            // A different count means a file was added or removed, so the per-file checks are
            // skipped.
            if (lastestAssemblies.Length != assembliesFilesDictionary.Count)
            {
                return true;
            }

            foreach (var latestAssembly in lastestAssemblies)
            {
                if (assembliesFilesDictionary.ContainsKey(latestAssembly.Name))
                {
                    var assemblyFile = assembliesFilesDictionary[latestAssembly.Name];
                    if (assemblyFile.Length != latestAssembly.Size) return true;
                    // Write times less than one second apart count as equal. For example, 0.5 s
                    // apart passes, while 1 s apart reports a change.
                    if (Math.Abs(assemblyFile.LastWriteTime.Ticks - latestAssembly.LastModified.Ticks) >= TimeSpan.FromSeconds(1).Ticks) return true;

                    // Removing the match means a second stored entry with the same name finds
                    // nothing and reports a change.
                    assembliesFilesDictionary.Remove(latestAssembly.Name);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }
    }

    [Writable]
    internal class AssembliesData
    {
        [WritableValue]
        public AssemblyFile[] Assemblies { get; set; }

        public AssembliesData() { }
        public AssembliesData(AssemblyFile[] assemblies)
        {
            this.Assemblies = assemblies;
        }
    }

    [Writable]
    internal class AssemblyFile
    {
        [WritableValue]
        public string Name { get; set; }
        [WritableValue]
        public DateTime LastModified { get; set; }
        [WritableValue]
        public long Size { get; set; }

        /// <summary>
        /// Copies the three values HasChanged compares; FileInfo.Length throws if the file does not
        /// exist.
        /// </summary>
        public static AssemblyFile Create(FileInfo fileInfo)
        {
            return new AssemblyFile()
            {
                Name = fileInfo.Name,
                LastModified = fileInfo.LastWriteTime,
                Size = fileInfo.Length
            };
        }
        public AssemblyFile() { }
    }
}
