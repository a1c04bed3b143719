namespace Decisions
{
    /// <summary>
    /// This class holds onto the version of the code for this release.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// A String representation of the version in '#.#.#.#' format.
        /// </summary>
        public const string VERSION = "5.20.1.61570";

        /// <summary>
        /// Constructor marked private so that no instances can be created.
        /// </summary>
        private Version() { }

        /// <summary>
        /// Getter for the version as a System.Version.
        /// </summary>
        public static System.Version VERSION_AS_VERSION
        {
            // Builds a new System.Version on every read; VERSION must stay as two to four numeric
            // parts or this getter throws.
            get
            {
                // "5.20.1.61570" parses to Major 5, Minor 20, Build 1, Revision 61570.
                return new System.Version(Version.VERSION);
            }
        }
    }
}
