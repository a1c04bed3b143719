/*
 * Extends the component model with strongly typed access to its component and with the effective
 * initial state and layout size. The constructor points the component's Container at the inherited
 * parent. InitiallyEnabled and InitiallyVisible choose between the component's fixed flag and a
 * form data value, and CalculatedSize derives width and height from the parent container's kind.
 * SizeValue formats a measure as a CSS length, and SilverPartWrapperModel adds a Part that is set
 * after construction.
 */
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// TypedSilverlightComponentModel that has a type so that it has access to TypedComponent
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TypedSilverlightComponentModel<T> : SilverlightComponentModel where T : SilverFormComponentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="component">the original silver component of Type T</param>
        /// <param name="copyFromModel">copy properties from another model</param>
        public TypedSilverlightComponentModel(T component, SilverlightComponentModel copyFromModel = null)
            : base(component, copyFromModel)
        {
            // The base constructor set ParentContainer from copyFromModel. When that parent is a
            // different component, identified by ComponentId, this writes it into the component
            // itself.
            if (this.ParentContainer is SilverFormComponentBase && component.ComponentId != (this.ParentContainer as SilverFormComponentBase).ComponentId)
                component.Container = ParentContainer;
        }

        public T TypedComponent
        {
            // Component is assigned only from the constructor's T argument, so this cast yields
            // that same component.
            get { return Component as T; }
        }

        public override bool InitiallyEnabled
        {
            get
            {
                // On a page the getter writes Default into the component's source setting, so
                // reading this property changes the component.
                if (IsPage)
                    this.TypedComponent.InitiallyEnabledSource = Silverlight.UI.Forms.SilverFormComponentInitialSource.Default;
                var returnValue = true;
                object returnObject = null;
                // With the Attribute source the value comes from FormData, keyed by
                // InitiallyEnabledData. A null FormData, a missing key or a null value leaves the
                // result true, and a non-bool value throws InvalidCastException.
                if (this.TypedComponent.InitiallyEnabledSource == Silverlight.UI.Forms.SilverFormComponentInitialSource.Attribute)
                {
                    if (this.FormData != null && this.FormData.TryGetValue(this.TypedComponent.InitiallyEnabledData, out returnObject))
                    { }
                    if (returnObject != null)
                    {
                        returnValue = (bool)returnObject;
                    }
                }
                else
                {
                    returnValue = this.TypedComponent.InitiallyEnabled;
                }
                return returnValue;
            }
        }

        public override bool InitiallyVisible
        {
            get
            {
                // Mirrors InitiallyEnabled, including the write to the component's source setting
                // when IsPage is set.
                if (IsPage)
                    this.TypedComponent.InitiallyVisibleSource = Silverlight.UI.Forms.SilverFormComponentInitialSource.Default;
                var returnValue = true;
                object returnObject = null;
                // Form data lookup with the same fallback to true when there is no value.
                if (this.TypedComponent.InitiallyVisibleSource == Silverlight.UI.Forms.SilverFormComponentInitialSource.Attribute)
                {
                    if (this.FormData != null && this.FormData.TryGetValue(this.TypedComponent.InitiallyVisibleData, out returnObject))
                    { }
                    if (returnObject != null)
                    {
                        returnValue = (bool)returnObject;
                    }
                }
                else
                {
                    returnValue = this.TypedComponent.InitiallyVisible;
                }
                return returnValue;
            }
        }

        public override DecisionsSize CalculatedSize
        {
            get
            {
                DecisionsSize size = new DecisionsSize();

                // A vertical stack child spans the full width at its requested height. For
                // example, RequestedHeight 30 gives "100%" by "30px".
                if (this.ParentContainer is SilverVerticalStack)
                {
                    size.Width = new SizeValue(100, DecisionsSizeType.Percentage);
                    size.Height = new SizeValue(this.TypedComponent.RequestedHeight, DecisionsSizeType.Pixel);
                }
                else if (this.ParentContainer is SilverGrid)
                {
                    size.Width = new SizeValue(100, DecisionsSizeType.Percentage);
                    size.Height = new SizeValue(100, DecisionsSizeType.Percentage);
                }
                else
                {
                    size.Width = new SizeValue(this.TypedComponent.RequestedWidth, DecisionsSizeType.Pixel);
                    size.Height = new SizeValue(this.TypedComponent.RequestedHeight, DecisionsSizeType.Pixel);
                }
                return size;
            }
        }
    }

    public class DecisionsSize
    {
        public SizeValue Height { get; set; }
        public SizeValue Width { get; set; }
    }

    /// <summary>
    /// Width or height measure made of a number and a unit. The default struct value is zero in the
    /// enum's zero unit.
    /// </summary>
    public struct SizeValue
    {
        public SizeValue(double value, DecisionsSizeType sizeType)
            : this()
        {
            this.Value = value;
            this.SizeType = sizeType;
        }
        public double Value { get; set; }
        public DecisionsSizeType SizeType { get; set; }

        public override string ToString()
        {
            // Every unit other than Percentage renders as "px". The number is formatted with the
            // current culture, so 12.5 may appear as "12,5px".
            return string.Format(
                    "{0}{1}",
                    Value, SizeType == DecisionsSizeType.Percentage ? "%" : "px");
        }
    }

    /// <summary>
    /// Component model for a SilverPart. The base constructor does not set Part, so callers assign
    /// it afterwards.
    /// </summary>
    public class SilverPartWrapperModel : SilverlightComponentModel
    {
        public SilverPartWrapperModel(object component, SilverlightComponentModel copyFromModel = null)
            : base(component, copyFromModel)
        {
        }

        public NorbeTix.UI.Controls.SilverPart Part { get; set; }
        
    }
}
