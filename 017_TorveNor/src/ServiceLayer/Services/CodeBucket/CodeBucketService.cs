/*
 * Stores, reads and compiles named code buckets, and installs a built bucket assembly as
 * registered services. Each bucket is a header row, holding its name and assembly references, that
 * points by id to a data row holding its code files. Every name is given the flavour suffix before
 * lookup, so callers pass bare names. All writes go through the AddOrUpdateCodeBucket overloads,
 * which fill in defaults down to the last one. That overload asks UpdateCodeBucketData for unsaved
 * header and data objects, then either compiles before storing or stores and then rebuilds every
 * bucket. The removal methods read the current files, filter them and write them back with
 * Override, and a static ORM shared by all members does every header and data access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TorveNor.Data.Caching;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.Service;
using TorveNor.Design;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
	/// <summary>
	/// Provides ability to manage code buckets, adding/creating code files
	/// </summary>
	public class CodeBucketService : ICodeBucketService
	{
		/// <summary>
		/// Instance logger; in this class only the two removal methods write to it, as debug
		/// messages when nothing matched.
		/// </summary>
		private readonly Log log = new Log(typeof(CodeBucketService));

		/// <summary>
		/// Appended to every bucket name by GetFlavouredName and used as the default filter in
		/// GetFlavourCondition; if it is changed, name lookups use the new suffix and no longer
		/// find headers stored under the old one.
		/// </summary>
		public const CodeBucketFlavour CODE_BUCKET_FLAVOUR = CodeBucketFlavour.Core;

		/// <summary>
		/// Get flavoured bucket name
		/// </summary>
		/// <param name="codeBucketName"></param>
		/// <returns></returns>
		public static string GetFlavouredName(string codeBucketName)
		{
			// Whitespace-only names also throw ArgumentNullException here, not only null or empty
			// ones.
			if (string.IsNullOrWhiteSpace(codeBucketName))
			{
				throw new ArgumentNullException(nameof(codeBucketName));
			}

			// Enum interpolation writes the member name, so with Core the suffix is "-Core"; for
			// example "Sales" becomes "Sales-Core", while "Sales-Core" is returned unchanged, so
			// flavouring a name twice does no harm. The EndsWith check is case-sensitive.
			string suffix = $"-{CodeBucketService.CODE_BUCKET_FLAVOUR}";

			if (!codeBucketName.EndsWith(suffix))
			{
				codeBucketName += suffix;
			}

			return codeBucketName;
		}

		/// <summary>
		/// Get flavour condition
		/// </summary>
		/// <param name="flavour"></param>
		/// <returns></returns>
		public static WhereCondition GetFlavourCondition(CodeBucketFlavour? flavour = null)
		{
			// A null argument falls back to the service flavour, so parameterless callers filter
			// on Core.
			CodeBucketFlavour flv = flavour ?? CODE_BUCKET_FLAVOUR;

			switch (flv)
			{
				// For this flavour, rows whose flavour column is null match as well, through an OR
				// of an IS NULL test and an equality test.
				case CodeBucketFlavour.ClassicBinary:
					// Taking care of old buckets
					return new OrWhereSet(new FieldWhereCondition("flavour", QueryMatchType.IsNull),
										  new FieldWhereCondition("flavour", QueryMatchType.Equals, flv));
				// Every other flavour needs an exact match on the column, so rows with a null
				// flavour are excluded.
				default:
					return new FieldWhereCondition("flavour", QueryMatchType.Equals, flv);
			}
		}

		/// <summary>
		/// Get flavour condition s
		/// </summary>
		/// <param name="flavour"></param>
		/// <returns></returns>
		public static WhereCondition[] GetFlavourConditions(CodeBucketFlavour? flavour = null)
		{
			// Wraps the single condition from GetFlavourCondition in a one-element array for
			// callers that need the array form.
			return new[]
			{
				GetFlavourCondition(flavour)
			};
		}

		/// <summary>
		/// Delegates to ServicesHolder, passing a factory that builds a new CodeBucketService when
		/// the holder needs an instance.
		/// </summary>
		public static ICodeBucketService Instance => ServicesHolder.GetService<ICodeBucketService>(() => new CodeBucketService());

		/// <summary>
		/// Adds or update the specified code bucket with the specified code files and references
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="name"></param>
		/// <param name="codeFiles"></param>
		/// <param name="references"></param>
		public void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references)
		{
			// Merge is the default: the given files and references are combined with the stored
			// ones instead of replacing them.
			this.AddOrUpdateCodeBucket(userContext, name, codeFiles, references, BucketUpdateType.Merge);
		}

        public void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, string[] dependentsToNotRebuild)
        {
            // Same Merge default, but with a caller-supplied list of dependents.
            AddOrUpdateCodeBucket(userContext, name, codeFiles, references, BucketUpdateType.Merge, dependentsToNotRebuild);
        }

        /// <summary>
        /// Adds or update the specified code bucket with the specified code files and references
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="name"></param>
        /// <param name="codeFiles"></param>
        /// <param name="references"></param>
        /// <param name="updateType"></param>
        public void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType)
		{
			// Passes an empty dependents list.
			this.AddOrUpdateCodeBucket(userContext, name, codeFiles, references, updateType, new string[0]);
		}

        public void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, string[] dependentsToNotRebuild)
        {
            // Sets tempCompile to true and unsafeStorage to false, so this chain takes the
            // compile-before-store path.
            AddOrUpdateCodeBucket(userContext, name, codeFiles, references, updateType, dependentsToNotRebuild, true, false);
        }

        /// <summary>
        /// Adds or update the specified code bucket with the specified code files and references
        /// </summary>
        /// <param name="userContext">User Context</param>
        /// <param name="name">Name</param>
        /// <param name="codeFiles">CodeFiles</param>
        /// <param name="references">References</param>
        /// <param name="updateType">Update Type</param>
        /// <param name="dependentsToNotRebuild">Dependents To Not Rebuild</param>
        /// <param name="tempCompile">Temp Compile</param>
        public void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, string[] dependentsToNotRebuild, bool tempCompile, bool unsafeStorage)
        {
            // Sets forceCompile to false.
            AddOrUpdateCodeBucket(userContext, name, codeFiles, references, updateType, dependentsToNotRebuild, tempCompile, unsafeStorage, false);
        }

        /// <summary>
        /// Adds or update the specified code bucket with the specified code files and references
        /// </summary>
        /// <param name="userContext">User Context</param>
        /// <param name="name">Name</param>
        /// <param name="codeFiles">CodeFiles</param>
        /// <param name="references">References</param>
        /// <param name="updateType">Update Type</param>
        /// <param name="dependentsToNotRebuild">Dependents To Not Rebuild</param>
        /// <param name="tempCompile">Temp Compile</param>
        /// <param name="forceCompile">Compiles sync, good for loading assemblies after service registration</param>
        public void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, string[] dependentsToNotRebuild, bool tempCompile, bool unsafeStorage, bool forceCompile)
        {


            // Unlike GetFlavouredName, this check lets a whitespace-only name through; that name
            // then throws ArgumentNullException inside UpdateCodeBucketData.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }

            // Nothing is stored at this point because save is left false. Item1 is the header and
            // Item2 holds the code files, and both share the same BucketDataId.
            Tuple<CodeBucketHeader, CodeBucketData> bucket = UpdateCodeBucketData(name, codeFiles, references, updateType);

            if (forceCompile)
            {
                // Static flag read by CodeBucketHelper and visible process-wide. It is set before
                // the compile calls below and cleared after them.
                CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = true;
            }

            if (!unsafeStorage)
            {
                // The candidate data is compiled together with the other buckets before anything
                // is stored. The callback stores only when it receives a null exception, and it
                // stores the data row before the header that carries its id. On a compile failure
                // the stored bucket stays as it was and every bucket is rebuilt.
                CodeBucketHelper.BuildAndCompileAllCodeBuckets(bucket.Item2, true, exception =>
                {
                    if (exception == null)
                    {
                        ((DynamicORM)orm).Store(bucket.Item2);
                        orm.Store(bucket.Item1);
                    }
                    else
                    {
                        //rebuild anyways
                        CodeBucketHelper.BuildAndCompileAllCodeBuckets(null, true, null);
                    }
                });
            }

            else
            {
                ((DynamicORM)orm).Store(bucket.Item2);
                orm.Store(bucket.Item1);
                // The new files are stored first and every bucket is then rebuilt with no
                // candidate data, so a compile failure here does not stop the new files from being
                // kept.
                CodeBucketHelper.BuildAndCompileAllCodeBuckets(null, true, null);
            }

            if (forceCompile)
            {
                // Cleared after the compile calls above return.
                CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = false;
            }
        }

        /// <summary>
        /// Shared by every member, static ones included. It fetches headers by name and reaches
        /// CodeBucketData rows by id through Fetch(Type, id) and the DynamicORM cast.
        /// </summary>
        private static readonly ORM<CodeBucketHeader> orm = new ORM<CodeBucketHeader>();

        /// <summary>
        /// Creates or updates the <see cref="CodeBucketHeader"/> object and <see cref="CodeBucketData"/> object for a code bucket with specified code files and assembly references
        /// </summary>
        /// <param name="name"></param>
        /// <param name="codeFiles"></param>
        /// <param name="references"></param>
        /// <param name="updateType"></param>
        /// <param name="save"></param>
        /// <returns></returns>
        public static Tuple<CodeBucketHeader, CodeBucketData> UpdateCodeBucketData(string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, bool save = false)
        {
            // Flavoured so that both the lookup of an existing header and a newly created header
            // use the suffixed name.
            name = GetFlavouredName(name);
            CodeBucketHeader bucket = orm.Fetch(name);
            CodeBucketData bucketData = null;
            // Merging happens only for Merge when a header with a data id already exists. For
            // Override, or for a new bucket, the passed arrays are used as given, nulls included.
            if (updateType == BucketUpdateType.Merge && bucket != null && bucket.BucketDataId != null)
            {
                bucketData = (CodeBucketData)orm.Fetch(typeof(CodeBucketData), bucket.BucketDataId);
                if (bucketData != null)
                {
                    // A null on either side counts as empty; how entries on both sides are
                    // combined is decided by MergeCodeFiles and MergeReferences.
                    codeFiles = CodeBucketHelper.MergeCodeFiles(bucketData.CodeFiles ?? new FileData[0], codeFiles ?? new FileData[0]);
                    references = CodeBucketHelper.MergeReferences(bucket.References ?? new AbstractAssemblyReference[0], references ?? new AbstractAssemblyReference[0]);
                }
            }

            // The header, new or existing, takes the merged or passed references.
            if (bucket == null)
            {
                bucket = new CodeBucketHeader()
                {
                    Name = name
                };
            }
            bucket.References = references;

            if (bucket.BucketDataId != null && orm.Exists(typeof(CodeBucketData), bucket.BucketDataId))
            {
                bucketData = (CodeBucketData)orm.Fetch(typeof(CodeBucketData), bucket.BucketDataId);
                CodeBucketData previousData = new CodeBucketData()
                {
                    CodeBucketDataId = SequentialGuid.NewGuid().ToString(),
                    CodeFiles = bucketData.CodeFiles,
                    CodeBucketName = bucketData.CodeBucketName
                };
                previousData.Store();
                previousData.Delete();
            }

            bucketData = new CodeBucketData();
            // An existing BucketDataId is reused, so the new data object is keyed to the same id
            // as the previous row. A new bucket gets a sequential GUID that is written back to the
            // header. For example, a header with id X gives data id X, and a header with no id
            // gives both objects the same fresh GUID.
            bucketData.CodeBucketDataId = (bucket.BucketDataId ?? SequentialGuid.NewGuid().ToString());
            bucket.BucketDataId = bucketData.CodeBucketDataId;
            bucketData.CodeFiles = codeFiles;
            bucketData.CodeBucketName = name;
            // AddOrUpdateCodeBucket keeps save false and stores the pair itself, only after its
            // chosen compile path allows it.
            if (save)
            {
                ((DynamicORM)orm).Store(bucketData);
                orm.Store(bucket);
            }

            return new Tuple<CodeBucketHeader, CodeBucketData>(bucket, bucketData);
        }


        /// <summary>
        /// Gets the code bucket for a specified name
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public CodeBucketHeader GetCodeBucket(AbstractUserContext userContext, string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }
            // Returns null when no header exists under the flavoured name; the methods below check
            // for that.
            return orm.Fetch(GetFlavouredName(name));
        }
        /// <summary>
        /// Gets the code bucket code files for a specified name
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public FileData[] GetCodeBucketCodeFiles(AbstractUserContext userContext, string name)
        {

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be null nor empty.", nameof(name));
            }

            // GetCodeBucket repeats the name check and applies the flavour.
            CodeBucketHeader bucket = GetCodeBucket(userContext, name);

            if (bucket == null)
            {
                // Three failures are reported separately: no header, a header without a data id,
                // and a data id whose row cannot be fetched.
                throw new LoggedException("Code Bucket '" + name + "' does not exist");
            }
            if (bucket.BucketDataId == null)
            {
                throw new LoggedException("Code Bucket '" + name + "' has no data");
            }

            CodeBucketData bucketData = (CodeBucketData)orm.Fetch(typeof(CodeBucketData), bucket.BucketDataId);

            if (bucketData == null)
            {
                throw new LoggedException("CodeBucketData '" + bucket.BucketDataId + "' does not exist");
            }

            // A stored null file list is returned as an empty array.
            return bucketData.CodeFiles ?? new FileData[0];
        }
        /// <summary>
        /// Gets the code bucket assembly references for a named code bucket
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public AbstractAssemblyReference[] GetCodeBucketReferences(AbstractUserContext userContext, string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null nor empty", nameof(name));
            }
            CodeBucketHeader bucket = GetCodeBucket(userContext, name);

            if (bucket == null)
            {
                throw new LoggedException("Code Bucket '" + name + "' does not exist");
            }

            // Null references are returned as an empty array; the data row is not read.
            return bucket.References ?? new AbstractAssemblyReference[0];
        }

        /// <summary>
        /// Removes the code files from a code bucket by their file name.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="bucketName"></param>
        /// <param name="filesNames"></param>
        public void RemoveCodeBucketCodeFiles(AbstractUserContext userContext, string bucketName, string[] filesNames)
        {
            if (string.IsNullOrEmpty(bucketName))
            {
                throw new ArgumentException("bucketName cannot be null nor empty", nameof(bucketName));
            }

            if (ArrayUtilities.IsEmpty(filesNames))
            {
                // With nothing to remove, the method returns without reading storage or compiling.
                return;
            }

            if (GetCodeBucket(userContext, bucketName) == null)
            {
                // A missing bucket is not an error here, whereas GetCodeBucketCodeFiles would
                // throw for it.
                return;
            }
            FileData[] codeFiles = GetCodeBucketCodeFiles(userContext, bucketName);

            // Keeps null entries and every file whose FileName is not in the list, using
            // case-sensitive string equality. For example, files a.cs and b.cs with the list b.cs,
            // z.cs leave only a.cs.
            FileData[] newCodeFiles = codeFiles.Where(f => f == null || !filesNames.Contains(f.FileName)).ToArray();
            // Equal lengths mean no name matched, so the bucket is neither rewritten nor
            // recompiled.
            if (codeFiles.Length == newCodeFiles.Length)
            {
                log.Debug("no file from the list was found among the bucket '{0}'' code files", bucketName);
                return;
            }

            // References are read again so the rewrite keeps them unchanged.
            AbstractAssemblyReference[] references = GetCodeBucketReferences(userContext, bucketName);

            // Override writes the filtered list as it is, instead of merging it with the stored
            // files.
            this.AddOrUpdateCodeBucket(userContext, bucketName, newCodeFiles, references, BucketUpdateType.Override);
        }

        public void RemoveCodeBucketCodeFilesUnsafe(AbstractUserContext userContext, string bucketName, string[] filesNames)
        {
            if (string.IsNullOrEmpty(bucketName))
            {
                throw new ArgumentException("bucketName cannot be null nor empty", nameof(bucketName));
            }

            if (ArrayUtilities.IsEmpty(filesNames))
            {
                return;
            }

            if (GetCodeBucket(userContext, bucketName) == null)
            {
                return;
            }
            FileData[] codeFiles = GetCodeBucketCodeFiles(userContext, bucketName);

            FileData[] newCodeFiles = codeFiles.Where(f => f == null || !filesNames.Contains(f.FileName)).ToArray();
            if (codeFiles.Length == newCodeFiles.Length)
            {
                log.Debug("no file from the list was found among the bucket '{0}'' code files", bucketName);
                return;
            }

            AbstractAssemblyReference[] references = GetCodeBucketReferences(userContext, bucketName);

            // Same removal as above, but unsafeStorage is true, so the filtered files are stored
            // before every bucket is rebuilt, and tempCompile is false.
            this.AddOrUpdateCodeBucket(userContext, bucketName, newCodeFiles, references, BucketUpdateType.Override, new string[0], false, true);

        }

        private string[] GetInboundBucketsReferences(string bucketName)
        {
            string tableName = "bucket_assembly_reference";
            // Selects distinct non-null code_bucket_name values from bucket_assembly_reference
            // rows whose bucket_name equals the argument. Dfs treats these as the buckets that
            // reference this one. An empty or missing result gives an empty array.
            AbstractWhereSet[] whereSets = new AndWhereSet[]
            {
                    new AndWhereSet(new WhereCondition[]
                    {
                        new FieldWhereCondition("bucket_name", QueryMatchType.Equals, bucketName),
                    }),
            };

            SimpleSelectStatement selectSQL = new SimpleSelectStatement(tableName, whereSets, new List<string>(new[] { "code_bucket_name" })) { Distinct = true };

            DataSet results = orm.RunQuery(selectSQL);

            List<string> references = new List<string>();
            if (results != null && results.Tables.Count > 0)
            {
                foreach (DataRow row in results.Tables[0].Rows)
                {
                    if (!row.IsNull("code_bucket_name"))
                    {
                        references.Add((string)row["code_bucket_name"]);
                    }
                }
            }
            return references.ToArray();
        }

        private string[] GetOutboundBucketsReferences(string bucketName)
        {
            string tableName = "bucket_assembly_reference";
            // The reverse query: distinct non-null bucket_name values from rows whose
            // code_bucket_name equals the argument.
            AbstractWhereSet[] whereSets = new AndWhereSet[]
            {
                    new AndWhereSet(new WhereCondition[]
                    {
                        new FieldWhereCondition("code_bucket_name", QueryMatchType.Equals, bucketName),
                    }),
            };

            SimpleSelectStatement selectSQL = new SimpleSelectStatement(tableName, whereSets, new List<string>(new[] { "bucket_name" })) { Distinct = true };

            DataSet results = orm.RunQuery(selectSQL);

            List<string> references = new List<string>();
            if (results != null && results.Tables.Count > 0)
            {
                foreach (DataRow row in results.Tables[0].Rows)
                {
                    if (!row.IsNull("bucket_name"))
                    {
                        references.Add((string)row["bucket_name"]);
                    }
                }
            }
            return references.ToArray();
        }

        /// <summary>
        /// Count references to each bucket and save tree structure in Depth First Search manner.
        /// </summary>
        /// <param name="current">Starting vertex.</param>
        /// <param name="referencesToCount">Maps buckets to number of references to them.</param>
        /// <param name="referencedFrom">Maps buckets to their neighbors.</param>
        private void Dfs(string current, Dictionary<string, int> referencesToCount, Dictionary<string, List<string>> referencedFrom)
        {
            // Initializing references count from current bucket.
            if (!referencesToCount.ContainsKey(current))
            {
                referencesToCount.Add(current, 0);
            }

            // referencedFrom also serves as the visited set, because a bucket gets its entry as
            // soon as it is visited. Each bucket's inbound query therefore runs once, even when
            // references are shared or cyclic.
            List<string> neighbors = new List<string>();
            neighbors.AddRange(this.GetInboundBucketsReferences(current));

            // Saving this bucket's neighbors.
            referencedFrom.Add(current, neighbors);

            foreach (string bucket in neighbors)
            {
                // Counting references to current bucket.
                if (!referencesToCount.ContainsKey(bucket))
                {
                    // After the walk, each bucket's count is the number of visited buckets that it
                    // references.
                    referencesToCount.Add(bucket, 1);
                }
                else
                {
                    referencesToCount[bucket] = referencesToCount[bucket] + 1;
                }

                // Recursive call if this bucket was not visited.
                if (!referencedFrom.ContainsKey(bucket))
                {
                    // Recursion depth grows with the longest chain of references.
                    this.Dfs(bucket, referencesToCount, referencedFrom);
                }
            }
        }

        /// <summary>
        /// Builds tree via Kahn algorithm (modified BFS) and checks for cycles.
        /// </summary>
        /// <param name="bucketName">Tree root.</param>
        /// <returns>Array of builds in calculated order.</returns>
        private string[] GetInboundBucketsTree(string bucketName)
        {
            // Buckets and count of buckets that reference them.
            Dictionary<string, int> referencesToCount = new Dictionary<string, int>();
            // Buckets and buckets that reference them.
            Dictionary<string, List<string>> referencedFrom = new Dictionary<string, List<string>>();
            // After Dfs, every bucket reachable from the root has a neighbour list, and every
            // bucket except possibly the root has a count of at least one.
            this.Dfs(bucketName, referencesToCount, referencedFrom);

            List<string> buildOrder = new List<string>();

            // List of buckets with zero references (not being referenced).
            Queue<string> queue = new Queue<string>();
            // The root starts the queue whatever its count is, and it is removed from the counts.
            queue.Enqueue(bucketName);
            referencesToCount.Remove(bucketName);

            // Building tree while going through queue.
            while (queue.Count > 0)
            {
                string current = queue.Dequeue();

                // Saving current element.
                buildOrder.Add(current);

                foreach (string bucket in referencedFrom[current])
                {
                    // Updating references to a current bucket.
                    int refCount = referencesToCount[bucket] - 1;

                    // A bucket is queued only after every visited bucket it references has been
                    // output, so it follows them in the order. Example: A and B reference root R,
                    // and B also references A. Dfs gives A=1 and B=2. R is output and drops A to 0
                    // and B to 1, then A is output and drops B to 0, giving the order R, A, B.
                    if (refCount == 0)
                    {
                        referencesToCount.Remove(bucket);
                        queue.Enqueue(bucket);
                    }
                    else
                    {
                        referencesToCount[bucket] = refCount;
                    }

                }

            }

            // Cycle detection.
            if (referencesToCount.Count > 0)
            {
                // Any bucket whose count never reached zero is on a reference cycle or references
                // a bucket that never got into the order; only the first remaining key is named in
                // the message.
                throw new LoggedException($"Buckets references cycle detected. Bucket '{referencesToCount.Keys.ToArray()[0]}' is part of a cycle.");
            }
            return buildOrder.ToArray();
        }

        /// <summary>
        /// Installs a built bucket assembly into JaltaTec; any failure is recorded in
        /// LoadError and rethrown.
        /// </summary>
        public static ServiceRegistration[] InstallBucketAssembly(string assemblyPath)
        {
            try
            {
                Log log = new Log("Utilities");
                if (string.IsNullOrEmpty(assemblyPath))
                {
                    throw new ArgumentException($"{nameof(assemblyPath)} argument cannot be null nor empty", nameof(assemblyPath));
                }

                // Each stored registration is tied to this module's folder, so nothing is loaded
                // when the folder is missing.
                Folder.Folder folder = ModuleInstallationService.GetModuleFolder("JaltaTec");

                if (folder == null)
                {
                    throw new LoggedException(string.Format("module '{0}' folder was not found", "JaltaTec"));
                }
                ORM<ServiceRegistration> orm = new ORM<ServiceRegistration>();

                AssemblyParser parser = new AssemblyParser();

                log.Debug("loading service assembly");
                // Under the shared assembly lock, the current generated assembly, if there is one,
                // is unloaded before the new file is loaded.
                lock (TypeUtilities.assemblyLockObject)
                {
                    if (TypeUtilities.CurrentGeneratedAssembly != null)
                    {
                        TypeUtilities.UnLoadAssembly(TypeUtilities.CurrentGeneratedAssembly);
                    }

                    parser.LoadFile(assemblyPath, true);
                }
                TypeUtilities.CurrentGeneratedAssembly = parser.Assembly;

                log.Debug("parsing assembly for valid AutoRegister services types");
                // The registrations found here are returned at the end, and their count is saved
                // with the install record.
                ServiceRegistration[] registrations = parser.Parse();
                log.Debug("found '{0}' valid(s) service(s)", registrations.Length);

                log.Debug("checking assembly orm entities");
                // An entity check failure propagates to the catch below, before any registration
                // is stored.
                parser.CheckORMEntities();
                log.Debug("assembly orm entities successfully checked");

                log.Debug("registering services");

                // Both caches are cleared before registrations are stored and activation types are
                // created from the new assembly.
                LocalCaches.ResetCaches();
                DataUtilities.ClearCaches();

                foreach (ServiceRegistration registration in registrations)
                {
                    SimpleSelectStatement statement = new SimpleSelectStatement("service_registration");
                    // Counts stored registrations with the same service name but a different
                    // interface. For example, a stored "Orders" row with IOrders blocks a new
                    // "Orders" with IOrdersV2, which is only logged as a warning. A new "Orders"
                    // with IOrders is stored.
                    statement.WhereSets.Add(new AndWhereSet(new WhereCondition[]
                        {
                            new FieldWhereCondition("service_name", QueryMatchType.Equals,
                                                    registration.ServiceName),
                            new FieldWhereCondition("service_interface_name",
                                                    QueryMatchType.DoesNotEqual, registration.ServiceInterfaceName)
                        }));
                    if (orm.RunQueryForCount(statement) > 0)
                    {
                        log.Warn("Service with name " + registration.ServiceName +
                                 " and interface " + registration.ServiceInterfaceName +
                                 " already exists.  You cannot have a different service with the same name.");
                    }
                    else
                    {
                        // Accepted registrations are assigned to the module and to its folder id
                        // before they are stored.
                        registration.ModuleName = "JaltaTec";

                        registration.EntityFolderID = folder.FolderID;
                        orm.Store(registration);
                        log.Debug(string.Format("Service with contract '{0}' from module '{1}' was installed", registration.ServiceInterfaceName,
                                                registration.ModuleName));

                    }
                }
                Type[] types = TypeUtilities.GetAllTypes(parser.Assembly, true);

                foreach (Type type in types)
                {
                    // Only concrete types that implement IBaseEntityActivationService and produce
                    // an instance are added to FolderService. A type whose construction throws is
                    // logged at debug level and skipped without failing the install.
                    if (!typeof(IBaseEntityActivationService).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    try
                    {
                        if (type.IsInterface || type.IsAbstract)
                        {
                            continue;
                        }
                        IBaseEntityActivationService activationServiceToRegister = Activator.CreateInstance(type) as IBaseEntityActivationService;
                        if (activationServiceToRegister == null)
                        {
                            continue;
                        }
                        FolderService.AddActivationService(activationServiceToRegister);
                    }
                    catch (Exception)
                    {
                        log.Debug("could not load service " + type.Name + " for actions");
                    }
                }

                AutoRegisterElementHelper.Process(parser.Assembly);
                // The load error is cleared only after every step above has succeeded; an
                // exception anywhere in the try leaves the catch to record it.
                CodeBucketHelper.LoadError = null;


                FileInfo info = new FileInfo(assemblyPath);

                // Records where the assembly came from, its write time and size, the machine name,
                // the number of all types from GetAllTypes and the number of parsed registrations.
                new CodeBucketInstallHistory()
                {
                    AssemblyPath = assemblyPath,
                    InstallDate = DateUtilities.FastNow(),
                    AssemblyWriteTime = info.LastWriteTime,
                    FileSize = info.Length,
                    MachineName = System.Environment.MachineName,
                    TypeCount = types.Length,
                    ServicesCount = registrations.Length
                }.Store();

                return registrations;
            }
            catch (Exception e)
            {
                CodeBucketHelper.LoadError = e.ToString();
                throw;
            }
       }
	}
}
