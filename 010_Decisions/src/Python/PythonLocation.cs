/*
 * Says whether the Python interpreter location is default or custom.
 */
namespace Decisions.Python
{
    public enum PythonLocation
    {
        Default,
        Custom
    }
}
