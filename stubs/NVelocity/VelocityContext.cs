// Stand-in for NVelocity (not served): the name/value context a template is merged with.
using System.Collections.Generic;
using System.Linq;
using NVelocity.Context;

namespace NVelocity
{
	public class VelocityContext : IContext
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private readonly IContext innerContext;

		public VelocityContext()
		{
		}

		public VelocityContext(IContext innerContext)
		{
			this.innerContext = innerContext;
		}

		public object Put(string key, object value)
		{
			if (key == null)
				return null;
			object old;
			values.TryGetValue(key, out old);
			values[key] = value;
			return old;
		}

		public object Get(string key)
		{
			object value;
			if (key != null && values.TryGetValue(key, out value))
				return value;
			return innerContext != null ? innerContext.Get(key) : null;
		}

		public bool ContainsKey(object key)
		{
			string name = key as string;
			return (name != null && values.ContainsKey(name)) || (innerContext != null && innerContext.ContainsKey(key));
		}

		public object[] Keys
		{
			// The stub's key list also includes the inner context's keys, whereas Velocity's
			// context returns only its own.
			get
			{
				IEnumerable<object> keys = values.Keys;
				if (innerContext != null)
					keys = keys.Concat(innerContext.Keys).Distinct();
				return keys.ToArray();
			}
		}

		public object Remove(object key)
		{
			string name = key as string;
			object old;
			if (name != null && values.TryGetValue(name, out old))
			{
				values.Remove(name);
				return old;
			}
			return null;
		}

		public int Count
		{
			get { return Keys.Length; }
		}
	}
}
