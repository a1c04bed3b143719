using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Context provider that uses an IDictionary of objects rather than a specific "Entity" object.
    /// </summary>
    public sealed class ObjectDictionaryContextProvider : GeneratorBasedContextProvider
    {
        IDictionary<string, object> values;

        public ObjectDictionaryContextProvider(IDictionary<string, object> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // Editing reads and writes this same dictionary instance, so the caller sees the
            // changes in its own dictionary.
            this.RootGenerator = new ObjectDictionaryRootGenerator(values);
            this.values = values;
        }

        /// <summary>
        /// The values dictionary.
        /// </summary>
        public IDictionary<string, object> Values
        {
            get
            {
                return this.values;
            }
        }

        /// <summary>
        /// Always cancellable, unlike providers that ask their state.
        /// </summary>
        public override bool CanCancel()
        {
            return true;
        }
    }
}
