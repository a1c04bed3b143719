/*
 * Built-in folder identifiers, numbered explicitly 0 to 18, so each value stays fixed regardless
 * of member order. System is 0, the default.
 */
namespace TorveNor.ServiceLayer.Services.Folder
{
    public enum SystemFolder
    {
        System = 0,
        Accounts = 1,
        Groups = 2,
        Settings = 3,

        Protocols = 4,
        ServicesProtocols = 5,
        ManagerProtocols = 6,

        DataStructures = 7,

        Components = 8,

        RecycleBin = 9,
        Users = 10,
        Modules = 11,
        CommonDataElements = 12,
        ExternalServices = 13,
        UserDefinedFolderTypes = 14,
        FlowManagement = 15,
        FlowData = 16,
        FlowAssignments = 17,
        Images = 18
    }
}
