/*
 * Abstract base for extension accessors. It stores the name, data type, declaring type and
 * designer-hide flag passed to its constructor and leaves GetValue to subclasses. By default it is
 * read-only, SetValue throws, and IsExtension always reports true.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public abstract class BaseExtensionDataAccessor : IDataMemberAccessor
    {
        private string _name;
        private readonly Type _dataType;
        private readonly Type _declaringType;
        private bool _hideInDesigners;

        protected BaseExtensionDataAccessor(string name, Type dataType, Type declaringType, bool hideInDesigners)
        {
            _name = name;
            _dataType = dataType;
            _declaringType = declaringType;
            _hideInDesigners = hideInDesigners;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public abstract object GetValue(object target);

        public virtual Type DataType
        {
            get { return _dataType; }
        }

        public Type DeclaringType
        {
            get { return _declaringType; }
        }

        public bool HideInDesigners
        {
            get
            {
                return _hideInDesigners;
            }
            set { 
                _hideInDesigners = value;
            }
        }
        /// <summary>
        /// A subclass that overrides this to return true must also override SetValue, because the
        /// base SetValue throws.
        /// </summary>
        public virtual bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public virtual object SetValue(object target, object value)
        {
            // The null-conditional lets the message still be built when no declaring type was
            // given.
            throw new NotImplementedException("Cannot set value on " + Name + " property on " + _declaringType?.Name + " because it is a data extension");
        }

        public bool IsExtension { get { return true; } }
    }
}
