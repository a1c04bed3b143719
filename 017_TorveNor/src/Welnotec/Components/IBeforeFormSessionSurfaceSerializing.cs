namespace Welnotec.Components
{
    /// <summary>
    /// A component that has work to do before its form session surface is serialized.
    /// </summary>
    public interface IBeforeFormSessionSurfaceSerializing
    {
        void BeforeSerializing();
    }
}
