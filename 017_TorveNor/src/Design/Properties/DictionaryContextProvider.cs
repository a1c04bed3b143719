using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
	public sealed class DictionaryContextProvider : GeneratorBasedContextProvider
	{
		#region Properties

		private IDictionary<string, string> values;

		public IDictionary<string, string> Values
		{
		    get { return this.values; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryContextProvider"/> class.
		/// </summary>
		public DictionaryContextProvider(IDictionary<string, string> values)
		{
			// Nulls are rejected so the root generator and Values never work on a missing
			// dictionary.
			if (values == null)
				throw new ArgumentNullException("values");

			// The generator gets the same dictionary that Values returns, so edits made through
			// the tree are visible in Values.
			this.RootGenerator = new DictionaryRootGenerator(values);
			this.values = values;
		}

		#endregion

		/// <summary>
		/// Gets whether it is safe to cancel.
		/// </summary>
		/// <returns>True if nothing to stop changes from being used internally.</returns>
		public override bool CanCancel()
		{
			// Always true, so callers may discard edits at any time.
			return true;
		}


	}
}
