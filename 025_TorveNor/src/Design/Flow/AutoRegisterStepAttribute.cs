using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

#pragma warning disable 1591
namespace TorveNor.Design.Flow
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterStepAttribute : BaseAutoRegisterElementStepAttribute
    {
        readonly string _anchorDataName;
        readonly Type _anchorInputType;
        readonly bool _anchorIsList;

        /// <param name="name">Name of step as it will appear in Visual Decisions</param>
        /// <param name="category">Category or categories under which step will be found in Step Palettes (e.g. Data, Operating System, Sample, etc.)</param>
        public AutoRegisterStepAttribute(string name, params string[] category)
            : base(name, category)
        {
        }

        /// <summary>
        /// Anchor values are only set through this overload; the shorter one leaves the name and
        /// type null and AnchorIsList false.
        /// </summary>
        public AutoRegisterStepAttribute(string name, string anchorDataName, Type anchorInputType, bool anchorIsList, params string[] category)
            : base(name, category)
        {
            _anchorDataName = anchorDataName;
            _anchorInputType = anchorInputType;
            _anchorIsList = anchorIsList;
        }

        /// <summary>
        /// Steps marked with this attribute register as plain flow elements.
        /// </summary>
        public override ElementType TypeOfElement
        {
            get { return ElementType.FlowElement; }
        }

        public string AnchorDataName
        {
            get
            {
                return _anchorDataName;
            }
        }

        public Type AnchorInputType
        {
            get
            {
                return _anchorInputType;
            }
        }

        public bool AnchorIsList
        {
            get
            {
                return _anchorIsList;
            }
        }
    }
}
