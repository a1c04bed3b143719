/*
 * Delegates and enums for context provider events: label placement, change kind, and how an edit
 * ended.
 */
using System.Runtime.Serialization;


namespace TorveNor.Design.Properties
{
    public delegate void ContextProviderEventHandler(IContextProvider sender, ContextProviderEventArgs args);
    public delegate void ContextProviderEditCompleteEventHandler(IContextProvider sender, ContextProviderEditCompleteEventArgs args);

    [DataContract]
    public enum ContextPropertyNodeLabelPosition   
    {        
        [EnumMember]
        Unspecified,
        [EnumMember]
        Top,
        [EnumMember]
        Left,
        [EnumMember]
        None
    }

    public enum ContextProviderEventType
    {
        /// <summary>
        /// Add starts at 1, so the default value 0 of this enum matches no named member.
        /// </summary>
        Add = 1,
        Update = 2,
        Delete = 3
    }

    public enum EditCompleteType
    {
        Saved,
        Canceled
    }
   
}
