using System.Collections.Generic;

namespace TorveNor.Design.Properties {
    /// <summary>
    /// This attribute base class allows you to attach additional data to the 
    /// PropertyEditorInformation object that is used by the front-end to load the
    /// property editor. This is useful for Flow Action's and/or Entity properties
    /// that will utilize a custom editor and who require additional information.
    /// </summary>
    public abstract class PropertyEditorDataProviderAttribute : PropertyEditorAttribute {
        /// <summary>
        /// Each constructor forwards to the matching PropertyEditorAttribute constructor, so the
        /// same null and empty checks on the names apply.
        /// </summary>
        protected PropertyEditorDataProviderAttribute(string className) : base(className) { }

        protected PropertyEditorDataProviderAttribute(string className, double height) : base(className, height) { }

        protected PropertyEditorDataProviderAttribute(string className, string mvcViewName) : base(className, mvcViewName) { }

        protected PropertyEditorDataProviderAttribute(string className, string mvcViewName, double height) : base(className, mvcViewName, height) { }

        /// <summary>
        /// When implemented, this method should return the arbitrary editor data to accompany
        /// the property inforamtion that is sent html side
        /// </summary>
        public abstract Dictionary<string, object> GetEditorData(object target, MemberInformation member);
    }
}
