/*
 * Holds the build version string; VERSION_AS_VERSION parses it anew on each read.
 */
namespace Decisions {
    public class Version {
        public const string VERSION = "5.20.1.61570";
        private Version() { }
        public static System.Version VERSION_AS_VERSION => new System.Version(VERSION);
    }
}
