using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Attribute used to mark a class as a Flow Step that should be automatically registered without the need for Admin Service endpoint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterStepAttribute : BaseAutoRegisterElementStepAttribute
    {
        /// <summary>
        /// These fields are set only by the anchor constructor; with the name-only constructor the
        /// type is null, the name is null and the list flag is false.
        /// </summary>
        private readonly string _anchorDataName;
        private readonly Type _anchorInputType;
        private readonly bool _anchorIsList;

        /// <summary>
        /// Creates a new AutoRegisterStepAttribute.
        /// </summary>
        /// <param name="name">Step name</param>
        /// <param name="category">Categories in which this step will be available in the Palette of Flows. The "/" can be used in any category to indicate subpath, just like a folder structure in the DDE. All steps will be registered in the Steps folder by default if category is not otherwise specified.</param>
        public AutoRegisterStepAttribute(string name, params string[] category) : base(name, category)
		{
		}

        /// <summary>
        /// Creates a new AutoRegisterStepAttribute.
        /// </summary>
        /// <param name="name">Step name</param>
        /// <param name="anchorDataName">Step anchor data name</param>
        /// <param name="anchorInputType">Step anchor input type</param>
        /// <param name="anchorIsList">Anchor is a list</param>
        /// <param name="category">Categories in which this step will be available in the Palette of Flows. The "/" can be used in any category to indicate subpath, just like a folder structure in the DDE. All steps will be registered in the Steps folder by default if category is not otherwise specified.</param>
        public AutoRegisterStepAttribute(string name, string anchorDataName, Type anchorInputType, bool anchorIsList, params string[] category) : base(name, category)
        {
            this._anchorDataName = anchorDataName;
            this._anchorInputType = anchorInputType;
            this._anchorIsList = anchorIsList;
        }

        /// <inheritdoc />
        public override ElementType TypeOfElement
        {
            // Steps registered through this attribute are always flow elements, never rule steps.
            get { return ElementType.FlowElement; }
        }

        /// <inheritdoc />
        public string AnchorDataName
        {
            get
            {
                return _anchorDataName;
            }
        }

        /// <inheritdoc />
        public Type AnchorInputType
        {
            get { return _anchorInputType; }
        }

        /// <inheritdoc />
        public bool AnchorIsList { get { return _anchorIsList; } }
    }
}
