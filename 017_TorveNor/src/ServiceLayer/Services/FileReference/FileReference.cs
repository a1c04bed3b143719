/*
 * Wraps a stored upload, identified by an id plus a name, size and timestamp, as a value that flow
 * data can carry and read. Reading Data fetches the whole file through FileReferenceService and
 * caches the result per thread. Three hooks tie the file to its owners. When the value is added to
 * flow data, the file moves into the flow data directory and is associated with the current flow's
 * tracking id and its assignments. Before a write, entity associations are added if external
 * writing is on. When an assignment completes, a file info record is written for that assignment.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Text;
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    [DataContract]
    public class FileReference : IAddedToFlowData, IBeforeWrite, IAssignmentWithFileCompleted
    {
        private string id;
        private string fileName;
        private int size;
        private DateTime fileDateTime;

        /// <summary>
        /// Sets or gets the ID of the file
        /// </summary>
        [DataMember, WritableValue]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Sets or gets the name of the file
        /// </summary>
        [DataMember, WritableValue]
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Sets or gets the size of the file
        /// </summary>
        [DataMember, WritableValue]
        public int Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }


        /// <summary>
        /// Sets or gets the file's date and time
        /// </summary>
        [DataMember, WritableValue]
        public DateTime FileDateTime
        {
            get
            {
                return fileDateTime;
            }
            set
            {
                fileDateTime = value;
            }
        }

        /// <summary>
        /// Reads the entire file, from offset 0 for Size bytes, once per thread and reference
        /// object, then serves it from fileCache. A missing file becomes a placeholder FileData
        /// that is cached too, so later reads on the same thread return the placeholder and not a
        /// fresh lookup.
        /// </summary>
        public FileData Data
        {
            get
            {
                // ThreadVariable holds the dictionary per thread, so each thread creates its own
                // on first use.
                if (fileCache.Value == null)
                    fileCache.Value = new Dictionary<FileReference, FileData>();
                FileData ret = null;

                if (fileCache.Value.TryGetValue(this, out ret))
                {
                    return ret;
                }
              
                try
                {
                    ret = FileReferenceService.Instance.GetData(UserContextHolder.GetCurrent(), this, 0, Size);
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    new Log("System" ).Warn(ex, fileName + " does not exist.");
                    ret = new FileData("file_not_found.txt", Encoding.ASCII.GetBytes("File Not Found!"));
                }

                fileCache.Value[this] = ret;

                return ret;
            }
        }

        public string FileURL
        {
            get
            {
                return FileReferenceService.Instance.GetDirectDownloadURL(UserContextHolder.GetCurrent(), this.Id);
            }
        }

        /// <summary>
        /// The path is looked up from Id and FileDateTime. ProcessValueAddedToFlowData returns at
        /// once if no file is found.
        /// </summary>
        public void ValueAdded()
        {
            // Move the temp file to the flow data directory
            ProcessValueAddedToFlowData(FileReferenceService.GetFilePathFromIdOrName(this.Id, this.FileDateTime, false, true));
        }

        /// <summary>
        /// Static and per-thread, so cached file contents are shared by every FileReference read on
        /// the same thread and are never evicted in the code shown.
        /// </summary>
        private static ThreadVariable<Dictionary<FileReference, FileData>> fileCache = new ThreadVariable<Dictionary<FileReference, FileData>>("FileReferenceToData");

        public void BeforeWrite()
        {
            if (ExternalFileDataWriter.ShouldExternalWrite())
                FileReferenceService.Instance.AddEntityAssociations(null, this.id, null);
        }

        private void ProcessValueAddedToFlowData(string filePath)
        {
            // ensure we have a file
            if (filePath == null)
                return;

            // The form's tracking id takes priority. The engine lookup is null-safe because
            // GetCurrentEngine(false) may yield no engine. With neither present, the file stays
            // where it is.
            var flowTrackingId = Design.Form.FormService.CurrentFlowTrackingId ?? Design.Flow.FlowEngine.GetCurrentEngine(false)?.FlowTrackingID;

            if (flowTrackingId != null)
            {
                var associatedDir = FileReferenceService.GetRelativeDirForFile(this.Id);
                // The destination is FlowDataDir followed by the file's relative subdirectories
                // for this Id.
                var destDir = StringUtils.MergeStringArrays(new string[] { FileReferenceService.FlowDataDir }, associatedDir);

                // The moved path is used from here on, so the assignment association refers to the
                // file's new location.
                filePath = FileReferenceService.Instance.MoveFileAndAssociateToEntity(filePath, destDir,
                            typeof(Design.Flow.Service.Execution.FlowStateStorageData), flowTrackingId, this.Id);

                FileReferenceService.Instance.AssociateWithAssignments(filePath);
            }
        }

        /// <summary>
        /// The current time is passed as the completion date and is also used inside WriteFileInfo
        /// as its own timestamp.
        /// </summary>
        public void OnAssignmentCompleted(string assignmentId)
        {
            this.ProcessCompletedAssignment(assignmentId, DateUtilities.FastNow(), FileReferenceService.GetFilePathFromIdOrName(this.Id, this.FileDateTime, false, true));
        }

        private void ProcessCompletedAssignment(string assignmentId, DateTime? completedDate, string filePath)
        {
            FileReferenceService.WriteFileInfo(filePath, typeof(Assignments.Assignment).FullName, assignmentId, DateUtilities.FastNow(), null, completedDate, true);
        }
    }
}
