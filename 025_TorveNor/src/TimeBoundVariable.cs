using System;

namespace TorveNor
{
	/// <summary>
	/// Holds a value that is only returned until the keep time span has passed since it was last set.
	/// </summary>
	public class TimeBoundVariable<T>
	{
		private TimeSpan _keepTimeSpan;
		private DateTime clearTime;
		private T _value;

		public TimeBoundVariable(TimeSpan keepTimeSpan)
		{
			_keepTimeSpan = keepTimeSpan;
		}

		public T Value
		{
			get
			{
				// Before any value is set clearTime is DateTime.MinValue, so the default is
				// returned.
				if (DateTime.UtcNow > clearTime)
					return default(T);
				return _value;
			}
			set
			{
				_value = value;
				// Each set restarts the window, e.g. a 5 minute span set at 10:00 UTC returns the
				// value until 10:05.
				clearTime = DateTime.UtcNow.Add(_keepTimeSpan);
			}
		}
	}
}
