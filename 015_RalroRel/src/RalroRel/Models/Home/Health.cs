/*
 * Models a health check page: HealthCheckModel reads machine, app domain, OS and runtime facts
 * from Environment and AppDomain on each property access, while status, identity and
 * authentication values are set by the caller. MemoryDetalis pairs available memory with
 * per-process entries, and ProcessDetails holds each process's name and memory figure.
 */
using System;
using RalroRel.Helpers;

namespace RalroRel.Models.Home
{
    /// <summary>
    /// Model showing health check content
    /// </summary>
    public class HealthCheckModel
    {
        /// <summary>
        /// ZalvovexStatus
        /// </summary>
        public bool ZalvovexStatus { get; set; }
        /// <summary>
        /// MachineName
        /// </summary>
        public string MachineName { get { return Environment.MachineName; } }

        /// <summary>
        /// Read from the current AppDomain every time the property is read, not stored in the
        /// model.
        /// </summary>
        public string FriendlyName { get { return AppDomain.CurrentDomain.FriendlyName; } }
        public string OSVersion { get { return Environment.OSVersion.ToString(); } }
        public string Version { get { return Environment.Version.ToString(); } }
        public bool Is64BitOperatingSystem { get { return Environment.Is64BitOperatingSystem; } }
        public string ApplicationIdentityCodeBase { get; set; }
        public string ApplicationIdentityFullName { get; set; }
        public string AuthenticationMode { get; set; }
        public bool HealthCheckInSecure { get; set; }
        public bool UserIsAuthenticated { get; set; }
    }

    public class MemoryDetalis
    {
        public decimal AvailableMemory { get; set; }
        public ProcessDetails[] ProcessDetails { get; set; }
    }

    public class ProcessDetails
    {
        /// <summary>
        /// Allows an empty instance that is then filled through the setters.
        /// </summary>
        public ProcessDetails() { }
        public ProcessDetails(string name, decimal memory)
        {
            this.Name = name;
            this.Memory = memory;
        }
        /// <summary>
        /// Process Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Process memory
        /// </summary>
        public decimal Memory { get; set; }
    }
}
