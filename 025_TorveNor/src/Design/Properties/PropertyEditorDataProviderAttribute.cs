namespace TorveNor.Design.Properties
{
    using System;
    using System.Collections.Generic;

	/// <summary>
	/// Base abstract class for an editor attribute that provides data information
	/// </summary>
	public abstract class PropertyEditorDataProviderAttribute : PropertyEditorAttribute
	{
		/// <summary>
		/// Gets editor data.
		/// </summary>
		/// <param name="target">The object that owns the data</param>
		/// <param name="member">The field or property that we are interested in.</param>
		/// <returns></returns>
		public abstract Dictionary<String, Object> GetEditorData(Object target, MemberInformation member);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="className">The class name for the editor attribute</param>
        protected PropertyEditorDataProviderAttribute(string className)
            : base(className)
		{
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="className">The class name for the editor attribute</param>
        /// <param name="height">The height of the editor</param>
		protected PropertyEditorDataProviderAttribute(string className, double height)
            : base(className, height)
		{
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="className">The class name for the editor attribute</param>
        /// <param name="mvcViewName">The MVC view name</param>
        protected PropertyEditorDataProviderAttribute(string className, string mvcViewName)
            : base(className, mvcViewName)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="className">The class name for the editor attribute</param>
        /// <param name="mvcViewName">The MVC view name</param>
        /// <param name="height">The height of the editor</param>
        protected PropertyEditorDataProviderAttribute(string className, string mvcViewName, double height)
            : base(className, mvcViewName, height)
        {
        }
        
	}

}
