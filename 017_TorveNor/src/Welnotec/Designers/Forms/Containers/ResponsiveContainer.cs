/*
 * Hosts form components as an ordered list of responsive sections, each held in a
 * ResponsiveContainerChildInfo with a minimum width, a height and a full-width flag. Reading runs
 * in three steps. BeforeRead empties the list and subscribes OnChildRead, ReadChildInfo raises
 * ChildRead so each child is re-added through AddChild, and ReadComplete unsubscribes. Writing
 * runs BeforeWrite to publish the list to the base, and SaveChildInfo then stores the three extra
 * values per child. The designer edits the same list through the Sections property and the
 * IFormContainerEx members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    [CategoryClassification(50, ClassificationAttributes.Settings)]
    public class ResponsiveContainer : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainerEx, IBeforeWrite
    {
        /// <summary>
        /// Spacing between sections, exposed through SectionsMargin; starts at 0.
        /// </summary>
        double sectionsMargin = 0;

        /// <summary>
        /// The single ordered list of child entries; its positions are the section order, and the
        /// client, interface and Sections views are all projected from it.
        /// </summary>
        [FormOnlyClientOption]
        public List<ResponsiveContainerChildInfo> Children { get; private set; }


        public ResponsiveContainer() : this("Responsive Grid") { }
        /// <summary>
        /// Children must exist before any read or designer call, since the other members index or
        /// enumerate it.
        /// </summary>
        public ResponsiveContainer(string componentName) : base(componentName, 200, 200)
        {
            Children = new List<ResponsiveContainerChildInfo>();
        }


        #region IBeforeRead implementation

        /// <summary>
        /// Part of the read process for IBeforeRead.
        /// We clear the existing children. Children are read by ReadChildInfo.
        /// </summary>
        public void BeforeRead()
        {
            Children.Clear();
            // The handler stays attached until ReadComplete removes it, so each BeforeRead must be
            // paired with a ReadComplete; a second subscription would add every read child twice.
            this.ChildRead += OnChildRead;
        }

        private void OnChildRead(ResponsiveContainerChildInfo info)
        {
            // Entries with no child object are dropped rather than added as empty sections.
            if (info is null || info.Child is null)
                return;

            // PanelIndex is the position the child is about to take: with two children already
            // read, the third gets 2. The stored sizes travel in the component info so AddChild
            // keeps them instead of using the child's requested size.
            var componentInfo = new ResponsiveFormComponentInfo()
            {
                PanelIndex = Children.Count(),
                SectionMinWidth = info.MinWidth,
                SectionHeight = info.Height,
                IsFullWidth = info.IsFullWidth
            };

            ((IFormContainerEx)this).AddChild((IFormComponent)info.Child, componentInfo);
        }

        #endregion

        /// <summary>
        /// Part of the read process. Gets called after all the components are loaded.
        /// We clear the event handler for ChildRead.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();

            // Unregister reading event handler
            this.ChildRead -= OnChildRead;

        }

        #region IFormContainer implementation

        IFormComponent[] NorbeTix.UI.Forms.IFormContainer.Children 
        { 
            get 
            {
                // OfType drops null children and any that are not IFormComponent, so this array
                // can be shorter than Children and its indexes need not match.
                return Children
                    .Select(x => x.Child)
                    .OfType<IFormComponent>()
                    .ToArray();
            } 
        }

        #endregion



        #region IBeforeWrite


        public void BeforeWrite()
        {
            // A snapshot array is handed to the base, so changes to Children after this call are
            // not reflected in ChildrenInfo.
            var array = this.Children.ToArray();
            base.ChildrenInfo = array;
        }

        #endregion


        #region IFormContainerEx implementation

        void IFormContainerEx.AddChild(IFormComponent child, FormComponentInfo componentInfo)
        {
            // Only children that also implement IFormContainerEx are appended and given this
            // container; any other component returns without change.
            if (child is IFormContainerEx)
            {
                // With responsive info, as built by OnChildRead, the stored sizes are kept;
                // otherwise the entry constructor falls back to the child's requested width and
                // height.
                if (componentInfo is ResponsiveFormComponentInfo respFormComp)
                {
                    Children.Add(new ResponsiveContainerChildInfo(child)
                    {
                        Height = respFormComp.SectionHeight,
                        MinWidth = respFormComp.SectionMinWidth,
                        IsFullWidth = respFormComp.IsFullWidth
                    });
                }
                else
                    Children.Add(new ResponsiveContainerChildInfo(child));

                child.Container = this;
            }
        }

        void IFormContainerEx.AddLabel(string componentId, IFormComponent labelComponent, FormComponentInfo labelComponentInfo)
        {
            // The label is inserted at the found index, directly before the component it labels;
            // if no entry has that id nothing is inserted and the label's container is left as it
            // was.
            var index = FormContainerHelper.FindChildIndex(Children, componentId);
            if (index > -1)
            {
                Children.Insert(index, new ResponsiveContainerChildInfo(labelComponent));

                labelComponent.Container = this;
            }
        }

        void IFormContainerEx.RemoveChild(IFormComponent child)
        {
            // The container link is cleared even when the child was not in the list.
            int ix = FormContainerHelper.FindChildIndex(Children, child);
            if (ix > -1)
                Children.RemoveAt(ix);

            child.Container = null;
        }

        void IFormContainerEx.UpdateChild(IFormComponent child, FormComponentInfo componentInfo)
        {
            // A nonzero Left or Top offset is added to the preceding section's size. For a child
            // at index 2 with Left 10 and Top 5, the child at index 1 gains 10 in RequestedWidth
            // and 5 in RequestedHeight. A child at index 0 has no predecessor, so its offset is
            // ignored.
            if (componentInfo.Top != 0 || componentInfo.Left != 0)
            {
                int ix = FormContainerHelper.FindChildIndex(Children, child);
                if (ix > 0)
                {
                    ((IFormComponent)Children[ix - 1].Child).RequestedWidth += componentInfo.Left;
                    ((IFormComponent)Children[ix - 1].Child).RequestedHeight += componentInfo.Top;
                }
            }

            // The child's own size is set from the info in every case.
            child.RequestedWidth = componentInfo.Width;
            child.RequestedHeight = componentInfo.Height;
        }

        void IFormContainerEx.ReplaceChild(IFormComponent child, IFormComponent newChild)
        {
            if (newChild is IFormContainerEx)
            {
                // The slot is reused in place, so the new component keeps the old section's index,
                // minimum width, height and full-width flag.
                int ix = FormContainerHelper.FindChildIndex(Children, child);

                if (ix > -1)
                {
                    child.Container = null;

                    Children[ix].Child = newChild as SilverFormComponentBase;
                    newChild.Container = this;

                    FormContainerHelper.ReplaceComponentId(child, newChild);
                }
            }
        }

        bool IFormContainerEx.CanPaste
        {
            get { return true; }
        }

        void IFormContainerEx.Paste(IFormComponent component, FormComponentInfo componentInfo)
        {
            // Pasting goes through AddChild, so a pasted component is appended under the same
            // rules.
            if (component == null)
                return;

            ((IFormContainerEx)this).AddChild(component, componentInfo);
        }


        IContextProvider IFormContainerEx.OverrideContextProvider(IFormComponent child, IContextProvider original)
        {
            return original;
        }

        /// <summary>
        /// Resizing is by drag without corner handles; the allowed direction comes from the
        /// overridable GetChildResizeDirection.
        /// </summary>
        ElementInteractionInfo IFormContainerEx.GetChildInteractionInfo(IFormComponent child)
        {
            return new ElementInteractionInfo()
            {
                ResizeDirection = this.GetChildResizeDirection(child),
                UseCorners = false,
                ResizeType = ResizeType.ByDrag
            };
        }

        /// <summary>
        /// Returns None here, so no resize direction is offered unless a subclass overrides this.
        /// </summary>
        protected virtual ResizeDirection GetChildResizeDirection(IFormComponent child)
        {
            return ResizeDirection.None;
        }


        #endregion

        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo
        {
            get
            {
                // ToClientData strips the component reference, so the client gets only each
                // section's layout values.
                if (this.Children == null)
                    return null;
                else
                    return this.Children.Select(c => c.ToClientData()).ToArray();
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Margin", ClassificationAttributes.Settings)]
        public double SectionsMargin
        {
            get { return this.sectionsMargin; }

            set
            {
                // Assigning the current value raises no PropertyChanged.
                if (this.sectionsMargin == value)
                    return;

                this.sectionsMargin = value;

                OnPropertyChanged(nameof(this.SectionsMargin));
            }
        }


        #region Sections prop

        [PropertyClassification(10, "Sections", ClassificationAttributes.Settings)]
        [LinkArrayEditor(true, true, false, ArraySortOrder.None, false)]
        public ResponsiveSection[] Sections 
        {
            get
            {
                // New ResponsiveSection wrappers are built on each get, so editing a returned
                // section changes nothing until the array is assigned back through the setter.
                if (this.Children == null)
                    return null;
                else
                    return this.Children.Select(c => c.ToSection()).ToArray();
            }

            set
            {
                // A null array leaves the entries untouched; sections are matched to entries by
                // component id.
                if (value == null)
                    return;

                for (var i = 0; i < value.Length; i++)
                {
                    // When the entry at the same index has the section's id, the values are copied
                    // in place.
                    if (Children[i].ComponentId == value[i].GetComponentId())
                    {
                        Children[i].SetFromSection(value[i]);
                    }
                    else
                    {
                        // Otherwise the entry with that id is swapped into position i, so the list
                        // follows the array's order. With entries A,B,C and sections C,A,B: at
                        // i=0, C swaps with A, giving C,B,A; at i=1, A swaps with B, giving C,A,B;
                        // at i=2, B matches. A section whose id is not found leaves entry i
                        // unchanged.
                        int otherIndex = Children.FindIndex(p => ((IFormComponent)p.Child).ComponentId == value[i].GetComponentId());

                        if (otherIndex != -1)
                        {
                            var tmp = Children[otherIndex];
                            Children[otherIndex] = Children[i];
                            Children[i] = tmp;

                            Children[i].SetFromSection(value[i]);
                        }
                    }

                }

                // Raised once after all sections are applied, even if nothing changed.
                OnPropertyChanged(nameof(this.Sections));
            }
        }

        #endregion


        #region Read and Write

        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            // Three keys are added per child under its prefix; ReadChildInfo reads the same
            // _width, _height and _fullwidth names.
            base.SaveChildInfo(stream, child, prefix);

            if (child is ResponsiveContainerChildInfo responsiveChild)
            {
                stream.Add($"{prefix}_width", responsiveChild.MinWidth);
                stream.Add($"{prefix}_fullwidth", responsiveChild.IsFullWidth);
                stream.Add($"{prefix}_height", responsiveChild.Height);
            }
        }

        /// <summary>
        /// Non-null only between BeforeRead and ReadComplete, which limits ReadChildInfo's extra
        /// work to a read.
        /// </summary>
        private event Action<ResponsiveContainerChildInfo> ChildRead;

        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);

            if (ChildRead != null)
            {
                // Width and height are read without a presence check, while the full-width flag is
                // optional and defaults to false when its key is missing.
                double width = stream.GetValue<double>($"{prefix}_width");
                double height = stream.GetValue<double>($"{prefix}_height");

                bool fullwidth = false;
                if (stream.ContainsValue($"{prefix}_fullwidth"))
                {
                    fullwidth = stream.GetValue<bool>($"{prefix}_fullwidth");
                }



                // The entry is not stored here; the handler decides whether and where it is added.
                ChildRead(new ResponsiveContainerChildInfo(child) { MinWidth = width, Height = height, IsFullWidth = fullwidth });
            }
        }
        #endregion
    }

    #region ResponsiveContainerChildInfo

    /// <summary>
    /// One child entry of ResponsiveContainer: the component plus its section's minimum width,
    /// height and full-width flag.
    /// </summary>
    public sealed class ResponsiveContainerChildInfo : SilverContainerChildInfo
    {
        public ResponsiveContainerChildInfo(object child) : base(child)
        {
            // Sizes default to the component's requested width and height; a child that is not a
            // SilverFormComponentBase starts at 0 for both. Object initializers run afterwards and
            // can override these defaults.
            var fc = Child as SilverFormComponentBase;
            if (fc != null)
            {
                this.MinWidth = fc.RequestedWidth;
                this.Height = fc.RequestedHeight;
            }
        }

        [ClientOption]
        public double MinWidth { get; set; }

        [ClientOption]
        public double Height { get; set; }

        [ClientOption]
        public bool IsFullWidth { get; set; }

        public override SilverContainerChildInfo ToClientData()
        {
            // The copy's Child is set to null, so only the three layout values go to the client;
            // the initializer overwrites the size defaults set by the constructor.
            return new ResponsiveContainerChildInfo(Child)
            {
                Child = null,
                MinWidth = MinWidth,
                Height = Height,
                IsFullWidth = IsFullWidth
            };
        }

        public ResponsiveSection ToSection()
        {
            // The child is cast directly, so this expects a SilverFormComponentBase child.
            return new ResponsiveSection((NorbeTix.UI.Forms.SilverFormComponentBase)this.Child)
            {
                MinWidth = MinWidth,
                Height = Height,
                IsFullWidth = IsFullWidth
            };
        }

        /// <summary>
        /// Copies all three values; the section's component is not consulted.
        /// </summary>
        public void SetFromSection(ResponsiveSection section)
        {
            MinWidth = section.MinWidth;
            Height = section.Height;
            IsFullWidth = section.IsFullWidth;
        }
    }

    #endregion


    #region Section

    /// <summary>
    /// Editable view of one section for the property grid. It holds the component only to give its
    /// name and id, while its three values are copied to and from ResponsiveContainerChildInfo.
    /// </summary>
    public class ResponsiveSection
    {
        private NorbeTix.UI.Forms.SilverFormComponentBase component;

        public ResponsiveSection(NorbeTix.UI.Forms.SilverFormComponentBase component)
        {
            this.component = component;
        }

        [PropertyClassification(0, "Minimum Width", ClassificationAttributes.Size)]
        public double MinWidth { get; set; }

        [PropertyClassification(1, "Take Full Width", ClassificationAttributes.Size)]
        public bool IsFullWidth { get; set; }

        [PropertyClassification(2, "Height", ClassificationAttributes.Size)]
        public double Height { get; set; }

        public override string ToString()
        {
            // A null component name yields an empty string.
            return component.ComponentName ?? "";
        }

        public string GetComponentId()
        {
            return this.component.ComponentId;
        }
    }
    #endregion
}
