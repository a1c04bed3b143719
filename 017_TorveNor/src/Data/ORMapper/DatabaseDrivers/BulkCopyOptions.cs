/*
 * Holds the settings for a bulk copy; Default returns trigger firing off, a 120 timeout, a batch
 * size of 0, and SkipMissingColumns false.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class BulkCopyOptions
    {

        public bool FireTriggers { get; set; }
        public int BatchSize { get; set; }
        public int BulkCopyTimeout { get; set; }
        public bool SkipMissingColumns { get; set; }

        /// <summary>
        /// Builds a new object on every read, so a caller can change the returned options without
        /// affecting other callers.
        /// </summary>
        public static BulkCopyOptions Default
        {
            get
            {
                return new BulkCopyOptions()
                {
                    FireTriggers = false,
                    BulkCopyTimeout= 120,
                    BatchSize = 0
                };
            }
        }
    }
}
