/*
 * Stores a profiler session as an ORM entity in the profiler folder, with the session kept as
 * serialized bytes next to an id and a session id. The ProfileSession property deserializes those
 * bytes with DataContractSerializer on every read and ignores writes. Users act on a record
 * through three actions: view it as text, download the raw bytes as XML, or load it into
 * ProfilerService with "Use". ProfileResultsWrapper is a small serializable holder for an id, a
 * name and a session id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Text.Json;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.Utilities.Profiler.Control {
    [Exportable, ORMEntity, Writable]
    [DataContract]
    public class ProfileResults : AbstractFolderEntity {
        [ORMPrimaryKeyField, WritableValue]
        string id;
        [ORMField, WritableValue]
        byte[] resultData;
        [ORMField, WritableValue]
        string sessionId;

        public ProfileResults() {
            // Every new instance, including one made by the parameterless path used for loading,
            // starts in the profiler folder.
            EntityFolderID = Constants.PROFILER_FOLDER_ID;
        }

        [DataMember]
        public string Id {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// These bytes carry no DataMember, so the data contract exposes the session through
        /// ProfileSession instead of the raw array.
        /// </summary>
        [ExcludeInDescription]
        public byte[] ResultData {
            get { return this.resultData; }
            set { this.resultData = value; }
        }
        [DataMember]
        public string SessionId {
            get { return this.sessionId; }
            set { this.sessionId = value;}
        }

        /// <summary>
        /// The getter deserializes ResultData each time it is read, and the empty setter drops
        /// incoming values, so the stored session changes only through ResultData.
        /// </summary>
        [DataMember]
        [WritableValue]
        public ProfileSession ProfileSession {
            get { return this.GetProfileSession(); }
            set {  }
        }

        /// <summary>
        /// Any failure, including a null ResultData that MemoryStream rejects or bytes that are not
        /// a ProfileSession, is logged at Info level and returns null. Callers must handle a null
        /// session.
        /// </summary>
        public ProfileSession GetProfileSession() {
            try {
                DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(ProfileSession));
                MemoryStream memoryStream = new MemoryStream(ResultData);
                return (ProfileSession)dataContractSerializer.ReadObject(memoryStream);
            }
            catch (Exception ex) {
                this.log.Info(ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// The whole entity, including the bytes, is stored through the ORM.
        /// </summary>
        public void SaveProfileResults() {
            new ORM<ProfileResults>().Store(this);
        }
        readonly Log log = new Log(nameof(ProfileResults));
        /// <summary>
        /// Gets the actions we can apply to this entity
        /// </summary>
        /// <param name="userContext">Current user context</param>
        /// <param name="types">Entity Action Types</param>
        /// <returns>Actions registered</returns>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types) {
            List<BaseActionType> retVal = new List<BaseActionType>();
            // Both download actions pair a callback with a file name. The text view renders the
            // session, while the XML download returns the stored bytes unchanged.
            retVal.Add(new DownloadFileAction("Open Text View", "", new InvokeServiceMethodWithReturn<FileData>(OpenFile), new FileInfoData(new FileInfo("profile.txt"))));
            retVal.Add(new DownloadFileAction("Download Profile data", "", new InvokeServiceMethodWithReturn<FileData>(OpenFileXML), new FileInfoData(new FileInfo("profile.xml"))));
            retVal.Add(new SimpleAction("Use", "", UseThis));
            string uri = PortalHelper.GetAbsolutePath(string.Format("?ProfileSessionID={0}", this.id));
            return retVal.ToArray();
        }
        private void UseThis(AbstractUserContext usercontext, string entityid) {
            // Passes this record's bytes to ProfilerService.LoadXML. The profiling report sources
            // read whatever GetLoadedSession returns.
            ProfilerService.LoadXML(this.ResultData);
        }
        private FileData OpenFile(AbstractUserContext usercontext, string entityid) {
            // This calls LoadXML just as Use does, then turns GetLoadedSession into UTF-8 text for
            // the file.
            ProfilerService.LoadXML(this.ResultData);
            return new FileData("profile.txt", System.Text.Encoding.UTF8.GetBytes(ProfilerService.GetAsText(ProfilerService.GetLoadedSession())));
        }

        private FileData OpenFileXML(AbstractUserContext usercontext, string entityid) {
            return new FileData("profile.xml", this.ResultData);
        }
    }

    [DataContract]
    [Writable]
    public class ProfileResultsWrapper {
        public ProfileResultsWrapper() { }

        /// <summary>
        /// Sets the three values as given, and the parameterless constructor leaves them null.
        /// </summary>
        public ProfileResultsWrapper(string id, string name, string sessionId) {
            this.Id = id;
            this.Name = name;
            this.SessionId = sessionId;
        }
        
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string SessionId { get; set; }
    }

}
