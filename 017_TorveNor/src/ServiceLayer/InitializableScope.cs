/*
 * Two enums: startup phases from system boot to application boot, and host kinds from control to
 * unmanaged.
 */
namespace TorveNor.ServiceLayer
{
    public enum InitializablePhase
    {
        SystemBoot,
        ImportComplete,
        ApplicationBoot
    }

    public enum InitializableHost
    {
        Control,
        Host,
        User,
        Unmanaged
    }
}
