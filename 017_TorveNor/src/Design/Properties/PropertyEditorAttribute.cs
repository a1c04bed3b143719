/*
 * Base editor attribute for the property grid, built around a required editor class name.
 * MvcViewName falls back to ClassName when no view name was set, and Height stays null unless a
 * height constructor was used. Subclasses refine behaviour through the virtual members. The
 * defaults are: no TypeOverride, a Convert that returns the value unchanged, no validation issues,
 * and a context built from ClassName alone.
 */
using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Attribute Class that defines the editor for usage in property grid
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(string className)
        {
            if (String.IsNullOrEmpty(className))
                throw new ArgumentNullException("className");
            ClassName = className;
        }
        public PropertyEditorAttribute(string className, double height) : this(className)
        {
            Height = height;
        }

        /// <summary>
        /// Both names must be non-empty here; the single-name constructors set only ClassName.
        /// </summary>
        public PropertyEditorAttribute(string className, string mvcViewName)
        {
            if (String.IsNullOrEmpty(className))
                throw new ArgumentNullException("className");
            
            if (String.IsNullOrEmpty(mvcViewName))
                throw new ArgumentNullException("mvcViewName");

            ClassName = className;
            MvcViewName = mvcViewName;
        }
        public PropertyEditorAttribute(string className, string mvcViewName, double height) : this(className, mvcViewName)
        {
            Height = height;
        }

        private string mvcViewName;
        public string MvcViewName
        {
            get 
            { 
                // For example, an attribute built with only className "X" reports MvcViewName "X".
                if(String.IsNullOrEmpty(mvcViewName))
                    return ClassName;
                return mvcViewName;
            }
            protected set { mvcViewName = value; }
        }

        public string ClassName
        {
            get;
            protected set;
        }
        /// <summary>
        /// Null means no height was given; the grid decides what that implies.
        /// </summary>
        public double? Height { get; private set; }

        public virtual PropertyEditorInformation GetPropertyContext()
        {
            return new PropertyEditorInformation(ClassName);
        }

        public virtual Type TypeOverride { get { return null; } }

        public virtual object Convert(Type targetType, object value)
        {
            return value;
        }

        public virtual ValidationIssue[] GetValidationIssues(object value, DataDescription data) { return null; }
    }
}
