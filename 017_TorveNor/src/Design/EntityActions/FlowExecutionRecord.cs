/*
 * Stores one flow run as an ORM entity in the flow's folder, and the record is never indexed. The
 * constructor names the record after the flow, the triggering user and the time. After each save,
 * it sends a folder-entities-changed event to the record's folder that lists this record's id.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;

namespace TorveNor.Design.EntityActions
{
    [ORMEntity]
    [Writable()]
    [DataContract]
    public class FlowExecutionRecord : AbstractFolderEntity, INotifyPropertyChanged, INeverIndex
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        string id;
        /// <summary>
        /// Wraps the ORM primary key field id. Unlike FlowId, setting it raises no PropertyChanged.
        /// </summary>
        [DataMember]
        public string EntityId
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
       
        [WritableValue]
        [ORMField]
        string flowId;
        [DataMember]
        public string FlowId
        {
            get { return flowId; }
            // Raises PropertyChanged named "FlowId". The constructor writes the field directly, so
            // no event fires during construction.
            set
            {
                flowId = value;
                OnPropertyChanged(nameof(FlowId));
            }
        }

        public FlowExecutionRecord()
        {
        }

   
        public FlowExecutionRecord(Flow.Flow flow, string user)
        {
            flowId = flow.Id;
            this.EntityFolderID = flow.FolderId;
            // DateTime.Now gives server local time, formatted by the current culture when
            // interpolated.
            this.EntityName = $"{flow.Name} Triggered by {user} on {DateTime.Now}";
        }

        public override void AfterSave()
        {
            var folderId = EntityFolderID;
            // The notification goes out before base.AfterSave runs, and it carries only this
            // record's id.
            ClientEventsService.SendEvent(folderId, new FolderEntitiesChangedNotification()
            {
                FolderId = EntityFolderID,
                UpdatedEntityIDs = new string[]
                {
                    id
                }
            });

            base.AfterSave();
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
