/*
 * Bundles a name, a parents string and a ProfilerType into one value that the constructor sets
 * together.
 */
namespace TorveNor.Utilities.Profiler
{
    public struct ProfileWriterData
    {
        public string Name;
        public string Parents;
        public ProfilerType type;

        public ProfileWriterData(string name, string parents, ProfilerType type)
        {
            Name = name;
            Parents = parents;
            this.type = type;
        }
    }
}
