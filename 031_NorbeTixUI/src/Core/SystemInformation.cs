/*
 * Holds settable values describing the running client, such as version, storage quota and use,
 * notification and socket state, theme and GPU acceleration, with no behavior of its own.
 */
namespace NorbeTix.UI.Core
{
    public sealed class SystemInformation
    {
        public string Version { get; set; }
        public string StorageQuota { get; set; }
        public string StorageUsed { get; set; }
        public string NotificationsMode { get; set; }
        public string ClientSocketsState { get; set; }
        public string SocketPort { get; set; }
        public string DeviceThemeName { get; set; }
        public bool IsStorageEnabled { get; set; }
        public bool IsGPUAccelerationEnabled { get; set; }
        public string ProductTitle { get; set; }
    }
}
