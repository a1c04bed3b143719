/*
 * Stores one saved personalization as an ORM entity: its scope and user scope, owner and saving
 * accounts, creation and last-access times, name, folder, page and part ids, and a list of data
 * pairs. The data pairs are not an ORM field themselves. BeforeSave packs them into the
 * serializedData byte field, and AfterRead unpacks them back into Data. CheckBeforeImport sets a
 * flag that makes the next BeforeSave skip that packing once.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page.Personalization
{
    [DataContract, ORMEntity, Writable]
    public class Personalization : BaseORMEntity, IImportable
    {
        [DataMember, ORMField, WritableValue]
        public PersonalizationScope Scope { get; set; }
        
        [ORMPrimaryKeyField, WritableValue]
        private string id;
        [DataMember]
        public string Id
        {
            get { return id; }
            set { this.id = value; }
        }

        [ORMField, WritableValue]
        private string accountId;
        [DataMember]
        public string AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }

        /// <summary>
        /// Set to the current time when the object is constructed; lastAccess below is set the same
        /// way.
        /// </summary>
        [ORMField, WritableValue]
        private DateTime createdOn = DateUtilities.Now();
        [DataMember]
        public DateTime CreatedOn
        {
            get { return createdOn; }
            set { createdOn = value; }
        }

        [ORMField, WritableValue]
        private string savedByAccountId;
        [DataMember]
        public string SavedByAccountId
        {
            get { return savedByAccountId; }
            set { savedByAccountId = value; }
        }

        [ORMField, WritableValue]
        private DateTime lastAccess = DateUtilities.Now();
        [DataMember]
        public DateTime LastAccess
        {
            get { return lastAccess; }
            set { lastAccess = value; }
        }

        [ORMField, WritableValue, DataMember]
        public string Name { get; set; }

        [ORMField, WritableValue, DataMember]
        public PersonalizationUserScope UserScope { get; set; } = PersonalizationUserScope.User;

        [ORMField, WritableValue]
        private string folderId;
        [DataMember]
        public string FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }

        [ORMField, WritableValue]
        private string pageId;
        [DataMember]
        public string PageId
        {
            get { return pageId; }
            set { pageId = value; }
        }

        [ORMField, WritableValue]
        private string partId;
        [DataMember]
        public string PartId
        {
            get { return partId; }
            set { partId = value; }
        }

        /// <summary>
        /// Only this byte form of the data pairs is an ORM field; the data field below is filled
        /// from it and written back to it.
        /// </summary>
        [ORMField, WritableValue]
        private byte[] serializedData;
        private DataPair[] data;

        [DataMember]
        public DataPair[] Data
        {
            // Never returns null: an unset array reads as an empty one, so SerializeData writes an
            // empty list rather than null.
            get { return data ?? new DataPair[0]; }
            set { this.data = value; }
        }
        

        public override void BeforeSave()
        {
            // Import path: clears the flag and returns before serializing and before
            // base.BeforeSave. Only the one save that follows CheckBeforeImport is affected.
            if(importing)
            {
                importing = false;
                return;
            }

            this.SerializeData();
            base.BeforeSave();
        }

        public override void AfterRead()
        {
            base.AfterRead();
            // Runs after the base read handling, so Data is rebuilt from serializedData on every
            // read.
            this.DeserializeData();
        }

        public void ImportEntityCompleted()
        {}

        private bool importing;

        public void CheckBeforeImport()
        {
            importing = true;
        }

        private void SerializeData()
        {
            // Wraps the array in a single DataPair under the key "data"; DeserializeData reads
            // back exactly this shape.
            DataPair dd = new DataPair("data", this.Data);
            this.serializedData = WritableHelper.Write(dd);
        }

        private void DeserializeData()
        {
            DataPair dd = WritableHelper.Read<DataPair>(this.serializedData);
            // If OutputValue is not a DataPair array, the as-cast gives null, and Data then reads
            // as empty.
            this.Data = dd.OutputValue as DataPair[];
        }
    }
}
