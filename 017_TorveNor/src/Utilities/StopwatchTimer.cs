/*
 * Times a block of code. The constructor starts a Stopwatch, and Dispose stops it and writes the
 * message to the PROFILE log only if the elapsed time is strictly greater than the threshold. Two
 * flags pick one of four outputs: error or warning, each either filtered for duplicates or logged
 * plainly.
 */
using System;
using System.Diagnostics;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities
{
    /// <summary>
    /// A class to time the contents of a using statement and create a PROFILE log if the time taken is over logOverMilliseconds
    /// </summary>
    public class StopwatchTimer : IDisposable
    {
        private readonly string _message;
        private readonly bool   _logToError;
        private readonly int    _logOverMilliseconds;
        private readonly bool   _filterForDuplicates;

        private Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Contructs a stopwatch to time the passed in message
        /// </summary>
        /// <param name="message">The message that will be printed to the log</param>
        /// <param name="logToError">Whether or not to log the output to the error stream</param>
        /// <param name="logOverMilliseconds">How many milliseconds a message must be to be logged</param>
        /// <param name="filterForDuplicates">Whether or not to filter the message for  duplicates, defaults to true</param>
        public StopwatchTimer(string message, bool logToError, int logOverMilliseconds, bool filterForDuplicates = true)
        {
            this._message        = message;
            this._logToError     = logToError;
            this._logOverMilliseconds = logOverMilliseconds;
            this._filterForDuplicates = filterForDuplicates;
            // Starts last, so the field assignments are not timed. The clock runs until Dispose.
            this.stopWatch.Start();
        }
        
        public void Dispose()
        {
            this.stopWatch.Stop();

            // Elapsed time is counted in whole milliseconds and compared with a strict "greater
            // than". With a threshold of 100, a block taking exactly 100 ms is not logged. With a
            // threshold of 0, a block taking 0.9 ms is not logged either.
            if (this.stopWatch.ElapsedMilliseconds > this._logOverMilliseconds)
            {
                if (_logToError)
                {
                    if (_filterForDuplicates)
                    {
                        // Every branch returns after one write, so each Dispose produces at most
                        // one log entry. Calling Dispose a second time compares the same elapsed
                        // time and logs again.
                        LogConstants.PROFILE.LogErrorFilteredForDuplicates(null, _message);
                        return;
                    }
                    
                    LogConstants.PROFILE.Error(this._message);
                    return;
                }
                
                if (_filterForDuplicates)
                {
                    LogConstants.PROFILE.WarnFilteredForDuplicates(this._message);
                    return;
                }
                
                LogConstants.PROFILE.Warn(this._message);
            }
        }
    }
}
