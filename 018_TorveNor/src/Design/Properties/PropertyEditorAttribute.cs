using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class PropertyEditorAttribute : Attribute
    {
        private string mvcViewName;

        /// <summary>
        /// The editor class name is required. Null or empty throws ArgumentNullException.
        /// </summary>
        public PropertyEditorAttribute(string className) {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentNullException("className");

            ClassName = className;
        }

        public PropertyEditorAttribute(string className, double height) : this(className) {
            Height = height;
        }

        /// <summary>
        /// Both names are required here. The single-name constructor leaves mvcViewName unset, so
        /// MvcViewName falls back to ClassName.
        /// </summary>
        public PropertyEditorAttribute(string className, string mvcViewName) {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentNullException("className");
            if (string.IsNullOrEmpty(mvcViewName))
                throw new ArgumentNullException("mvcViewName");

            ClassName = className;
            MvcViewName = mvcViewName;
        }

        public PropertyEditorAttribute(string className, string mvcViewName, double height) : this(className, mvcViewName) {
            Height = height;
        }

        /// <summary>
        /// Returns the mvcViewName if applicable. Otherwise, it returns the editor's name
        /// </summary>
        public string MvcViewName {
            get {
                // An empty or null view name falls back to the editor class name, so this getter
                // never returns null once ClassName is set.
                if(string.IsNullOrEmpty(mvcViewName)) {
                    return ClassName;
                } else {
                    return mvcViewName;
                }
            }
            private set { mvcViewName = value; }
        }
        public string ClassName { get; private set; }

        /// <summary>
        /// Null unless a height constructor was used, so the panel can tell an unspecified height
        /// from an explicit 0.
        /// </summary>
        public double? Height { get; private set; }

        /// <summary>
        /// Subclasses may override this to supply richer editor information. The base version
        /// carries only the class name.
        /// </summary>
        public virtual PropertyEditorInformation GetPropertyContext() {
            return new PropertyEditorInformation(ClassName);
        }

		/// <summary>
		/// Indicates that this type reflection will lie about the type of the value.
		/// 
		/// This is used for converting data between the type that you are planning on using for the value.
		/// </summary>
		public virtual System.Type TypeOverride { get { return null; } }
		
		/// <summary>
		/// Converts the value.
		/// <see cref="TypeOverride"/>
		/// </summary>
		/// <param name="targetType"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual object Convert(Type targetType, object value) {
			// Identity conversion by default. Subclasses that override TypeOverride also override
			// this method.
			return value;
		}

        /// <summary>
        /// Returns design-time validation issues for the value; none by default.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual ValidationIssue[] GetValidationIssues(object value, DataDescription data)
        {
            // Null, not an empty array, means no issues. Callers must allow for null.
            return null;
        }
    }
}
