/*
 * Stores files on disk under a per-instance root, finds them again by id, and keeps a sidecar XML
 * .info file beside each one recording which entities use it and when it may be cleaned up. Each
 * file goes into a category folder (FlowData, temp, archive, persistent, deleted, files-to-check)
 * and then into two one-letter folders taken from the first two characters of its name, so writers
 * and GetFilePathFromIdOrName agree on where it lives. Lookups probe those folders in a fixed
 * order, then the Primary instance's folders, then the older date-named folders. Upload, chunk and
 * delete calls go through the static, replaceable Handler. Writes, moves and deletes retry on
 * locked files. Association calls add entries to the .info file, which must sit next to its data
 * file and be named after it with .info added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using CyroTec.HtmlToOpenXml;
using TorveNor;
using TorveNor.CoreUtilities;
using TorveNor.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using NVelocity;
using NVelocity.Context;
using AbstractUserContext = TorveNor.ServiceLayer.Utilities.AbstractUserContext;
using Microsoft.AspNetCore.Http;

namespace TorveNor.ServiceLayer.Services.FileReference
{
	/// <summary>
	/// Handles large file transfers and stores / serves them from disk.
	/// </summary>
	[AutoRegisterService("FileReferenceService", typeof (IFileReferenceService), StartPolicy.OnInitialization)]
	public class FileReferenceService : BaseEntityService<FileReferenceEntity>, IFileReferenceService
	{
		/// <summary>
		/// Suffix of the sidecar metadata file. A data file named "abc_report.pdf" has its metadata
		/// in "abc_report.pdf.info". FindFileInDirectory ranks candidates by this suffix.
		/// </summary>
		private const string INFO_FILE_EXTENSION = ".info";
		/// <summary>
		/// Any path that contains this text anywhere is dropped by FindFileInDirectory, whatever
		/// folder or file name it appears in.
		/// </summary>
		private const string STALE_FLOW_FILE = "StaleFlows";

		/// <summary>
		/// Shared ORM used for the reference-entity lookup and for storing entities in
		/// CreateEntityFromFileReference.
		/// </summary>
		private readonly ORM<FileReferenceEntity> _freOrm = new ORM<FileReferenceEntity>();
		private static readonly Log Log = new Log("Service Layer");

		/// <summary>
		/// Folder names under InstancePath. The path properties below and the relative-directory
		/// arrays given to WriteFile and MoveFileAndAssociateToEntity are built from them.
		/// </summary>
		public static readonly string TempDir = "temp";
		public static readonly string ArchiveDir = "archive";
		public static readonly string FlowDataDir = "FlowData";
		/// <summary>
		/// Files written here get no .info file from WritePersistentFile.
		/// CheckFileReferenceProperties moves entity-referenced files into this folder.
		/// </summary>
		private static readonly string PersistentDir = "persistent";
		public static readonly string FilesToCheckDir = "files-to-check";
		/// <summary>
		/// Searched by GetFilePathFromIdOrName, so a file that was moved here can still be found by
		/// id.
		/// </summary>
		private static readonly string DeletedDir = "deleted";

		/// <summary>
		/// The root path that all files are stored in. (The deprecated path)
		/// </summary>
		private static string DeprecatedPath => Settings.GetSettings().FileStorageLocation;

		/// <summary>
		/// The path where the files are stored for the current instance. New files are added to this directory.
		/// </summary>
		public static string InstancePath => Path.Combine(Settings.GetSettings().FileStorageLocation,
			Settings.InstanceSettings != null
				? Settings.InstanceSettings.AppDomainName
				: Settings.GetSettings().DefaultInstanceName);
		/// <summary>
		/// The path where the temp files are stored for the current instance.
		/// </summary>
		public static string TempPath => Path.Combine(InstancePath, TempDir);
		/// <summary>
		/// The path where the archive files are stored for the current instance.
		/// </summary>
		public static string ArchivePath => Path.Combine(InstancePath, ArchiveDir);
		/// <summary>
		/// The path where FlowData files are stored for the current instance.
		/// </summary>
		public static string FlowDataPath => Path.Combine(InstancePath, FlowDataDir);

		/// <summary>
		/// The path where Files To Check files are stored for the current instance.
		/// </summary>
		public static string FilesToCheckPath => Path.Combine(InstancePath, ArchiveDir, FilesToCheckDir);

		/// <summary>
		/// The path where persistent files are stored for the current instance.
		/// </summary>
		public static string PersistentPath => Path.Combine(InstancePath, PersistentDir);
		/// <summary>
		/// The path where deleted files are stored for the maintenance task to delete later.
		/// </summary>
		public static string DeletedPath => Path.Combine(InstancePath, DeletedDir);

		/// <summary>
		/// The archive path for the Primary instance.
		/// </summary>
		private static string PrimaryArchivePath => Path.Combine(Settings.GetSettings().FileStorageLocation, "Primary", ArchiveDir);

		/// <summary>
		/// Together with PrimaryArchivePath, this is searched only when the current instance is not
		/// a Control instance.
		/// </summary>
		private static string PrimaryFilesToCheckPath =>
			Path.Combine(Settings.GetSettings().FileStorageLocation, "Primary", ArchiveDir, FilesToCheckDir);

		/// <summary>
		/// Resolved through ServicesHolder, passing a factory that builds a new
		/// FileReferenceService. Static helpers such as CheckFileReferenceProperties use it to
		/// reach instance methods.
		/// </summary>
		public static IFileReferenceService Instance
		{
			get
			{
				// The lambda is handed to ServicesHolder as the way to construct the service.
				return ServicesHolder.GetService<IFileReferenceService>(() => new FileReferenceService());
			}
		}

		/// <summary>
		/// Public, mutable and static, so every caller in the process shares one collection.
		/// </summary>
		public static HashSet<Type> TypesWithFileReferenceProperties = new HashSet<Type>();
		/// <summary>
		/// Each tuple pairs a member name with a type, the same shape that
		/// CheckFileReferenceProperties takes as its field argument.
		/// </summary>
		public static List<Tuple<string, Type>> DataFieldsToTypes = new List<Tuple<string, Type>>();

		/// <summary>
		/// Associates the files that the entity's file reference member (field.Item1, a single
		/// FileReference or a list of them) points at with the entity, moving each into the
		/// persistent directory; references whose file is not found are skipped.
		/// </summary>
		public static void CheckFileReferenceProperties(IORMEntity entity, Type type, Tuple<string, Type> field, string entityId)
		{
			// A null or unnamed member leaves nothing to look up, so the call ends quietly instead
			// of throwing.
			if (entity == null || type == null || field == null || string.IsNullOrEmpty(field.Item1))
				return;

			// IgnoreCase together with Public and NonPublic lets the stored member name match any
			// property or field of the entity, whatever its casing or visibility.
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase;
			System.Reflection.PropertyInfo property = type.GetProperty(field.Item1, flags);
			// The property is tried first, then a field of the same name. If neither exists, value
			// is null and the method returns just below.
			object value = property != null ? property.GetValue(entity) : type.GetField(field.Item1, flags)?.GetValue(entity);

			// A lone FileReference is wrapped in a one-element array so one loop handles both
			// shapes. Any other value type yields null.
			IEnumerable<FileReference> references = value is FileReference single ? new[] { single } : value as IEnumerable<FileReference>;
			if (references == null)
				return;

			// References with no Id are skipped because GetRelativeDirForFile needs at least two
			// characters to build the target folder.
			foreach (FileReference reference in references.Where(r => r != null && !string.IsNullOrEmpty(r.Id)))
			{
				// Searches every known folder, including the deprecated date folders, using the
				// reference's own timestamp as the date hint.
				string filePath = GetFilePathFromIdOrName(reference.Id, reference.FileDateTime, true, true);
				if (filePath == null)
					continue;
				// Target is persistent/<c1>/<c2>. For an id "ab12..." that is persistent/a/b, and
				// the entity association is written to the moved file's .info.
				Instance.MoveFileAndAssociateToEntity(filePath, StringUtils.MergeStringArrays(new[] { PersistentDir }, GetRelativeDirForFile(reference.Id)), type, entityId, reference.Id);
			}
		}

		private static readonly string JOB_ID = "InfoFileJob";

		/// <summary>
		/// Initializes the FileReferenceService
		/// </summary>
		public void Initialize()
		{
			// Creating the instance root up front gives later Path.Combine calls an existing
			// parent. A failure is only logged, so Initialize still reaches the registration
			// update.
			string directoryPath = InstancePath;

			if (!Directory.Exists(directoryPath))
			{
				try
				{
					Directory.CreateDirectory(directoryPath);
				}
				catch (Exception e)
				{
					Log.Warn(e, "Error creating directory for FileReferenceService");
				}
			}

			DynamicORM dynamicOrm = new DynamicORM();

			// Reads at most one registration for this service, and only if it is still stored with
			// the Lazy start policy.
			IORMEntity[] entities = dynamicOrm.Fetch(
				typeof(ServiceRegistration),
				new WhereCondition[]
				{
					new FieldWhereCondition("service_name", QueryMatchType.Equals, "FileReferenceService"),
					new FieldWhereCondition("start_policy", QueryMatchType.Equals, StartPolicy.Lazy)
				}, 1, false, false);

			// No row, or a policy other than Lazy, means there is nothing to change, so the stored
			// registration is left untouched.
			ServiceRegistration registration = entities?.FirstOrDefault() as ServiceRegistration;
			if (registration == null || registration.StartPolicy != StartPolicy.Lazy)
			{
				return;
			}

			//Update the Service Registration to initialize on startup. This does not require any additional system startup and is required for the File Maintenance Indexing Jobs.
			registration.StartPolicy = StartPolicy.OnInitialization;
			// Persists the switch so that later starts initialize this service eagerly.
			dynamicOrm.Store(registration);
		}


		/// <summary>
		/// Converts the given html to a Word doc
		/// </summary>
		public FileData ConvertHTMLToDocFile(AbstractUserContext userContext, string html)
		{
			// The converter returns the document bytes, and they are wrapped under a fixed file
			// name whatever the input.
			byte[] bytesOfDoc = Converter.ConvertHTMLToWordDocx(html);

			return new FileData("htmlToWordDoc.doc", bytesOfDoc);
		}

		/// <summary>
		/// Creates a file reference and saves the value to disk.
		/// </summary>
		/// <param name="user">The user who will own the file</param>
		/// <param name="fileName">The name of the file</param>
		/// <param name="size">The size in bytes</param>
		/// <param name="fileDateTime">The timestamp of creation</param>
		/// <returns>The Id of the file reference</returns>
		public FileReference StartUpload(AbstractUserContext user, string fileName, int size, DateTime fileDateTime)
		{
			// The false flag asks the handler not to fix the file name.
			// StartUploadWithFixedFileName passes true for the same call.
			return Handler.StartUpload(fileName, size, fileDateTime, false);
		}

		/// <summary>
		/// Creates a persistent file reference and saves the value to disk.
		/// </summary>
		public FileReference StartPersistentUpload(AbstractUserContext user, string fileName, int size, DateTime fileDateTime)
		{
			// The Id of the returned reference is what later UploadChunk and
			// FinishPersistentUpload calls must pass.
			return Handler.StartPersistentUpload(fileName, size, fileDateTime);
		}

		/// <summary>
		/// Creates a file reference with a fixed file name and saves the value to disk.
		/// </summary>
		/// <param name="user">The user who will own the file</param>
		/// <param name="fileName">The name of the file</param>
		/// <param name="size">The size in bytes</param>
		/// <param name="fileDateTime">The timestamp of creation</param>
		/// <returns>The Id of the file reference</returns>
		public FileReference StartUploadWithFixedFileName(AbstractUserContext user, string fileName, int size, DateTime fileDateTime)
		{
			return Handler.StartUpload(fileName, size, fileDateTime, true);
		}

		/// <summary>
		/// Returns an open read stream that the caller must dispose, or null when no file matches
		/// the id.
		/// </summary>
		public Stream DownloadFile(string id, string fileName)
		{
			// Download headers are set only when a request context exists, so the method can also
			// be called outside an HTTP request.
			if (HttpContextProxy.Context != null)
			{
				HttpContextProxy.Context.Response.ContentType = "application/octet-stream";
				// ContentDispositionHeaderValue quotes and encodes the file name so names with
				// spaces or non-ASCII characters still form a valid header.
				var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
				contentDisposition.SetHttpFileName(fileName);
				HttpContextProxy.Context.Response.Headers.Add("Content-Disposition", contentDisposition.ToString());
			}

			// Searches every folder, including the dated fallback.
			string path = GetFilePathFromIdOrName(id, searchAllDirectories:true);

			// The extra File.Exists check guards against the file being removed between the search
			// and the open.
			if (path != null && File.Exists(path))
				return File.OpenRead(path);

			LogConstants.FILE_MAINTENANCE.Debug("The file with id: "+ id + " was not found.");
			return null;
		}

		/// <summary>
		/// Uploads a chunk of byte data to the file reference
		/// </summary>
		public void UploadChunk(AbstractUserContext user, string id, byte[] chunk)
		{
			Handler.UploadChunk(id, chunk);
		}

		/// <summary>
		/// Chunk upload whose caller identity and target id travel in the request headers "context"
		/// and "id" rather than in parameters.
		/// </summary>
		public string UploadChunkInStream(Stream stream)
		{
			// The serialized user context is required. Without it the upload is refused before the
			// stream is read.
			AbstractUserContext context = this.GetUserContextFromHeaders();
			if(context == null)
				throw new Exception("The context in the header data is null.");

			// Headers["id"] is a StringValues, so FirstOrDefault takes the first value when the
			// header is repeated, and yields null when there is no request context or no such
			// header.
			string id = HttpContextProxy.Context?.Request?.Headers["id"].FirstOrDefault();
			if (string.IsNullOrEmpty(id))
				throw new Exception("The id parameter in the header data is null.");

			// The registration scope lasts for the chunk write, so code reached through
			// Handler.UploadChunk sees this user as current.
			using (UserContextHolder.Register(context))
			{
				try
				{
					// The whole request body is buffered in memory before it is handed to the
					// handler.
					byte[] bytes = StreamToBytes(stream);
					Handler.UploadChunk(id, bytes);
					return id;
				}
				catch (Exception e)
				{
					// Any failure is rethrown as a LoggedException with the id attached, and the
					// original exception kept as the inner one.
					throw new LoggedException("Fail to upload chunk of file with id: " + id, e);
				}
			}
		}

		/// <summary>
		/// Returns null when the "context" header is missing or empty. A body that does not
		/// deserialize to SessionUserContext becomes a LoggedException.
		/// </summary>
		private AbstractUserContext GetUserContextFromHeaders()
		{
			try
			{
				// With no current HttpContext this dereference throws, and the catch below turns
				// that into the same LoggedException.
				IHeaderDictionary headers = HttpContextProxy.Context.Request.Headers;
				if (string.IsNullOrEmpty(headers["context"]))
					return null;
				return JsonConvert.DeserializeObject<SessionUserContext>(headers["context"]);
			} catch(Exception e)
			{
				throw new LoggedException("Could not deserialize user context. SessionUserContext is expected", e);
			}
		}

		/// <summary>
		/// Gets a FileReferenceEntity from the given id
		/// </summary>
		/// <param name="user">the user who uploaded the file.</param>
		/// <param name="id">the id of the file reference</param>
		/// <returns>a FileReferenceEntity from the given id</returns>
		public FileReferenceEntity GetFileReferenceEntityByReferenceId(AbstractUserContext user, string id)
		{
			if (id == null)
				throw new ArgumentNullException(nameof(id));
			// reference_id is the id of the uploaded file. If several rows match, the first one
			// returned is used.
			return _freOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("reference_id", QueryMatchType.Equals, id) }, false, false).FirstOrDefault();
		}

		/// <summary>
		/// Fills the two fields that must not be blank before the base save runs.
		/// </summary>
		public override void Save(AbstractUserContext userContext, FileReferenceEntity entity)
		{
			if (String.IsNullOrWhiteSpace(entity.ReferenceId))
			{
				// A missing ReferenceId gets a fresh GUID string, so every saved entity has a
				// reference id.
				entity.ReferenceId = Guid.NewGuid().ToString();
			}
			if (String.IsNullOrWhiteSpace(entity.EntityName))
			{
				// A missing EntityName defaults to the current time, formatted in the current
				// culture, so the text varies with the server locale.
				entity.EntityName = DateUtilities.Now().ToString(System.Globalization.CultureInfo.CurrentCulture);
			}
			base.Save(userContext, entity);
		}

		/// <summary>
		/// Completes the upload process
		/// </summary>
		public void FinishUpload(AbstractUserContext user, string id)
		{
			// Finishes the upload through the handler. FinishPersistentUpload is the same call
			// with the persistent flag set.
			Handler.FinishUpload(id);
		}

		/// <summary>
		/// Completes the upload process on a persistent file.
		/// </summary>
		public void FinishPersistentUpload(AbstractUserContext user, string id)
		{
			Handler.FinishUpload(id, true);
		}

		/// <summary>
		/// Gets a chunk of the file at the given offset
		/// </summary>
		public FileData GetData(AbstractUserContext user, FileReference fileReference, int offset, int chunkSize)
		{
			// Offset and chunkSize are handed to the handler unchanged. The caller pages through a
			// file by advancing offset itself.
			return Handler.GetData(fileReference, offset, chunkSize);
		}

		/// <summary>
		/// Gets the data of the given file
		/// </summary>
		public FileData GetFileData(AbstractUserContext user, string fileName)
		{
			// fileName may be a bare id or the full "id_name" form, because the search matches
			// both.
			string sourcePath = GetFilePathFromIdOrName(fileName);
			// Called before the null check. GetFileIdFromPath returns null for a null path, so
			// this line is harmless when the file is missing.
			string fileId = GetFileIdFromPath(sourcePath);

			if (sourcePath == null)
			{
				throw new LoggedException("Could not find file " + fileName);
			}

			// Reads the whole file into memory.
			byte[] fileData = ReadFileBytes(sourcePath);

			return new FileData(fileName, fileData, fileId);
		}

		/// <summary>
		/// Gets the status of the given file
		/// </summary>
		public FileState GetFileState(AbstractUserContext user, string id)
		{
			return Handler.GetFileState(id);
		}

		/// <summary>
		/// Returns the description path for a given file name
		/// </summary>
		/// <param name="id">ID of file</param>
		/// <param name="fileDateTime">Date the file was added</param>
		/// <param name="includeDeprecatedDirs">Whether to check deprecated directories as well</param>
		/// <returns>File's path</returns>
		[Obsolete("GetFilePathFromId is deprecated, please use GetFilePathFromIdOrName instead.")]
		public static string GetFilePathFromId(string id, DateTime? fileDateTime = null, bool includeDeprecatedDirs = false)
		{
			// An empty id would match every file in a folder, so it is rejected.
			if (String.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException("id");
			}
			// If we didn't pass in a date, assume it's somewhere in the last 7 days
			if (!fileDateTime.HasValue)
			{
				// With no date, the newest dated folders are tried first. The loop calls this same
				// method with today's date and then each earlier day, seven days in all.
				LogConstants.FILE_MAINTENANCE.Debug("Searching for file: " + id + " in the last 7 days.");
				DateTime currentDate = DateUtilities.FastNow();
				for (int i = 0; i < 7; i++)
				{
					// Passing a date makes the recursive call go straight to
					// SearchSpecificDirectories, so the recursion is only one level deep.
					string possiblePath = GetFilePathFromId(id, currentDate, includeDeprecatedDirs);
					if (!string.IsNullOrEmpty(possiblePath))
					{
						return possiblePath;
					}
					currentDate = currentDate.Subtract(TimeSpan.FromDays(1));
				}

				// After seven dated misses, the whole instance tree is scanned recursively, and
				// the storage root too when includeDeprecatedDirs is set.
				return SearchAllDirectories(id, includeDeprecatedDirs);
			}

			// A dated search always includes the deprecated root folders, whatever
			// includeDeprecatedDirs says.
			return SearchSpecificDirectories(id, fileDateTime.Value);
		}

		[Obsolete("SearchAllDirectories is deprecated, please use GetFilePathFromIdOrName for searching.")]
		private static string SearchAllDirectories(string id, bool includeDeprecatedDirs = false)
		{
			LogConstants.FILE_MAINTENANCE.Debug("Searching for file: " + id + " using the " + id + "_* search string in the new directory structure in " + InstancePath + ".");

			LogConstants.FILE_MAINTENANCE.Debug(string.Format("Searching for file in All Directories: {0} - (Include Deprecated Dirs : {1})", id, includeDeprecatedDirs));

			// SearchOption.AllDirectories walks every subfolder, which costs more as the number of
			// stored files grows.
			string result = FindFileInDirectory(InstancePath, id, SearchOption.AllDirectories);

			if (includeDeprecatedDirs && result == null)
			{
				result = FindFileInDirectory(DeprecatedPath, id, SearchOption.AllDirectories);
			}

			LogConstants.FILE_MAINTENANCE.Debug("Returning " + id + " - " + result + " for search");

			return result;
		}

		[Obsolete("SearchSpecificDirectories is deprecated, please use GetFilePathFromIdOrName for searching.")]
		private static string SearchSpecificDirectories(string id, DateTime fileDateTime)
		{

			// The four candidate folders are each named after the date. Two are under the instance
			// and two under the storage root.
			string tempPath = Path.Combine(InstancePath, "temp", GetDirName(fileDateTime));
			string flowDataPath = Path.Combine(InstancePath, "FlowData", GetDirName(fileDateTime));
			string oldTempPath = Path.Combine(DeprecatedPath, GetDirName(fileDateTime));
			string oldFlowDataPath = Path.Combine(DeprecatedPath, "FlowData", GetDirName(fileDateTime));

			// If we don't have any directories, don't try and search them.
			if (!Directory.Exists(tempPath) 
				&& !Directory.Exists(oldTempPath) 
				&& !Directory.Exists(flowDataPath) 
				&& !Directory.Exists(oldFlowDataPath))
			{
				return null;
			}

			LogConstants.FILE_MAINTENANCE.Debug(string.Format("Searching for file in Specific Directory: {0} - {1}", id, fileDateTime));
			// The candidates are searched in order: instance temp, instance FlowData, old temp,
			// old FlowData. The first hit wins.
			string result = null;
			if (Directory.Exists(tempPath))
			{
				result = FindFileInDirectory(tempPath, id, SearchOption.TopDirectoryOnly);
			}

			if (result == null && Directory.Exists(flowDataPath))
			{
				result = FindFileInDirectory(flowDataPath, id, SearchOption.TopDirectoryOnly);
			}

			if (result == null && Directory.Exists(oldTempPath))
			{
				result = FindFileInDirectory(oldTempPath, id, SearchOption.TopDirectoryOnly);
			}

			if (result == null && Directory.Exists(oldFlowDataPath))
			{
				result = FindFileInDirectory(oldFlowDataPath, id, SearchOption.TopDirectoryOnly);
			}

			LogConstants.FILE_MAINTENANCE.Debug("Returning " + id + " - " + result + " for search");

			return result;
		}

		[Obsolete("GetDirName is deprecated, please use GetRelativeDirForFile to get the directory a file should be stored in.")]
		private static string GetDirName(DateTime dateTime)
		{
			// Day-month-four-digit-year with dashes, the layout the dated folders use on disk.
			return dateTime.ToString("dd-MM-yyyy");
		}

		/// <summary>
		/// Returns the path for a given id or name string.
		/// </summary>
		public static string GetFilePathFromIdOrName(string idOrFullNameWithId, DateTime? fileDateTime = null, bool includeDeprecatedDirs = false, bool searchAllDirectories = true)
		{

			// For "ab12_x.pdf" this is ["a","b"], so each probe below looks only in <base>/a/b.
			string[] partialDir = GetRelativeDirForFile(idOrFullNameWithId);
			// Order matters: FlowData comes before temp, archive, persistent, deleted and
			// files-to-check. When a file exists in more than one, the earlier copy is the one
			// returned.
			string result = SearchTargetedDirectory(partialDir, FlowDataPath, idOrFullNameWithId);

			if (string.IsNullOrEmpty(result))
				result = SearchTargetedDirectory(partialDir, TempPath, idOrFullNameWithId);

			if (string.IsNullOrEmpty(result))
				result = SearchTargetedDirectory(partialDir, ArchivePath, idOrFullNameWithId);

			if (string.IsNullOrEmpty(result))
				result = SearchTargetedDirectory(partialDir, PersistentPath, idOrFullNameWithId);

			if (string.IsNullOrEmpty(result))
				result = SearchTargetedDirectory(partialDir, DeletedPath, idOrFullNameWithId);

			if (string.IsNullOrEmpty(result))
				result = SearchTargetedDirectory(partialDir, FilesToCheckPath, idOrFullNameWithId);

			// Only search Primary if we're not a control instance.
			if (Settings.InstanceSettings?.TypeOfInstance != InstanceType.Control)
			{
				// Search Primary Archive Directory
				if (string.IsNullOrEmpty(result))
					result = SearchTargetedDirectory(partialDir, PrimaryArchivePath, idOrFullNameWithId);

				// Search Primary Files To Check Directory
				if (string.IsNullOrEmpty(result))
					result = SearchTargetedDirectory(partialDir, PrimaryFilesToCheckPath, idOrFullNameWithId);
			}

			// If we didn't find it and we didn't pass in a date, assume it's somewhere in the last 7 days.
			if (string.IsNullOrEmpty(result) && searchAllDirectories)
			{
				result = GetFilePathFromId(idOrFullNameWithId, fileDateTime, includeDeprecatedDirs);
			}

			return result;
		}

		/// <summary>
		/// Appends each prefix character as a folder level, then searches only that folder, not its
		/// subfolders.
		/// </summary>
		private static string SearchTargetedDirectory(string[] partialDir, string basePath, string idOrFullNameWithId)
		{
			string path = basePath;
			foreach (string s in partialDir)
			{
				path = Path.Combine(path, s);
			}
			// Because FindFileInDirectory creates missing folders, every probe leaves the
			// <base>/<c1>/<c2> folder in place.
			return FileReferenceService.FindFileInDirectory(path, idOrFullNameWithId, SearchOption.TopDirectoryOnly);
		}

		/// <summary>
		/// Attempts to find the file in the directory
		/// </summary>
		public static string FindFileInDirectory(string directoryName, string id, SearchOption searchOption = SearchOption.TopDirectoryOnly)
		{
			// Matching rules: the name equals the id, or starts with "id_" or "id.". A different
			// id that merely starts with the same text, such as "abc2", is not matched for "abc".
			LogConstants.FILE_MAINTENANCE.Debug("Searching for file: " + id + "* search string in the " + directoryName + ".");

			// Creating the folder means a search of a missing folder returns null instead of
			// throwing DirectoryNotFoundException.
			if (!Directory.Exists(directoryName))
				Directory.CreateDirectory(directoryName);

			// The wildcard does a broad first pass, and the Where clause narrows it to the exact
			// id forms.
			List<string> filePaths = Directory.EnumerateFiles(directoryName, id + "*", searchOption)
				.Where(path => !path.Contains(STALE_FLOW_FILE) && 
				               //exact name matches
				               (Path.GetFileName(path) == id || 
				               //id_[fileName]
				               Path.GetFileName(path).StartsWith(id + "_") ||
				               //id.info
				               //id.info.info
				               //id_originalfile.zip
				               Path.GetFileName(path).StartsWith(id + ".")))
				.ToList();

			// Data files win over metadata. With "abc.info" and "abc_report.pdf" both present,
			// this returns abc_report.pdf.
			string result = filePaths.FirstOrDefault(path => !Path.GetFileName(path).EndsWith(FileReferenceService.INFO_FILE_EXTENSION));
			if (!String.IsNullOrEmpty(result))
			{
				LogConstants.FILE_MAINTENANCE.Debug("Returning " + result + " from the file search.");
				return result;
			}

			// When only metadata is left, a plain .info file is returned and double ".info.info"
			// files are never returned. If nothing qualifies the result is null.
			result = filePaths.FirstOrDefault(path => !Path.GetFileName(path).EndsWith(".info.info"));
			LogConstants.FILE_MAINTENANCE.Debug("Returning " + result + " from the file search.");
			return result;
		}

		/// <summary>
		/// The id is the file name up to the first underscore. "abc_report.pdf" gives "abc", a name
		/// with no underscore such as "abc.info" is returned whole, and a null path gives null.
		/// </summary>
		public static string GetFileIdFromPath(string filePath)
		{
			if (filePath == null)
				return null;

			LogConstants.FILE_MAINTENANCE.Debug("Getting file id from path: " + filePath);
			string filename = Path.GetFileName(filePath);
			if (!filename.Contains("_"))
				return filename;

			return filename.Substring(0, filename.IndexOf("_"));
		}

		/// <summary>
		/// Gets the file reference object for the given path
		/// </summary>
		/// <param name="user">the user who uploaded the file.</param>
		/// <param name="id">the path of the file</param>
		/// <returns>The file reference object for the given path</returns>
		public FileReference GetFile(AbstractUserContext user, string id)
		{
			if (id == null)
				throw new ArgumentNullException(nameof(id));

			ORM<FileReferenceEntity> fileReferenceEntityOrm = new ORM<FileReferenceEntity>();
			// Uses a fresh ORM to read the stored reference entity, which is used only for its
			// saved FileDateTime.
			FileReferenceEntity[] referenceEntities = fileReferenceEntityOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("reference_id", QueryMatchType.Equals, id) }, false, false);

			string fullName = string.Empty;

			if (referenceEntities != null && referenceEntities.Length > 0)
			{
				// The date comes from the first stored entity. It is a hint for the dated fallback
				// only if the folder probes miss.
				fullName = GetFilePathFromIdOrName(id, referenceEntities[0].FileReference.FileDateTime);
			}

			if (string.IsNullOrEmpty(fullName))
			{
				//Didn't know date, search recent ones
				fullName = GetFilePathFromIdOrName(id, fileDateTime: null, includeDeprecatedDirs: true);
			}

			if (!string.IsNullOrEmpty(fullName))
			{
				FileInfo fileInfo = new FileInfo(fullName);
				// FileName drops everything up to the first underscore. With no underscore IndexOf
				// gives -1, so the whole name is kept. Convert.ToInt32 throws OverflowException
				// for files longer than int.MaxValue bytes.
				return new FileReference
				{
					FileName = fileInfo.Name.Substring(fileInfo.Name.IndexOf('_') + 1),
					FileDateTime = fileInfo.LastWriteTimeUtc,
					Id = id,
					Size = Convert.ToInt32(fileInfo.Length)
				};
			}

			// A missing file is reported by exception, never by a null return.
			throw new FileNotFoundException("File with id " + id + " not found");
		}

		/// <summary>
		/// Builds the handler link without checking that the file exists.
		/// </summary>
		public string GetDirectDownloadURLFromBase(AbstractUserContext user, string id, string baseUrl)
		{
			if (String.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException(nameof(id));
			}

			// Generate the portal URL if one was not given.
			string portalUrl = baseUrl;
			if (string.IsNullOrEmpty(portalUrl))
			{
				// Without a base URL the portal root is used.
				portalUrl = PortalHelper.MakePortalUrl("/", false);
			}

			// TrimEnd removes every trailing slash so exactly one separates base and handler path.
			// The id is URL-encoded so characters like '&' or '+' survive as a query value.
			return $"{portalUrl.TrimEnd('/')}/{"Handlers/largefilehandler.ashx?fileReferenceId="}{HttpUtility.UrlEncode(id)}";
		}

		/// <summary>
		/// Gets a URL that will directly download the content of the file reference. This may expire, so should not be cached for long.
		/// </summary>
		/// <param name="user">The user that requested the direct download URL</param>
		/// <param name="id">The ID of the file reference</param>
		/// <returns>A URL that can be used to directly download the file</returns>
		public string GetDirectDownloadURL(AbstractUserContext user, string id)
		{
			return this.GetDirectDownloadURLFromBase(user, id, null);
		}

		/// <summary>
		/// Deletes a file reference
		/// </summary>
		public void DeleteFile(AbstractUserContext user, string id)
		{
			// Deletion is done entirely by the handler.
			Handler.DeleteFile(id);
		}

		/// <summary>
		/// This creates a FileReferenceEntity from a FileReference, inserts it into the database, and returns the newly created FileReferenceEntity
		/// </summary>
		/// <param name="reference">The file reference to turn into an entity</param>
		/// <param name="folderId">The ID of the folder this file belongs to</param>
		/// <param name="user">the user who uploaded the file.</param>
		/// <returns>The newly created FileReferenceEntity</returns>
		public FileReferenceEntity CreateEntityFromFileReference(AbstractUserContext user, FileReference reference, string folderId)
		{
			if (reference == null)
			{
				throw new ArgumentNullException(nameof(reference));
			}

			// The entity gets its own new GUID as FileReferenceId, while ReferenceId holds the
			// file's id, the one the reference_id lookups use.
			FileReferenceEntity entity = new FileReferenceEntity
			{
				FileDateTime = reference.FileDateTime,
				EntityName = reference.FileName,
				FileReferenceId = Guid.NewGuid().ToString(),
				ReferenceId = reference.Id,
				Size = reference.Size,
				EntityFolderID = folderId
			};

			// Stored straight through the ORM, not through the Save override, so Save's defaults
			// for a blank ReferenceId or EntityName are not applied here.
			_freOrm.Store(entity);

			return entity;
		}


		#region File Handling
		/// <summary>
		/// Created on first access unless assigned. All upload, chunk, data-read, state and delete
		/// calls in this class go through whatever instance is set.
		/// </summary>
		public static IFileReferenceHandler Handler
		{
			get { return _handler ?? (_handler = new FileReferenceHandler()); }
			set { _handler = value; }
		}

		private static IFileReferenceHandler _handler = null;

		/// <summary>
		/// Returns the resolved path and a display name; it does not read the bytes.
		/// </summary>
		public FileDataWithReferencePath GetFileDataWithPath(AbstractUserContext userContext, string fileReferenceId)
		{
			string filePath = GetFilePathFromIdOrName(fileReferenceId);
			if (string.IsNullOrEmpty(filePath))
			{
				// Unlike DownloadFile, a missing file raises FileNotFoundException here.
				throw new FileNotFoundException("File not found for fileReferenceId: '" + fileReferenceId + "'");
			}

			return new FileDataWithReferencePath
			{
				FileName = Path.GetFileName(filePath).Replace(GetFileIdFromPath(filePath) + "_", ""),
				FilePath = filePath
			};
		}

		/// <summary>
		/// Public entry point. It always writes fresh bytes, while ReWriteTempFile uses the rewrite
		/// mode.
		/// </summary>
		public FileReference WriteFile(AbstractUserContext userContext, string fileName, string[] relativeDirectory, byte[] fileData)
		{
			return WriteFile(userContext, fileName, relativeDirectory, fileData, false);
		}

		private FileReference WriteFile(AbstractUserContext userContext, string fileName, string[] relativeDirectory, byte[] fileData, bool isRewrite)
		{
			// An empty relative directory would put the file at the base of
			// FileUtilities.BuildDirectoryPath, so it is rejected.
			if (relativeDirectory.IsEmpty())
			{
				throw new BusinessRuleException("Relative Directory must be specified");
			}

			string filePath = Path.Combine(FileUtilities.BuildDirectoryPath(relativeDirectory), fileName);

			// When the path gives no id, the file name itself is used as the id.
			string fileId = GetFileIdFromPath(filePath) ?? fileName;

			FileReference result = null;

			// Sometimes files are locked momentarily by the system so we'll try a few times to ensure access.
			const int maxIOExceptionRetries = 10;
			// Each failed attempt calls FileReferenceHandler.Sleep with the attempt number. If all
			// ten attempts throw IOException, result stays null and null is returned.
			for (int i = 0; i < maxIOExceptionRetries; i++)
			{
				try
				{
					FileInfo fileInfo;

					if (isRewrite)
					{
						// Search our locations to see if the file exists.
						string targetFilePath = GetFilePathFromIdOrName(fileId, searchAllDirectories:false);
						if (targetFilePath != null && File.Exists(targetFilePath))
						{
							// Load existing file, no need to rewrite it.
							fileInfo = new FileInfo(targetFilePath);
							// Returns a reference to the copy found, even if it sits in another
							// category folder than the one requested, and the given bytes are not
							// written.
							result = new FileReference
							{
								FileName = fileInfo.Name.Substring(fileInfo.Name.IndexOf('_') + 1),
								FileDateTime = fileInfo.LastWriteTimeUtc,
								Id = GetFileIdFromPath(targetFilePath),
								Size = Convert.ToInt32(fileInfo.Length)
							};
						}
					}

					if (result == null)
					{
						LogConstants.FILE_MAINTENANCE.Debug("Writing to file: " + filePath);

						// The existing file is removed first so a shorter new payload cannot leave
						// old bytes behind. Its .info file is kept (false), so associations
						// survive the rewrite.
						if (File.Exists(filePath))
						{
							LogConstants.FILE_MAINTENANCE.Debug(filePath + " exists, deleting before rewrite.");
							// Delete the file. I don't want to worry about possibly overwriting a chunk of a file.
							DeleteFileByPath(filePath, false);
						}
						// Null data becomes an empty file rather than an exception.
						File.WriteAllBytes(filePath, fileData ?? new byte[0]);

						fileInfo = new FileInfo(filePath);

						result = new FileReference
						{
							FileName = fileInfo.Name.Substring(fileInfo.Name.IndexOf('_') + 1),
							FileDateTime = fileInfo.LastWriteTimeUtc,
							Id = fileName, // we pass id as fileName which represent name of a file with id concatenated as a prefix
							Size = Convert.ToInt32(fileInfo.Length)
						};
					}

					// Only success reaches this break. Exceptions other than IOException leave the
					// loop and propagate to the caller.
					break; // break out of the retry loop if it was a success
				}
				catch (IOException e)
				{
					FileReferenceHandler.Sleep(i, e);
				}
			}

			return result;
		}

		/// <summary>
		/// Only flow storage data and assignments have a completion date. Any other type, a missing
		/// entity or an unfinished one gives null.
		/// </summary>
		private static DateTime? GetCompletedDateFromEntity(String entityId, Type entityType)
		{
			DateTime? completedDateTime = null;
			if (entityType == typeof(FlowStateStorageData))
			{
				ORM<FlowStateStorageData> flowOrm = new ORM<FlowStateStorageData>();
				FlowStateStorageData entity = flowOrm.Fetch(entityId);
				if (entity != null && entity.Completed)
				{
					completedDateTime = entity.CompletedDateTime;
				}
			}
			else if (entityType == typeof(Assignment))
			{
				ORM<Assignment> asgnOrm = new ORM<Assignment>();
				Assignment entity = asgnOrm.Fetch(entityId);
				if (entity != null && entity.Completed)
					completedDateTime = entity.CompletedDateTime;
			}

			return completedDateTime;
		}


		/// <summary>
		/// Moves an externally written file into FlowData under the current external entity, then
		/// links it to the assignments of the running flow steps. Returns the final path, or null.
		/// </summary>
		public string AddEntityAssociations(string filePath, string fileId, byte[] fileContents)
		{
			// The searched location is used when the given path is gone or null.
			string currentFilePath = GetFilePathFromIdOrName(fileId);

			// We failed to write the temp file, need to write it out new. It'll be in archive though now.
			if (!string.IsNullOrEmpty(filePath) && !File.Exists(filePath) && fileContents != null && ExternalFileDataWriter.ShouldExternalWrite())
			{
				// File.Exists(null) is false, so a failed search also leads to rewriting the bytes
				// as a temp file, and that path is returned at once.
				if (!File.Exists(currentFilePath))
				{
					LogConstants.FILE_MAINTENANCE.Debug("Rewriting temp file to : " + filePath);
					return ReWriteTempFile(filePath, fileContents);
				}
				else
				{
					// The file still exists elsewhere, so the found copy becomes the source for
					// the move below.
					filePath = currentFilePath;
				}
			}

			if (ExternalFileDataWriter.ShouldExternalWrite() && filePath != null)
			{
				string[] relativeDir = GetRelativeDirForFile(fileId);
				// Target is FlowData/<c1>/<c2>, for example FlowData/a/b for an id "ab12...".
				string[] fullPath = StringUtils.MergeStringArrays(new[] { FlowDataDir }, relativeDir);

				filePath = MoveFileAndAssociateToEntity(filePath, fullPath, ExternalFileDataWriter.EntityType,
					ExternalFileDataWriter.EntityId, fileId);
			}
			// With no usable path of its own, the searched location is associated instead.
			if (filePath == null && currentFilePath != null)
			{
				LogConstants.FILE_MAINTENANCE.Debug("Associating file with assignments using the searched path: " + currentFilePath);
				AssociateWithAssignments(currentFilePath);
			}
			else if (filePath != null && File.Exists(filePath))
			{
				LogConstants.FILE_MAINTENANCE.Debug("Associating file with assignments using the non searched path: " + filePath);
				AssociateWithAssignments(filePath);
			}
			else if (filePath != null)
			{
				// A given path that does not exist is only logged, with no exception.
				LogConstants.FILE_MAINTENANCE.Debug("Could not add assignment associations because file doesn't exist : " + filePath);
			}
			return filePath;
		}

		/// <summary>
		/// Saves an in memory file link back to the type.
		/// </summary>
		/// <param name="filePath">The path to the path, we'll get the fileId from this path</param>
		/// <param name="relativeDirectory">The directory to move the file to</param>
		/// <param name="type">The type, usually either an assignment or flow, but we keep it open ended</param>
		/// <param name="typeId">The id of the entity</param>
		/// <param name="id">The original file id</param>
		/// <returns>the new file path</returns>
		public string MoveFileAndAssociateToEntity(string filePath, string[] relativeDirectory, Type type, string typeId, string id)
		{
			string fileName = Path.GetFileName(filePath);
			// An explicit id wins. Otherwise the id is taken from the part of the file name before
			// the underscore.
			string fileId = id ?? GetFileIdFromPath(filePath);
			string targetFileName = Path.Combine(FileUtilities.BuildDirectoryPath(relativeDirectory), fileName);
			string currentFilePath = string.Empty;
			bool writeToNewDirectly = false;

			//Check for a deleted temp file to rehydrate,with this id if this id is should be good, use this as the source instead of what we were given.
			if (!string.IsNullOrEmpty(filePath) && !File.Exists(filePath))
			{
				currentFilePath = GetFilePathFromIdOrName(fileId);
			}

			// If the target already exists, only its .info file is updated and nothing is moved.
			if (!File.Exists(targetFileName))
			{
				writeToNewDirectly = true;
			}

			// filePath can be null if we search it and don't find it.
			if (!string.IsNullOrEmpty(filePath) && !File.Exists(filePath))
			{
				currentFilePath = GetFilePathFromIdOrName(fileId);
			}

			if (writeToNewDirectly)
			{
				// We want to write the new file directly into the reference so we don't need to worry about IIS releasing the file and then needing a Move.
				// That said, we still need to move if we're moving it from temp to the flow data.
				WriteFileInfo(fileId, type.FullName, typeId, DateUtilities.FastNow(), null, GetCompletedDateFromEntity(typeId, type), false);

				LogConstants.FILE_MAINTENANCE.Debug("Moving file from " + filePath + " to " + targetFileName);

				// Move the file.
				if (File.Exists(currentFilePath) || File.Exists(filePath))
				{
					// An empty currentFilePath means the given path was used as is. Otherwise the
					// searched copy and its .info are the ones moved.
					string originalFile = currentFilePath == string.Empty ? filePath : currentFilePath;
					string infoFile = currentFilePath == string.Empty ? filePath + INFO_FILE_EXTENSION : currentFilePath + INFO_FILE_EXTENSION;
					// Sometimes files are locked momentarily by the system so we'll try a few times to ensure access.
					const int maxIOExceptionRetries = 10;
					if (originalFile != null && File.Exists(originalFile))
					{
						for (int i = 0; i < maxIOExceptionRetries; i++)
						{
							try
							{
								// MoveTo with overwrite true replaces a target that appeared in
								// the meantime.
								new FileInfo(originalFile).MoveTo(targetFileName, true);
								// The data file is moved first and the .info file second, so the
								// metadata follows the data once the data move has succeeded.
								if (File.Exists(infoFile))
								{
									new FileInfo(infoFile).MoveTo(targetFileName + INFO_FILE_EXTENSION, true);
								}
								break; // break out of the retry loop if it was a success
							}
							catch (IOException e)
							{
								FileReferenceHandler.Sleep(i, e);
							}
							catch (UnauthorizedAccessException e)
							{
								FileReferenceHandler.Sleep(i, e);
							}
						}
					}
				}
			}
			else
			{
				// The target already holds the file, so the association is merged into its
				// existing .info file by full path.
				WriteFileInfo(targetFileName, type.FullName, typeId, DateUtilities.FastNow(), null, GetCompletedDateFromEntity(typeId, type), true);
			}

			return targetFileName;
		}

		/// <summary>
		/// Adds an Assignment association for each form step currently running in the current flow.
		/// Does nothing outside a flow.
		/// </summary>
		public void AssociateWithAssignments(string currentFilePath)
		{
			// The running engine's tracking id is preferred, with the form service's current id as
			// fallback.
			string flowTrackingId = FlowEngine.GetCurrentEngine(false)?.FlowTrackingID ?? FormService.CurrentFlowTrackingId;

			if (flowTrackingId != null)
			{
				AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(flowTrackingId);
				// Only the current steps of the top-level tracking data are checked, so a file can
				// be linked to several assignments at once.
				foreach (RunningStepData item in trackingData.GetTopTrackingData().GetCurrentSteps())
				{
					FormWrapperStepData formSettings = item.GetStepCustomData<FormWrapperStepData>();
					if (formSettings?.AssignmentId != null)
					{
						LogConstants.FILE_MAINTENANCE.Debug("Associating " + currentFilePath + " with Assignment: " + formSettings.AssignmentId);
						// The completion date is looked up from ExternalFileDataWriter's entity,
						// not from the assignment being linked.
						WriteFileInfo(currentFilePath, typeof(Assignment).FullName, formSettings.AssignmentId, null, null, GetCompletedDateFromEntity(ExternalFileDataWriter.EntityId, ExternalFileDataWriter.EntityType), true);
					}
				}
			}
		}

		public FileReference WriteFileAssociatedToEntity(AbstractUserContext userContext,
			string fileName,
			string[] relativeDirectory,
			byte[] fileData,
			string typeName,
			string typeId)
		{
			// Always stored under FlowData/<c1>/<c2> built from fileName, and fileName is expected
			// to start with the id.
			string[] relativeDir = StringUtils.MergeStringArrays(new[] { FlowDataDir }, GetRelativeDirForFile(fileName));
			FileReference fileReference = WriteFile(userContext, fileName, relativeDir, fileData);

			string flowDataDir = FileUtilities.BuildDirectoryPath(relativeDir);
			LogConstants.FILE_MAINTENANCE.Debug("Associating " + flowDataDir + " with " + typeName + " : " + typeId);
			// The association is added by full path after the bytes are on disk, so the .info sits
			// beside the new file.
			WriteFileInfo(Path.Combine(flowDataDir, fileName), typeName, typeId, DateUtilities.FastNow(), null, GetCompletedDateFromEntity(ExternalFileDataWriter.EntityId, ExternalFileDataWriter.EntityType), true);

			return fileReference;
		}

		/// <summary>
		/// Writes a file to the FlowData directory will set the CleanUp Date. Regardless of whether anything is associated with it, so you can GC the file easily later on.
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="fileName"></param>
		/// <param name="relativeDirectory"></param>
		/// <param name="fileData"></param>
		/// <param name="cleanUpDate"></param>
		/// <returns></returns>
		public FileReference WriteExpiringFile(AbstractUserContext userContext,
			string fileName,
			string[] relativeDirectory,
			byte[] fileData,
			DateTime cleanUpDate)
		{
			// Same FlowData layout as WriteFileAssociatedToEntity, but with no entity link.
			string[] relativeDir = StringUtils.MergeStringArrays(new[] { FlowDataDir }, GetRelativeDirForFile(fileName));
			FileReference fileReference = WriteFile(userContext, fileName, relativeDir, fileData);

			string flowDataDir = FileUtilities.BuildDirectoryPath(relativeDir);
			LogConstants.FILE_MAINTENANCE.Debug("Writing Expiring File to: " + flowDataDir);
			// Null type info makes WriteFileInfo write a fresh .info holding only the created and
			// clean-up dates, replacing any existing one.
			WriteFileInfo(Path.Combine(flowDataDir, fileName), null, null, DateUtilities.FastNow(), cleanUpDate, null, true);

			return fileReference;
		}

		public FileReference WriteTempFile(AbstractUserContext userContext,
			string fileName,
			DateTime fileDateTime,
			byte[] fileData,
			bool isFullFilePath)
		{
			// Goes to temp/<c1>/<c2>.
			string[] relativeDir = StringUtils.MergeStringArrays(new[] { TempDir }, GetRelativeDirForFile(fileName));
			FileReference fileReference = WriteFile(userContext, fileName, relativeDir, fileData);

			// When isFullFilePath is set, fileName is already the full path of the data file and
			// is used as is for the .info.
			string tempDir = isFullFilePath ? fileName : Path.Combine(FileUtilities.BuildDirectoryPath(StringUtils.MergeStringArrays(new[] { TempDir }, GetRelativeDirForFile(fileName))), fileName);

			// Files ending in ".tmp" get no .info file and so no clean-up date.
			if(fileName.EndsWith(".tmp"))
				return fileReference;

			LogConstants.FILE_MAINTENANCE.Debug("Writing Temp File to: " + tempDir);
			// Clean-up is set one day after now.
			WriteFileInfo(tempDir, null, null, DateUtilities.FastNow(), DateUtilities.FastNow().AddDays(1), null, true);

			return fileReference;
		}

		/// <summary>
		/// Tells the file reference system to store the file elsewhere because of bigger hard drive space.
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="fileName"></param>
		/// <param name="fileData"></param>
		/// <returns></returns>
		public FileReference WritePersistentFile(AbstractUserContext userContext, string fileName, byte[] fileData)
		{
			// This path is persistent/[xx]
			return WriteFile(userContext, fileName, StringUtils.MergeStringArrays(new[] { PersistentDir }, GetRelativeDirForFile(fileName)), fileData);
		}

		/// <summary>
		/// Restores lost bytes into temp/&lt;c1&gt;/&lt;c2&gt; and returns the path the search then
		/// finds for the id.
		/// </summary>
		public string ReWriteTempFile(string filePath, byte[] contents)
		{
			string filename = Path.GetFileName(filePath);

			string[] relativeDirectory = GetRelativeDirForFile(filename);

			// The second time we write this file, we're going to use a date 1 day in the future.  This way the job will update it again and set the correct expiration, but if something fails we won't leak memory
			FileReference temp = WriteFile(UserContextHolder.GetCurrent(), filename,
										 StringUtils.MergeStringArrays(new[] { TempDir }, relativeDirectory),
										 contents, true);
			string tempDir = Path.Combine(new[]
			{
				TempPath
			});
			foreach (string s in GetRelativeDirForFile(filename))
			{
				tempDir = Path.Combine(tempDir, s);
			}
			LogConstants.FILE_MAINTENANCE.Debug("Rewriting Temp File " + filename + " to: " + tempDir);
			// The false flag makes WriteFileInfo find the file by name, so the .info goes next to
			// whichever copy the search returns.
			WriteFileInfo(filename, null, null, DateUtilities.FastNow(), DateUtilities.FastNow().AddDays(1), null, false);

			// temp.Id is the whole file name in the write path and the id prefix in the reuse
			// path. The search matches either form.
			return GetFilePathFromIdOrName(temp.Id);
		}

		public FileData GetFileDataFromPath(AbstractUserContext user, string[] relativeDirectory, string fileName)
		{
			// The exact path is tried first, before any search.
			string filePath = Path.Combine(FileUtilities.BuildDirectoryPath(relativeDirectory), fileName);

			LogConstants.FILE_MAINTENANCE.Debug("Getting File Data for " + fileName + " from : " + filePath);

			if (!File.Exists(filePath))
			{
				// Fallback: a search by name covers files that have been moved to another category
				// folder since the caller built its path.
				filePath = GetFilePathFromIdOrName(fileName);

				if (filePath == null)
				{
					throw new LoggedException("File not found " + fileName);
				}
			}

			byte[] fileData = ReadFileBytes(filePath);

			return new FileData(fileName, fileData);
		}


		/// <summary>
		/// Reads the stream in 16384-byte pieces until Read returns 0, so the whole stream ends up
		/// in memory.
		/// </summary>
		private static byte[] StreamToBytes(Stream s)
		{
			byte[] bytes = new byte[16384];

			using (MemoryStream memStream = new MemoryStream())
			{
				int read;
				while ((read = s.Read(bytes, 0, bytes.Length)) > 0)
				{
					memStream.Write(bytes, 0, read);
				}
				return memStream.ToArray();
			}
		}

		/// <summary>
		/// Loads the whole file. A missing file throws from File.ReadAllBytes.
		/// </summary>
		public byte[] ReadFileBytes(string filePath)
		{
			byte[] bytes = File.ReadAllBytes(filePath);

			return bytes;
		}

		/// <summary>
		/// Appends to the end of the file, creating it if needed. FileShare.Read lets readers open
		/// the file while it is being written. A null or empty path does nothing.
		/// </summary>
		public void WriteToFile(string filePath, byte[] bytes)
		{
			if (!string.IsNullOrEmpty(filePath))
			{
				using (Stream stream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read))
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						writer.Write(bytes);
					}
				}
			}
		}

		/// <summary>
		/// Convenience overload that treats targetFileName as a full path.
		/// </summary>
		internal static void WriteFileInfo(string targetFileName, string typeName, string typeId, DateTime? createdDate = null, DateTime? cleanUpDate = null, DateTime? completedDate = null)
		{
			WriteFileInfo(targetFileName, typeName, typeId, createdDate, cleanUpDate, completedDate, true);
		}

		/// <summary>
		/// Creates or updates the .info beside a data file. With type info and an existing .info it
		/// merges the association. Otherwise it writes a fresh one holding only dates and any
		/// association.
		/// </summary>
		internal static void WriteFileInfo(string targetFileName, string typeName, string typeId, DateTime? createdDate, DateTime? cleanUpDate, DateTime? completedDate, bool nameContainsFullPath)
		{
			// With nameContainsFullPath false, the name is resolved by search. A miss gives null
			// and the method writes nothing.
			string currentFile = nameContainsFullPath ? targetFileName : FileReferenceService.GetFilePathFromIdOrName(targetFileName);
			// Remove the extension since name should be the same.
			currentFile = currentFile?.Replace(INFO_FILE_EXTENSION, "");

			if (!string.IsNullOrEmpty(currentFile))
			{
				LogConstants.FILE_MAINTENANCE.Debug("Updating existing .info file at: " + currentFile);

				FileDataInformation fileDataInfo = null;
				// Merging happens only when both type name and id are given. Without them an
				// existing .info is replaced below.
				if (File.Exists(currentFile + INFO_FILE_EXTENSION) && typeName != null && typeId != null)
				{
					try
					{
						// try 10-times if the .info file throws an IOException
						for (int i = 0; i < 10; i++)
						{
							// TryReadFileDataInfo returns null after an IOException, so up to ten
							// attempts are made. Any other exception ends the loop and is logged
							// below.
							fileDataInfo = TryReadFileDataInfo(currentFile);
							if (fileDataInfo != null)
								break;
						}
					}
					catch (Exception ex)
					{
						LogConstants.FILE_MAINTENANCE.Warn(ex, "There was an issue reading the info file at: " + currentFile + INFO_FILE_EXTENSION);
					}

					// If every read failed, fileDataInfo stays null and the existing .info is left
					// as it was.
					if (fileDataInfo != null)
					{
						FileDataInformation.EntityAssociation newAssociation = new FileDataInformation.EntityAssociation
						{
							TypeId = typeId,
							TypeName = typeName,
							AssociatedDate = DateUtilities.FastNow(),
							CompletedDate = completedDate
						};

						// if this file was changed/saved at least once all the cleanup behavior must be removed
						fileDataInfo.CleanUpDate = null;

						if (fileDataInfo.EntityAssociations == null || fileDataInfo.EntityAssociations.Length == 0)
						{
							LogConstants.FILE_MAINTENANCE.Debug("Adding first entity association for " + typeName + " : " + typeId);
							fileDataInfo.EntityAssociations = new[] { newAssociation };
						}
						else
						{
							bool foundEntryForType = false;
							FileDataInformation.EntityAssociation[] result = new FileDataInformation.EntityAssociation[0];
							foreach (FileDataInformation.EntityAssociation assoc in fileDataInfo.EntityAssociations)
							{
								// An association counts as the same when both TypeId and TypeName
								// match. It is kept once, and its CompletedDate is filled only if
								// it was empty.
								if (assoc.TypeId == typeId && assoc.TypeName == typeName)
								{
									LogConstants.FILE_MAINTENANCE.Debug("Updating Existing Entity Association for " + typeName + " : " + typeId);

									// update association completed date
									if (assoc.CompletedDate == null)
									{
										assoc.CompletedDate = completedDate;
									}

									foundEntryForType = true;
								}
								// Every existing association is copied, so merging never drops
								// entries and only adds the new one when no match was found.
								result = result.Add(assoc);
							}

							if (!foundEntryForType)
							{
								result = result.Add(newAssociation);
							}

							fileDataInfo.EntityAssociations = result;
						}
					}
				}
				else
				{
					LogConstants.FILE_MAINTENANCE.Debug("Writing new .info File at: " + currentFile);
					// A new .info gets an association only when both type name and id are known.
					// That association has no CompletedDate.
					if (typeName != null && typeId != null)
					{
						fileDataInfo = new FileDataInformation
						{
							// new object that we wrote in info file when we know about typeName/typeId
							EntityAssociations = new[]
							{
								new FileDataInformation.EntityAssociation
								{
									TypeName = typeName,
									TypeId = typeId,
									AssociatedDate = DateUtilities.FastNow()
								}
							},
							CreatedDate = createdDate,
							CleanUpDate = cleanUpDate
						};
					}
					else
					{
						fileDataInfo = new FileDataInformation
						{
							// some cases when we don't know entity info so simple object is serialized
							CreatedDate = createdDate,
							CleanUpDate = cleanUpDate
						};
					}
				}

				// Always rewrites the whole .info file, with up to ten attempts. After ten IO
				// failures it gives up without an error.
				if (fileDataInfo != null)
				{
					XmlSerializer ser = XmlSerializerFactory.GetSerializerForType(typeof(FileDataInformation));
					// try 10-times if the .info file throws an IOException
					for (int i = 0; i < 10; i++)
					{
						if (TrySerializeInfoFile(ser, currentFile, fileDataInfo))
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns null after sleeping 100 ms when the file is locked by an IOException. Other
		/// errors, such as a missing .info, propagate to the caller.
		/// </summary>
		internal static FileDataInformation TryReadFileDataInfo(string fullFilePath)
		{
			try
			{
				return FileReferenceService.ReadFileDataInfo(fullFilePath);
			}
			catch (IOException)
			{
				Thread.Sleep(100);
			}

			return null;
		}

		/// <summary>
		/// Takes the data file path and writes to that path plus .info. FileMode.Create truncates
		/// the old content, and FileShare.None keeps others out during the write.
		/// </summary>
		internal static bool TrySerializeInfoFile(XmlSerializer s, string fullFilePath, FileDataInformation fileInfo)
		{
			try
			{
				using (Stream stream = File.Open(fullFilePath + INFO_FILE_EXTENSION, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					s.Serialize(stream, fileInfo);
				}

				return true;
			}
			catch (IOException)
			{
				// The short sleep gives another holder of the file time to release it before the
				// caller retries.
				Thread.Sleep(100);
			}

			return false;
		}

		/// <summary>
		/// Writes the fileInfo object to disk in the location specified
		/// </summary>
		/// <param name="fullFilePath"></param>
		/// <param name="fileInfo"></param>
		internal static void WriteFileInfo(string fullFilePath, FileDataInformation fileInfo)
		{
			XmlSerializer ser = XmlSerializerFactory.GetSerializerForType(typeof(FileDataInformation));
			// try 10-times if the .info file throws an IOException
			for (int i = 0; i < 10; i++)
			{
				if (TrySerializeInfoFile(ser, fullFilePath, fileInfo))
					break;
			}
		}

		/// <summary>
		/// Reads the .info file and returns the FileDataInfo object
		/// </summary>
		/// <param name="fileNameWithPath"></param>
		/// <returns></returns>
		public static FileDataInformation ReadFileDataInfo(string fileNameWithPath)
		{
			// allow finding file in a directory by a file name
			if (!fileNameWithPath.EndsWith(INFO_FILE_EXTENSION))
			{
				// Accepts either the data path or the .info path.
				fileNameWithPath += INFO_FILE_EXTENSION;
			}

			// If the file doesn't exist, try giving the origional file name path to have it find the new path, then add the .info suffix
			if (!File.Exists(fileNameWithPath))
			{
				if (
					FileReferenceService.GetFilePathFromIdOrName(
						Path.GetFileName(fileNameWithPath), searchAllDirectories: false) != null)
				{
					fileNameWithPath += INFO_FILE_EXTENSION;
				}
				else
				{
					// Thrown when the search by file name finds nothing.
					throw new Exception("Could not find the .info file");
				}
			}

			LogConstants.FILE_MAINTENANCE.Debug("Reading file info from: " + fileNameWithPath);

			XmlSerializer ser = XmlSerializerFactory.GetSerializerForType(typeof(FileDataInformation));
			// FileShare.None means a concurrent read or write gets an IOException, which
			// TryReadFileDataInfo turns into a retry.
			using (Stream fileStream = File.Open(fileNameWithPath, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				return ser.Deserialize(fileStream) as FileDataInformation;
			}
		}

		/// <summary>
		/// Moves legacy single TypeName and TypeId metadata into the association-list format.
		/// </summary>
		public FileDataInformation ConvertFileInfoToNewFormat(string infoPath, FileDataInformation fileDataInformation)
		{
			string typeName = fileDataInformation.TypeName;
			string typeId = fileDataInformation.TypeId;

			LogConstants.FILE_MAINTENANCE.Debug("Converting " + infoPath + " to new format");

			//Delete the file and write a new one
			DeleteFileByPath(infoPath);
			// The type is looked up by its full name to get a completion date. Types other than
			// flow data and assignments give null.
			WriteFileInfo(infoPath, typeName, typeId, DateUtilities.FastNow(), null, GetCompletedDateFromEntity(typeId, TypeUtilities.FindTypeByFullName(typeName)), true);

			return ReadFileDataInfo(infoPath);
		}

		/// <summary>
		/// A missing file is skipped without error. Each delete is retried up to ten times on
		/// IOException, and other exceptions propagate.
		/// </summary>
		public void DeleteFileByPath(string fileFullName, bool deleteInfoFile = true)
		{
			// Sometimes files are locked momentarily by the system so we'll try a few times to ensure access.
			const int maxIOExceptionRetries = 10;
			if (File.Exists(fileFullName))
			{
				for (int i = 0; i < maxIOExceptionRetries; i++)
				{
					try
					{
						LogConstants.FILE_MAINTENANCE.Debug("Deleting " + fileFullName);
						File.Delete(fileFullName);
						break; // break out of the retry loop if it was a success
					}
					catch (IOException e)
					{
						FileReferenceHandler.Sleep(i, e);
					}
				}
			}

			// The sidecar is removed unless the caller passes false, as WriteFile does so the
			// metadata outlives the rewrite.
			if (deleteInfoFile && File.Exists(fileFullName + INFO_FILE_EXTENSION))
			{
				for (int i = 0; i < maxIOExceptionRetries; i++)
				{
					try
					{
						LogConstants.FILE_MAINTENANCE.Debug("Deleting " + fileFullName + INFO_FILE_EXTENSION);
						File.Delete(fileFullName + INFO_FILE_EXTENSION);
						break; // break out of the retry loop if it was a success
					}
					catch (IOException e)
					{
						FileReferenceHandler.Sleep(i, e);
					}
				}
			}
		}

		/// <summary>
		/// Gives the two shard folder names from the first two characters: "ab12_x.pdf" gives
		/// ["a","b"]. A null name throws NullReferenceException.
		/// </summary>
		public static string[] GetRelativeDirForFile(string idOrName)
		{
			// One-character names cannot produce two shard folders, so they are rejected.
			if (idOrName.Length < 2)
			{
				throw new Exception("Attempting to get the relative directory for file: " + idOrName + " which is less than 2 characters. The File Storage system relies on file names with more than 2 characters. The File Name should always contain a GUID_ prefix.");
			}

			string dir = idOrName.Substring(0, 2);

			List<string> results = new List<string>();
			foreach (char c in dir)
			{
				results.Add(c.ToString());
			}
			return results.ToArray();
		}

		public FileData DownloadJmeterScript(AbstractUserContext userContext, string componentRegistrationId, string postUrl,
			string postData)
		{
			VelocityContext context = new VelocityContext();
			// The URL is split into host, scheme, path and port for the template. new Uri throws
			// on a relative or malformed URL.
			Uri requestUri = new Uri(postUrl);

			string domain = requestUri.Host;
			string protocol = requestUri.Scheme;
			string path = requestUri.LocalPath;
			string port = requestUri.Port.ToString();
			ElementRegistration test = ConfigurationStorageService.Instance.GetByID(userContext, componentRegistrationId);
			// Credentials are left empty, and the loop and thread counts are both set to "10" in
			// the template.
			context.Put("userid", "");
			context.Put("password", "");
			context.Put("LoopCount", "10");
			context.Put("ThreadCount", "10");
			context.Put("PostDataWithSession", postData);
			context.Put("TestName", test.Name);
			context.Put("URLDomain", domain);
			context.Put("URLPath", path);
			context.Put("URLProtocol", protocol);
			context.Put("Port", port);
			string scriptFile = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.JMeterTemplate.vm");
			// The random GUID plus underscore prefix gives the name a unique id for the shard
			// folders. ASCII encoding turns any non-ASCII character into '?'.
			return this.WriteTempFile(userContext, $"{Guid.NewGuid()}_jmeter.jmx", DateUtilities.FastNow(), ASCIIEncoding.ASCII.GetBytes(scriptFile), false).Data;
		}

		public FileData DownloadPostmanCollection(AbstractUserContext userContext, string componentRegistrationId, string postUrl, string postData)
		{
			VelocityContext context = new VelocityContext();
			Uri requestUri = new Uri(postUrl);

			string domain = requestUri.Host;
			string protocol = requestUri.Scheme;
			string path = requestUri.LocalPath;
			string port = requestUri.Port.ToString();
			ElementRegistration test = ConfigurationStorageService.Instance.GetByID(userContext, componentRegistrationId);
			context.Put("PostUrl", postUrl);
			// The post data is escaped as JSON string content so quotes and backslashes cannot
			// break the template output.
			context.Put("PostDataWithSession", System.Text.Json.JsonEncodedText.Encode(postData, System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping));
			context.Put("TestName", test.Name);
			context.Put("URLDomain", domain);
			context.Put("URLProtocol", protocol);
			context.Put("Port", port);

			// The leading slash is dropped before splitting: the path "/api/run" becomes
			// "\"api\",\"run\"" for the template's path array.
			string[] pathPieces = path.Substring(1).Split('/');
			string pathArray = string.Join(",", pathPieces.Select(p => "\"" + p + "\""));
			context.Put("Path", pathArray);

			string scriptFile = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.PostmanTemplate.vm");
			// Written through WriteTempFile, so the file gets a .info with a one-day clean-up
			// date.
			return this.WriteTempFile(userContext, $"{Guid.NewGuid()}_postman.json", DateUtilities.FastNow(), ASCIIEncoding.ASCII.GetBytes(scriptFile), false).Data;
		}

		#endregion
	}
}
