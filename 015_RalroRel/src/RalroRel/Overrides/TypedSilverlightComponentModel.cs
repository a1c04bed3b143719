/*
 * Adds typed access and computed display state to SilverlightComponentModel for components derived
 * from SilverFormComponentBase. The constructor attaches the component to its parent container.
 * The overridden getters work out, on each read, whether the component starts enabled and visible,
 * using either its own constant flags or a FormData entry it names. They also work out what width
 * and height it gets from the kind of container it sits in. On page models the two flag getters
 * first set the component's sources to Constant, so reading them also changes the component.
 */
using NorbeTix.UI.Forms;
using RalroRel.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Designers.Forms.Containers;
using System;

namespace RalroRel.Overrides
{
    public class TypedSilverlightComponentModel<T> : SilverlightComponentModel where T : SilverFormComponentBase
    {
        /// <summary>
        /// The cast holds because the constructor only accepts a T as the component.
        /// </summary>
        public T TypedComponent => (T)base.Component;

        public TypedSilverlightComponentModel(T component, SilverlightComponentModel copyFromModel = null) : base(component, copyFromModel)
        {
            // Skipped when the parent has the component's own id, as with a clone of a container's
            // model, so a component is not made its own container.
            if (ParentContainer is SilverFormComponentBase && component.ComponentId != (ParentContainer as SilverFormComponentBase).ComponentId)
            {
                component.Container = this.ParentContainer;
            }
        }

        public override bool InitiallyEnabled
        {

            get
            {
                // On a page, the source is forced to Constant, which changes the component itself,
                // so later reads ignore any data parameter.
                if (this.IsPage)
                {
                    ((SilverFormComponentBase)this.TypedComponent).InitiallyEnabledSource = SilverFormComponentInitialSource.Constant;
                }
                bool initiallyEnabled = true;
                object initiallyEnableValue = null;
                // From data, the key is InitiallyEnabledData: with FormData {"canEdit": true} and
                // key "canEdit" the result is true, while a missing key, a null value or a null
                // FormData give false; a stored value that is not a bool throws on the cast.
                if (((SilverFormComponentBase)this.TypedComponent).InitiallyEnabledSource == SilverFormComponentInitialSource.FromData)
                {
                    if (this.FormData != null)
                        FormData.TryGetValue(((SilverFormComponentBase)this.TypedComponent).InitiallyEnabledData, out initiallyEnableValue);
                    initiallyEnabled = (bool)(initiallyEnableValue ?? false);
                }
                else
                    initiallyEnabled = ((SilverFormComponentBase)this.TypedComponent).InitiallyEnabled;

                return initiallyEnabled;
            }
        }

        public override bool InitiallyVisible
        {
            get
            {
                // Same rules as InitiallyEnabled: pages are forced to Constant, and a missing or
                // null data value means hidden.
                if (this.IsPage)
                {
                    ((SilverFormComponentBase)this.TypedComponent).InitiallyVisibleSource = SilverFormComponentInitialSource.Constant;
                }
                bool initiallyVisible = true;
                object initiallyVisibleValue = null;
                // As with InitiallyEnabled, a stored value that is not a bool throws on the cast
                // below.
                if (((SilverFormComponentBase)this.TypedComponent).InitiallyVisibleSource == SilverFormComponentInitialSource.FromData)
                {
                    if (this.FormData != null)
                        this.FormData.TryGetValue(((SilverFormComponentBase)this.TypedComponent).InitiallyVisibleData, out initiallyVisibleValue);
                    initiallyVisible = (bool)(initiallyVisibleValue ?? false);
                }
                else
                    initiallyVisible = ((SilverFormComponentBase)this.TypedComponent).InitiallyVisible;

                return initiallyVisible;
            }
        }

        /// <summary>
        /// A new DecisionsSize is built on each read: in a vertical stack, a component requesting
        /// 300 by 40 gets "100%" by "40px"; in a grid it fills 100% both ways; anywhere else it
        /// gets 300px by 40px.
        /// </summary>
        public override DecisionsSize CalculatedSize
        {
            get
            {
                DecisionsSize calculatedSize = new DecisionsSize();

                if ((this.ParentContainer is SilverVerticalStack))
                {
                    calculatedSize.Width = new SizeValue(100, DecisionsSizeType.Percentage);
                    calculatedSize.Height = new SizeValue(this.TypedComponent.RequestedHeight, DecisionsSizeType.Pixel);
                }
                else if (this.ParentContainer is SilverGrid || this.ParentContainer is GridLayout)
                {
                    calculatedSize.Width = new SizeValue(100, DecisionsSizeType.Percentage);
                    calculatedSize.Height = new SizeValue(100, DecisionsSizeType.Percentage);
                }
                else
                {
                    calculatedSize.Width = new SizeValue(this.TypedComponent.RequestedWidth, DecisionsSizeType.Pixel);
                    calculatedSize.Height = new SizeValue(this.TypedComponent.RequestedHeight, DecisionsSizeType.Pixel);
                }
                return calculatedSize;
            }
        }
    }
}
