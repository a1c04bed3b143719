/*
 * Pairs a Type with a display name; ToString returns the name, and equality compares both values.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Folder
{
    class TypeDisplayItem
    {
        private Type type;
        private string displayName;
        /// <summary>
        /// Both arguments are required; a null for either throws ArgumentNullException.
        /// </summary>
        public TypeDisplayItem(Type type, string displayName)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }
            this.type = type;
            this.displayName = displayName;
        }
        public Type Type
        {
            get
            {
                return this.type;
            }
        }
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }
        public override string ToString()
        {
            return this.displayName;
        }

        /// <summary>
        /// A null argument gives false through the base comparison. Otherwise the argument is cast
        /// to TypeDisplayItem, and both the display name and the type must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return base.Equals(obj);
            }
            TypeDisplayItem typeDisplayItem = (TypeDisplayItem)obj;
            return typeDisplayItem.DisplayName.Equals(this.DisplayName) && typeDisplayItem.Type == this.Type;
        }

        /// <summary>
        /// The hash code is the base object hash and is not derived from the fields that Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
