using System;

namespace TorveNor
{
    /// <summary>
    /// Holds one value that reads as default(T) once the keep span has passed since the last set.
    /// </summary>
    public class TimeBoundVariable<T>
    {
        /// <summary>
        /// Create a time bound variable that will read as default(T) once a given amount of time has passed since it was last set.
        /// </summary>
        /// <param name="keepTimeSpan">The amount of time the value will be kept for since it was last set</param>
        public TimeBoundVariable(TimeSpan keepTimeSpan)
        {
            this._keepTimeSpan = keepTimeSpan;
        }

        public T Value
        {
            get
            {
                // clearTime starts at DateTime.MinValue, so a value never set always reads as
                // default(T).
                if (DateTime.UtcNow > this.clearTime)
                {
                    return default(T);
                }
                return this._value;
            }
            // Setting restarts the window: with a 5 minute span, a set at 10:00 reads back until
            // 10:05.
            set { this._value = value; this.clearTime = DateTime.UtcNow.Add(this._keepTimeSpan); }
        }

        private TimeSpan _keepTimeSpan;
        private DateTime clearTime;
        private T _value;
    }
}
