/*
 * Data contract holding a file name, key, content-change flag, current and next storage state, an
 * optional time for the next state and a last timestamp; each property is a DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTec.Data.DataStore;

[DataContract]
public class DataStoreChange
{
    [DataMember]
    public string FileName { get; set; }
    [DataMember]
    public string Key { get; set; }
    [DataMember]
    public bool ContentChange { get; set; }
    [DataMember]
    public StorageState StorageState { get; set; }
    [DataMember]
    public StorageState NextState { get; set; }
    [DataMember]
    public DateTime? NextStateTime { get; set; }
    [DataMember]
    public DateTime LastDateTime { get; set; }
}
