/*
 * Holds a form container that keeps its children as an ordered list and serves the designer's add,
 * label, remove, update, replace and paste requests against that list. Loading works through an
 * event: BeforeRead empties the list and hooks ChildRead, each ReadChildInfo call raises ChildRead
 * so the child is appended through AddChild, and ReadComplete unhooks it. Before writing,
 * BeforeWrite copies the list into the base ChildrenInfo so the base saves the current order.
 * Inner and outer margins are kept finite and non-negative.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.Composite.Behaviour;
using TorveNor.Design.Properties;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Forms.Containers
{
    public abstract class SilverStackBase : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainerEx, IBeforeWrite
    {
        // GENERIC PROPERTIES
        [FormOnlyClientOption]
        public List<SilverStackChildInfo> Children
        {
            get;
            protected set;
        }

        // FIELDS
        private SilverStackFillMode fillMode;
        /// <summary>
        /// Stored margins; the setters turn NaN, infinities and negative values into 0.
        /// </summary>
        private double innerMargin;
        private double outerMargin;

        // CONSTRUCTOR
        public SilverStackBase() : this("Stack")
        { }
        public SilverStackBase(string componentName) : base(componentName, 200, 200)
        {
            // Start with an empty list so the list operations below work before any read has
            // happened.
            this.Children = new List<SilverStackChildInfo>();
        }

        // OVERRIDES
        public void BeforeRead()
        {
            // Clearing before hooking makes a reload rebuild the order from scratch instead of
            // appending to stale entries; the handler stays attached until ReadComplete.
            this.Children.Clear();
            this.ChildRead += this.OnChildRead;
        }
        private void OnChildRead(SilverStackChildInfo info)
        {
            // Entries whose child could not be resolved are dropped.
            if (info == null || info.Child == null)
            {
                return;
            }

            // PanelIndex equals the current count, so AddChild takes the insert branch at the end:
            // with 3 children the new one goes to index 3, keeping file order.
            FormComponentInfo componentInfo = new FormComponentInfo()
            {
                PanelIndex = this.Children.Count()
            };
            ((IFormContainerEx)this).AddChild((IFormComponent)info.Child, componentInfo);
        }
        public override void ReadComplete()
        {
            base.ReadComplete();
            // Unhook after the base finishes so later ReadChildInfo calls outside a read no longer
            // add children.
            this.ChildRead -= this.OnChildRead;
        }
        IFormComponent[] IFormContainer.Children
        {
            get
            {
                // OfType drops entries whose Child is null or not an IFormComponent.
                return this.Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();
            }
        }
        public void BeforeWrite()
        {
            // Hand the current list to the base, in order, so its write sees the latest children.
            SilverContainerChildInfo[] children = this.Children.ToArray();
            base.ChildrenInfo = children;
        }

        // IFormContainerEx PART
        void IFormContainerEx.AddChild(IFormComponent child, FormComponentInfo componentInfo)

        {
            // A null info or an index past the end appends; otherwise the child is inserted at
            // PanelIndex, shifting later ones. Example: with Count 2, PanelIndex 5 appends at 2
            // and PanelIndex 1 inserts at 1.
            if (componentInfo == null || this.Children.Count < componentInfo.PanelIndex)
            {
                this.Children.Add(new SilverStackChildInfo(child));
            }
            else
            {
                this.Children.Insert(componentInfo.PanelIndex, new SilverStackChildInfo(child));
            }
            // Every added child points back to this container.
            child.Container = this;
        }
        void IFormContainerEx.AddLabel(string componentId, IFormComponent labelComponent, FormComponentInfo labelComponentInfo)
        {
            // A label goes directly before the component with the given id; if that id is not in
            // the list the label is not added and keeps its container.
            int index = FormContainerHelper.FindChildIndex<SilverStackChildInfo>(this.Children, componentId);
            if (index > -1)
            {
                this.Children.Insert(index, new SilverStackChildInfo(labelComponent));
                labelComponent.Container = this;
            }
        }
        void IFormContainerEx.RemoveChild(IFormComponent child)
        {
            int index = FormContainerHelper.FindChildIndex<SilverStackChildInfo>(this.Children, child);
            if (index > -1)
            {
                this.Children.RemoveAt(index);
            }
            // The child is detached even when it was not found in the list.
            child.Container = null;
        }
        void IFormContainerEx.UpdateChild(IFormComponent child, FormComponentInfo componentInfo)
        {
            // A nonzero offset is passed on to the previous sibling: Left 10 and Top 0 widen it by
            // 10. The first child (index 0) has no sibling, so nothing else changes.
            if (componentInfo.Top != 0 || componentInfo.Left != 0) // the form is being resized
            {
                int index = FormContainerHelper.FindChildIndex<SilverStackChildInfo>(this.Children, child);
                if (index > 0)
                {
                    ((IFormComponent)this.Children[index - 1].Child).RequestedWidth += componentInfo.Left;
                    ((IFormComponent)this.Children[index - 1].Child).RequestedHeight += componentInfo.Top;
                }
            }
            // The child itself always takes the given width and height.
            child.RequestedWidth = componentInfo.Width;
            child.RequestedHeight = componentInfo.Height;
        }
        void IFormContainerEx.ReplaceChild(IFormComponent child, IFormComponent newChild)
        {
            int index = FormContainerHelper.FindChildIndex<SilverStackChildInfo>(this.Children, child);
            if (index > -1)
            {
                // The entry keeps its position in the list; only the child it holds is swapped.
                child.Container = null;
                this.Children[index].Child = newChild as SilverFormComponentBase;
                newChild.Container = this;
                FormContainerHelper.ReplaceComponentId(child, newChild);
            }
        }
        bool IFormContainerEx.CanPaste
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Pasting is always accepted, and placement follows AddChild's PanelIndex rules.
        /// </summary>
        void IFormContainerEx.Paste(IFormComponent component, FormComponentInfo componentInfo)
        {
            // A null component is ignored.
            if (component == null) { return; }
            ((IFormContainerEx)this).AddChild(component, componentInfo);
        }
        IContextProvider IFormContainerEx.OverrideContextProvider(IFormComponent child, IContextProvider original)
        {
            return original;
        }
        ElementInteractionInfo IFormContainerEx.GetChildInteractionInfo(IFormComponent child)
        {
            // Children resize by dragging without corner handles, in the direction chosen by
            // GetChildResizeDirection.
            return new ElementInteractionInfo
            {
                ResizeDirection = this.GetChildResizeDirection(child),
                UseCorners = false,
                ResizeType = ResizeType.ByDrag
            };
        }
        /// <summary>
        /// Derived stacks override this to allow child resizing; here it returns None.
        /// </summary>
        protected virtual ResizeDirection GetChildResizeDirection(IFormComponent child)
        {
            return ResizeDirection.None; // no resizing for default
        }

        //---- OTHERS
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo
        {
            get
            {
                List<SilverStackChildInfo> rowChildren = this.Children;
                // A null list yields null rather than an empty array; otherwise each entry is
                // converted with ToClientData.
                if (rowChildren == null) { return null; }
                return rowChildren.Select(c => c.ToClientData()).ToArray();
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Children size mode", new[] { "Common Properties" })]
        public virtual SilverStackFillMode FillMode
        {
            get { return fillMode; }
            set
            {
                // Unchanged values return early so no PropertyChanged is raised.
                if (this.fillMode == value)
                {
                    return;
                }
                this.fillMode = value;
                this.OnPropertyChanged("FillMode");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Inner Margin", new[] { "View" })]
        public double InnerMargin
        {
            get { return innerMargin; }
            set
            {
                if (innerMargin == value)
                {
                    return;
                }
                // Non-finite or negative input is stored as 0: -5 or NaN becomes 0, while 12.5
                // stays 12.5.
                this.innerMargin = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                this.OnPropertyChanged("InnerMargin");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(21, "Outer Margin", new[] { "View" })]
        public double OuterMargin
        {
            get { return outerMargin; }
            set
            {
                if (outerMargin == value)
                {
                    return;
                }
                // Same clamping as InnerMargin.
                this.outerMargin = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                this.OnPropertyChanged("OuterMargin");
            }
        }

        // Not Client

        [PropertyHidden]
        public bool UseCompositeControls
        {
            get
            {
                // True only when the surface's behavior is a CompositeControlsFormBehavior.
                return this.Surface.GetBehavior() as CompositeControlsFormBehavior != null;
            }
        }

        // PROTECTED-PRIVATE  METHODS
        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);
        }

        /// <summary>
        /// Raised by ReadChildInfo; it has a subscriber only between BeforeRead and ReadComplete.
        /// </summary>
        private event Action<SilverStackChildInfo> ChildRead;
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);
            // Without a subscriber the base still reads the child data, but the stack list is left
            // unchanged.
            if (this.ChildRead != null)
            {
                this.ChildRead(new SilverStackChildInfo(child));
            }
        }
    }
    /// <summary>
    /// Stack-specific child entry; it adds nothing to the base entry.
    /// </summary>
    public sealed class SilverStackChildInfo : SilverContainerChildInfo
    {
        public SilverStackChildInfo(object child)
            : base(child)
        { }
    }
}
