/*
 * Keeps the server-side copy of the file this download component offers and exchanges it with the
 * client and with saved session state. FileOutputType selects one of two stores. In FileReference
 * mode the file is held in ServerFileReference and read through FileReferenceService. In other
 * modes the file lives in _serverFileDatas, a list of (component id, FileData) tuples. The
 * ServerData setter, the ClientData setter and SetServerStateData all write into whichever store
 * is active, and GetFileData and GetServerStateData read it back. The ClientData getter builds its
 * payload from the download properties (DownloadFileName, DownloadFileID and so on), not from that
 * store.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities.FormDesignerModel.PropertyEditors;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ObjectBrokerClasses.Validation;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Security;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileStore;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using static TorveNor.ServiceLayer.Services.FileReference.FileReferenceService;
using NorbeTix.UI.Core.Controllers;
using NorbeTix.UI.Core.Forms;
using TorveNor.Utilities;
using System.Xml;
using Path = System.IO.Path;

namespace Welnotec.Components
{
	public partial class SilverFileDownload : BaseFileDownloadControl, IComponentQuickEdit, IComponentReplacement, IControlDataToClientDataConverter,  IGetFileDetails, ISilverFormDataConsumer, IDataConsumer
	{      
        public override ValidationIssue[] GetValidationIssues()
        {
            // The base result may be null, so it is replaced with an empty array before being
            // handed to the List constructor, which does not accept null.
            var validations = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // DataName is required only when StaticInput is off, because only then is the file
            // looked up by that name.
            if(string.IsNullOrEmpty(this.DataName) && !this.StaticInput)
            {
                validations.Add(new ValidationIssue(this, "DataName is required", null, TorveNor.BreakLevel.Fatal, "DataName"));
            }
            
            return validations.ToArray();
        }

        /// <summary>
        /// The getter always returns null, so this property only carries data inward. The setter
        /// reads just the entry keyed by DataName and ignores every other key.
        /// </summary>
        [PropertyHidden]
        public virtual IDictionary<string, object> ServerData
        {
            get
            {
                return null;
            }
            set
            {
                // A null dictionary, or one without a DataName key, leaves both stores exactly as
                // they were.
                if (value != null && value.ContainsKey(DataName))
                {
                    var serverData = value[DataName];
                    // In FileData mode there is at most one tuple per ComponentId. A non-null
                    // value replaces that tuple or appends one, and a null value removes it.
                    if (FileOutputType != OutputType.FileReference) //FileData comparisons
                    {
                        if (_serverFileDatas == null)
                        {
                            _serverFileDatas = new List<Tuple<string, FileData>>();
                        }

                        if (serverData != null)
                        {
                            var index = _serverFileDatas.FindIndex(t => t.Item1 == ComponentId);
                            if (index >= 0)
                            {
                                // Because of the "as" cast, a value that is not a FileData is
                                // stored as a null FileData instead of removing the entry.
                                _serverFileDatas[index] = new Tuple<string, FileData>(ComponentId, serverData as FileData);
                            }
                            else
                            {
                                _serverFileDatas.Add(new Tuple<string, FileData>(ComponentId, serverData as FileData));
                            }
                        }
                        else
                        {
                            _serverFileDatas.RemoveAll(t => t.Item1 == ComponentId);
                        }
                    }
                    else //FileReference comparisons
                    {
                        // A value of any other type is cast to null, which clears the stored
                        // reference.
                        ServerFileReference = serverData as FileReference;
                    }
                }
            }
        }

        
        [PropertyHidden]  
        public virtual DataPair[] ClientData 
        {
            get
            {
                bool isDownloadEnabled = NorbeTix.UI.Utilities.ControlHelper.IsKnown(DataName);
                if (!isDownloadEnabled || DownloadFileName == null)
                {
                    // The reply is one pair named ComponentId that wraps the file-key pair. Here
                    // that inner pair is null, so the client is told there is nothing to download.
                    return new DataPair[] { new DataPair(ComponentId, new DataPair(to_be_downloaded_file_key, null)) };
                }
                // The full reply nests five pairs under ComponentId: file name, file id, link
                // flag, link text and file type.
                return new DataPair[] { new DataPair(ComponentId, 
                    new DataPair(to_be_downloaded_file_key, DownloadFileName), 
                    new DataPair(DOWNLOAD_FILEID, DownloadFileID.UniqueId), 
                    new DataPair(IS_DOWNLOAD_LINK, IsDownloadLink),  
                    new DataPair(LINK_TEXT, LinkText), 
                    new DataPair(DOWNLOAD_FILETYPE, DownloadFileType)) };
            }
            set
            {
                if (value != null)
                {
                    if (FileOutputType != OutputType.FileReference) //FileData comparisons
                    {
                        // DataName is compared with the pair names the client sends. In FileData
                        // mode a missing pair removes this component's entry and adds nothing.
                        var newData = value.FirstOrDefault(t => t.Name == DataName);
                        if(newData == null)
                        {
                            _serverFileDatas?.RemoveAll(t => t.Item1 == ComponentId);
                        }
                        var clientFileData = newData?.OutputValue as FileData;
                        // If the list is empty or missing, the client's file seeds it as this
                        // component's only entry.
                        if ((_serverFileDatas == null || _serverFileDatas.Count == 0) && clientFileData != null)//if we don't have any server data and client provided data, set it
                        {
                            _serverFileDatas = new List<Tuple<string, FileData>>();
                            _serverFileDatas.Add(new Tuple<string, FileData>(ComponentId, clientFileData));
                        } 
                        else if(clientFileData != null)
                        {
                            // Matching uses file name and length, not the component id. Example:
                            // the list holds ("c1", a.pdf, 100) and the client sends a.pdf with
                            // length 100. Index 0 is then replaced with a tuple tagged with this
                            // ComponentId. If the client sends b.pdf with length 200 instead, this
                            // component's own tuple is removed and a new one is appended.
                            var index = _serverFileDatas.FindIndex(t => t.Item2.FileName == clientFileData.FileName && t.Item2.Length == clientFileData.Length);
                            if (index >= 0)
                            {
                                _serverFileDatas[index] = new Tuple<string, FileData>(ComponentId, clientFileData);
                            } 
                            else
                            {
                                _serverFileDatas.RemoveAll(t => t.Item1 == ComponentId);
                                _serverFileDatas.Add(new Tuple<string, FileData>(ComponentId, clientFileData));
                            }
                        } 
                    } 
                    else //FileReference comparisons
                    {
                        var newData = value.FirstOrDefault(t => t.Name == DataName);
                        if(newData == null)
                        {
                            ServerFileReference = null;
                        }
                        // Only a FileReference value replaces the reference. A value of another
                        // type leaves the previous reference in place.
                        if (newData != null && newData.OutputValue is FileReference) 
                        {
                            ServerFileReference = newData.OutputValue as FileReference;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Declares a single input named by the dataName field, typed FileData or FileReference to
        /// match the output mode. It returns null when StaticInput is on or DataName is empty.
        /// </summary>
        public virtual DataDescription[] InputData 
        { 
            get
            {
                if (!this.StaticInput && !string.IsNullOrEmpty(this.DataName))
                {
                    if(this.FileOutputType != OutputType.FileReference) //normal input
                    {
                        return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileData)), this.dataName, true, false, true) };
                    } else
                    {
                        return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileReference)), this.dataName, true, false, true) };
                    }
                }
                return null;
            }
        }

        public FileData GetFileData(string fileId)
        {
            // In FileReference mode the file is fetched by fileId under a SystemUserContext, and
            // only its Data is returned.
            if (this.FileOutputType == OutputType.FileReference)
            {
                var f = FileReferenceService.Instance.GetFile(new SystemUserContext(), fileId).Data;
                return f;
            }
            // When this component has no entry, null is returned. The fileId argument is ignored
            // in FileData mode.
            return _serverFileDatas?.FirstOrDefault(t => t.Item1 == ComponentId)?.Item2;
        }

        public DataPair[] GetServerStateData()
        {
            // A FileData-mode component whose list is still null also takes the else branch below.
            if (FileOutputType != OutputType.FileReference && _serverFileDatas != null)
            {
                // The ComponentId pair holds one (id, FileData) pair per tuple. SetServerStateData
                // reads back exactly this shape and uses each pair name as the tuple key.
                return new DataPair[]{
                    new DataPair(ComponentId, _serverFileDatas.Select(t => new DataPair(t.Item1, t.Item2)).ToArray()), //id, object with that id
                    new DataPair(DOWNLOAD_FILEID, DownloadFileID.UniqueId),
                    new DataPair(DOWNLOAD_FILETYPE, DownloadFileType),
                    };
            } 
            else
            {
                // With no file id set, an empty array is returned, so no ComponentId entry is
                // saved.
                if (string.IsNullOrEmpty(DownloadFileID.UniqueId)) //making sure we have a file to return
                {
                    return new DataPair[0];
                }
                var f = FileReferenceService.Instance.GetFile(new SystemUserContext(), DownloadFileID.UniqueId);
                // Here the ComponentId pair holds the whole object returned by GetFile, not its
                // Data.
                return new DataPair[] { new DataPair(ComponentId, f), 
                    new DataPair(DOWNLOAD_FILEID, DownloadFileID.UniqueId),
                    new DataPair(DOWNLOAD_FILETYPE, DownloadFileType),
                    };
            }
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // If ComponentId is missing, neither store is touched.
            if(serverStateData.ContainsKey(ComponentId)) //this should always be filedata[], the other one is internal for file usage, but not to set server state data!
            {
                var serverData = serverStateData[ComponentId] as DataPair[];
                if(FileOutputType != OutputType.FileReference) //normal input
                {
                    if (_serverFileDatas == null)
                    {
                        _serverFileDatas = new List<Tuple<string, FileData>>();
                    }
                    // Entries are merged by pair name and never cleared. Tuples for names that are
                    // not in the saved data are kept, and pairs with a null or empty name are
                    // skipped.
                    foreach (var t in serverData)
                    {
                        var fileData_name = t.Name;
                        var fileData = t.OutputValue as FileData;
                        if (fileData_name != null && fileData_name != "")
                        {
                            var index = _serverFileDatas.FindIndex(f => f.Item1 == fileData_name);
                            if (index >= 0)
                            {
                                _serverFileDatas[index] = new Tuple<string, FileData>(fileData_name, fileData as FileData);
                            }
                            else
                            {
                                _serverFileDatas.Add(new Tuple<string, FileData>(fileData_name, fileData as FileData));
                            }
                        }
                    }
                } else
                {
                    // In FileReference mode only the first pair is used. A value that is not a
                    // FileReference sets the reference to null.
                    var firstValue = serverData.FirstOrDefault();
                    if (firstValue != null)
                    {
                        this.ServerFileReference = firstValue.OutputValue as FileReference;
                    }
                }
            }
        }
        /// <summary>
        /// Both names come from the one quick-edit string. Example: "Invoice" with a
        /// QuickComponentName of "File Download" gives the ComponentName "Invoice [File Download]".
        /// </summary>
        public virtual void SetQuickEditValue(string value)
        {
            DataName = value;
            ComponentName = value + " [" + QuickComponentName + "]";
        }
        public override bool LocalizedContent { get => base.LocalizedContent; set => base.LocalizedContent = value; }

        public virtual bool CanGenerateLabel
        {
            get
            {
                return true;
            }
        }
        public virtual string EditorWatermark
        {
            get
            {
                return "Set Data Name";
            }
        }

        /// <summary>
        /// Explicit interface member, so it is reachable only through IComponentReplacement. The
        /// empty array means no properties are listed for merging.
        /// </summary>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[] { };
        }
    }
}
