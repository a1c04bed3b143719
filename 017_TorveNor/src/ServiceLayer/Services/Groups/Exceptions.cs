/*
 * Sets up the group error types, each passing a fixed numeric code from 3001 to 3005 to
 * FrameworkException, along with either a default message or one the caller gives. The two
 * module-rights exceptions derive from AccountException, not GroupException, so a handler that
 * catches GroupException does not receive them. No constructor sets the GroupID, GroupName or
 * ModuleRightsClassName properties, so code that throws these exceptions must assign them itself.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Groups
{
    [Serializable]
    public class GroupException : FrameworkException
    {
        /// <summary>
        /// With protected constructors, GroupException can only be created through a subclass,
        /// which sets the code.
        /// </summary>
        protected GroupException() : base() { }
        protected GroupException(int errorCode) : base(errorCode) { }
        protected GroupException(int errorCode, string message) : base(errorCode, message) { }

    }

    [Serializable]
    public class GroupNotFoundException : GroupException
    {
        public GroupNotFoundException() : base(3001, "the specified group was not found") { }
        /// <summary>
        /// A custom message changes only the text, and the code stays 3001, so callers can still
        /// tell errors apart by code.
        /// </summary>
        public GroupNotFoundException(string message) : base(3001, message) { }

        public string GroupID { get; set; }
    }

    [Serializable]
    public class GroupAlreadyExistsException : GroupException
    {
        public GroupAlreadyExistsException() : base(3002, "the specified group already exist") { }
        public GroupAlreadyExistsException(string message) : base(3002, message) { }

        public string GroupID { get; set; }
    }

    [Serializable]
    public class GroupNameAlreadyExistsException : GroupException
    {
        public GroupNameAlreadyExistsException() : base(3003, "a group with the specified name already exist") { }
        public GroupNameAlreadyExistsException(string message) : base(3003, message) { }

        public string GroupName { get; set; }
    }

    [Serializable]
    public class GroupModuleRightsNotAssignedException : AccountException
    {
        public GroupModuleRightsNotAssignedException() : base(3004, "the specified module rights is not assigned to the group") { }
        /// <summary>
        /// Code 3004 continues the group numbering even though the base class is AccountException.
        /// </summary>
        public GroupModuleRightsNotAssignedException(string message) : base(3004, message) { }
        public string ModuleRightsClassName { get; set; }
        public string GroupID { get; set; }
    }

    [Serializable]
    public class GroupModuleRightsAlreadyAssignedException : AccountException
    {

        public GroupModuleRightsAlreadyAssignedException() : base(3005, "the specified module rights is already assigned to the group") { }
        public GroupModuleRightsAlreadyAssignedException(string message) : base(3005, message) { }
        public string ModuleRightsClassName { get; set; }
        public string GroupID { get; set; }

    }
}
