namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The available folder types.
    /// </summary>
    public enum SystemFolder
    {
        /// <summary>
        /// The "Default" folder type. This is where system configuration, implementation servers, and log misc are go.
        /// </summary>
        System,

        /// <summary>
        /// This folder is where Users that can log in are managed.
        /// </summary>
        Accounts,
        /// <summary>
        /// This is where Groups are stored
        /// </summary>
        Groups,

        /// <summary>
        /// Values are positional from System = 0, so Settings is 3 and inserting a member shifts
        /// every later value.
        /// </summary>
        Settings,

        /// <summary>
        /// This folder holds "IProtocol's", which are items that take on responsibilities like message queueing or ad hoc rule execution.
        /// </summary>
        Protocols,

        /// <summary>
        /// ServicesProtocols and ManagerProtocols come right after Protocols, with values 5 and 6.
        /// </summary>
        ServicesProtocols,

        ManagerProtocols,
        /// <summary>
        /// Entity definitions
        /// </summary>
        DataStructures,

        Components,

        /// <summary>
        /// In this folder are log files, decisions flows, services, agent sets and entities are moved to this folder upon a delete. When the RecycleBin is empty items are
        /// completely deleted. 
        /// </summary>
        RecycleBin,

        Users,

        Modules,

        CommonDataElements,

        ExternalServices,

        UserDefinedFolderTypes,

        FlowManagement,

        FlowData,

        FlowAssignments,

        /// <summary>
        /// Images is last, with value 18. Append new folders after it so existing values stay the
        /// same.
        /// </summary>
        Images
    }
}
