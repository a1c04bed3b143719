/*
 * Keeps design-time form components at free Left/Top positions inside a container and carries
 * those positions through reading, writing, editing and print export. Each child is held in a
 * SilverCanvasChildInfo entry of the Children list, which is the only record of where it sits.
 * Reading needs BeforeRead first: it empties the list and subscribes to ChildRead, ReadChildInfo
 * raises that event once per stored child, and ReadComplete unsubscribes. Before a write,
 * BeforeWrite copies the list into ChildrenInfo, and SaveChildInfo adds each entry's position
 * under its prefix. Export turns the same entries into pixel rectangles on an export canvas.
 */
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// The container interfaces are implemented explicitly, so calls such as AddChild or
    /// RemoveChild must go through IFormContainerEx; code inside the class does this with a cast to
    /// that interface.
    /// </summary>
    public class SilverCanvas : SilverContainerBase, 
        IBeforeRead,
        IReadComplete,
        IFormContainerEx,
        IFormContainer,
        IFormComponent,
        IBeforeWrite,
        IFormCanvasContainer,
        IPrintExport
    {
        /// <summary>
        /// Ordered list of child entries: AddChild appends at the end, while ReplaceChild keeps an
        /// entry's index and position.
        /// </summary>
        [FormOnlyClientOption]
        public List<SilverCanvasChildInfo> Children { get; private set; }
        public SilverCanvas() : base("Canvas", 200, 200)
        {
            // Created here so Children is not null on a new instance before any read.
            Children = new List<SilverCanvasChildInfo>();
        }

        public void BeforeRead()
        {
            // Clearing first keeps entries from an earlier state from staying next to the ones
            // read back; without it each read would append duplicates.
            Children.Clear();
            // The handler must be attached before ReadChildInfo runs, otherwise ChildRead has no
            // subscriber and the read entries are lost.
            ChildRead += OnChildRead;
        }
        void OnChildRead(SilverCanvasChildInfo info)
        {
            // Entries whose child could not be read are dropped instead of being added as empty
            // slots.
            if (info.Child == null) return;
            (this as IFormContainerEx).AddChild(info.Child as IFormComponent, new FormComponentInfo { Left = info.Left, Top = info.Top });
        }
        public override void ReadComplete()
        {
            base.ReadComplete();
            // Detaching stops later ReadChildInfo calls from adding children, and keeps the next
            // BeforeRead from attaching the handler twice, which would add every child twice.
            ChildRead -= OnChildRead;
        }

        /// <summary>
        /// OfType drops null children and any that are not IFormComponent, so this array can be
        /// shorter than the list.
        /// </summary>
        IFormComponent[] IFormContainer.Children => Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();

        public void BeforeWrite()
        {
            // Copies the current entries into ChildrenInfo; entries added or removed after this
            // call do not appear in that array until BeforeWrite runs again.
            ChildrenInfo = Children.ToArray();
        }

        void IFormContainerEx.AddChild(IFormComponent child, FormComponentInfo componentInfo)
        {
            // When the anchor is not TopLeft, the given point is taken as the child's right and
            // bottom edge and converted to a top-left position. For example, Left 300 with
            // RequestedWidth 100 is stored as 200. Stored Left and Top are always the top-left
            // corner.
            Children.Add(new SilverCanvasChildInfo(
                child, 
                componentInfo.AnchorPoint == CreationAnchorPoint.TopLeft ? componentInfo.Left : componentInfo.Left - child.RequestedWidth, 
                componentInfo.AnchorPoint == CreationAnchorPoint.TopLeft ? componentInfo.Top : componentInfo.Top - child.RequestedHeight
                ));
            child.Container = (IFormContainer)this;
        }

        /// <summary>
        /// componentId is ignored; the label becomes an ordinary positioned child with the same
        /// anchor handling as AddChild.
        /// </summary>
        void IFormContainerEx.AddLabel(string componentId, IFormComponent labelComponent, FormComponentInfo labelComponentInfo)
        {
            (this as IFormContainerEx).AddChild(labelComponent, labelComponentInfo);
        }

        void IFormContainerEx.RemoveChild(IFormComponent child)
        {
            var childIndex = FormContainerHelper.FindChildIndex(Children, child);
            if (childIndex > -1)
            {
                Children.RemoveAt(childIndex);
            }
            // The child is detached even when it was not found in the list.
            child.Container = null;
        }

        bool IFormContainerEx.CanPaste => true;

        void IFormContainerEx.Paste(IFormComponent component, FormComponentInfo componentInfo)
        {
            // A null component is ignored silently; otherwise pasting is the same as adding,
            // anchor conversion included.
            if (component == null) return;
            (this as IFormContainerEx).AddChild(component, componentInfo);
        }

        /// <summary>
        /// The requested size is always applied, but the position only when the child is in the
        /// list. Left and Top are stored as given, with no anchor conversion.
        /// </summary>
        void IFormContainerEx.UpdateChild(IFormComponent child, FormComponentInfo componentInfo)
        {
            child.RequestedWidth = componentInfo.Width;
            child.RequestedHeight = componentInfo.Height;
            var childInfo = FormContainerHelper.FindChild(Children, child);
            if (childInfo != null)
            {
                childInfo.Left = componentInfo.Left;
                childInfo.Top = componentInfo.Top;
            }
        }

        void IFormContainerEx.ReplaceChild(IFormComponent child, IFormComponent newChild)
        {
            int childIndex = FormContainerHelper.FindChildIndex(Children, child);
            if (childIndex > -1)
            {
                child.Container = null;
                // The new component takes over the old entry's slot, so it keeps the old Left, Top
                // and list order.
                Children[childIndex].Child = newChild as SilverFormComponentBase;
                newChild.Container = (IFormContainer)this;

                // All of this runs only when the old child was found; an unknown child leaves the
                // canvas unchanged.
                FormContainerHelper.ReplaceComponentId(child, newChild);
            }
        }

        /// <summary>
        /// Adds the child's Left and Top as editable properties next to those the original provider
        /// offers, by blending it with a reflection provider over a SilverCanvasChildEditor bound
        /// to the child's entry. For a null child, an empty canvas or a child not on this canvas,
        /// the original provider is returned unchanged.
        /// </summary>
        IContextProvider IFormContainerEx.OverrideContextProvider(IFormComponent child, IContextProvider original)
        {
            if (child == null || Children.Count == 0) return original;

            int childIndex = FormContainerHelper.FindChildIndex(Children, child);
            if (childIndex < 0) return original;

            SilverCanvasChildInfo childInfo = Children[childIndex];

            BlenderContextProvider blender = new BlenderContextProvider();
            blender.AddProvider(original);
            blender.AddProvider(new ReflectionContextProvider(new SilverCanvasChildEditor(childInfo)));
            return blender;
        }

        /// <summary>
        /// Every child gets the same interaction: drag resizing in all directions, corners
        /// included.
        /// </summary>
        ElementInteractionInfo IFormContainerEx.GetChildInteractionInfo(IFormComponent child)
        {
            return new ElementInteractionInfo
            {
                ResizeDirection = ResizeDirection.All,
                UseCorners = true,
                ResizeType = ResizeType.ByDrag
            };
        }

        /// <summary>
        /// Each entry is copied without its Child, so the client receives positions only; the
        /// result is null if Children is null.
        /// </summary>
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo => Children?.Select(c => c.ToClientData()).ToArray();

        [ClientOption]
        public virtual SilverCanvasChildInfo[] CanvasClientChildrenInfo
        {
            get
            {
                // This cast relies on SilverCanvasChildInfo.ToClientData returning a
                // SilverCanvasChildInfo.
                return ClientChildrenInfo.Cast<SilverCanvasChildInfo>().ToArray();
            }
        }

        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);

            // Entries of another type get only the base fields. Keys are the prefix plus _left and
            // _top, so prefix c0 gives c0_left and c0_top, the same keys ReadChildInfo reads back.
            if (!(child is SilverCanvasChildInfo childInfo)) return;

            stream.Add($"{prefix}_left", childInfo.Left);
            stream.Add($"{prefix}_top", childInfo.Top);
        }

        event Action<SilverCanvasChildInfo> ChildRead;

        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);

            var left = stream.GetValue<double>($"{prefix}_left");
            var top = stream.GetValue<double>($"{prefix}_top");
            var childInfo = new SilverCanvasChildInfo(child, left, top);
            // Outside a BeforeRead and ReadComplete pair there is no subscriber and the entry is
            // discarded.
            ChildRead?.Invoke(childInfo);
        }

        /// <summary>
        /// Builds an ExportLayoutCanvas sized to the canvas's requested width and height. Each
        /// child that implements IPrintExport and returns content is placed at its rounded Left and
        /// Top with its requested size; other children are left out of the export.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            List<Tuple<IFormComponent, RectangleF>> exportChildren = new List<Tuple<IFormComponent, RectangleF>>();
            FillChildrenForExporting(exportChildren);

            var layoutChildren = new List<ExportLayoutCanvasChild>();
            foreach (var child in exportChildren)
            {
                ExportElement childContent = null;

                if (child.Item1 is IPrintExport exportableChild) childContent = exportableChild.Export(context);
                if (childContent != null)
                {
                    childContent.Width = new ExportDimension(ExportDimensionType.Pixels, child.Item2.Width); // Setting child width here is vital
                    childContent.Height = new ExportDimension(ExportDimensionType.Pixels, child.Item2.Height); // Setting child height here is vital
                    // Math.Round with no mode rounds halves to even: Left 10.5 becomes 10 and 11.5
                    // becomes 12.
                    layoutChildren.Add(new ExportLayoutCanvasChild
                    {
                        Content = childContent,
                        Left = (int)Math.Round(child.Item2.Left),
                        Top = (int)Math.Round(child.Item2.Top)
                    });
                }
            }

            return new ExportLayoutCanvas
            {
                Children = layoutChildren.ToArray(),
                Width = new ExportDimension(ExportDimensionType.Pixels, RequestedWidth),
                Height = new ExportDimension(ExportDimensionType.Pixels, RequestedHeight)
            };
        }

        /// <summary>
        /// Pairs each child with a rectangle from its stored Left and Top and its requested size;
        /// for example Left 20, Top 30 and size 100 by 50 give a rectangle from (20,30) to
        /// (120,80). Null entries and entries without a child are skipped.
        /// </summary>
        void FillChildrenForExporting(List<Tuple<IFormComponent, RectangleF>> output)
        {
            foreach (var child in Children)
            {
                if (child == null || child.Child == null || child.Child == null)
                {
                    continue;
                }

                output.Add(new Tuple<IFormComponent, RectangleF>((IFormComponent)child.Child, new RectangleF((float)child.Left, (float)child.Top,
                    (float)((IFormComponent)child.Child).RequestedWidth, (float)((IFormComponent)child.Child).RequestedHeight)));
            }
        }

        /// <summary>
        /// Property-editor view of one entry: reads and writes go straight to the shared
        /// SilverCanvasChildInfo, so edits move the child on the canvas without any copy.
        /// </summary>
        public class SilverCanvasChildEditor : IValidationSource
        {
            SilverCanvasChildInfo childInfo;
            public SilverCanvasChildEditor(SilverCanvasChildInfo childInfo)
            {
                this.childInfo = childInfo;
            }
            [PropertyClassification(5, "Left", "Size and Tabs")]
            public double Left
            {
                get
                {
                    if (childInfo == null) return 0;
                    return childInfo.Left;
                }
                set
                {
                    // Setting the same value raises no PropertyChanged; NaN never equals itself,
                    // so assigning NaN raises it every time.
                    if (childInfo != null && childInfo.Left != value)
                    {
                        childInfo.Left = value;
                        OnPropertyChanged("Left");
                    }
                }
            }

            [PropertyClassification(7, "Top", "Size and Tabs")]
            public double Top
            {
                get
                {
                    if (childInfo == null) return 0;
                    return childInfo.Top;
                }
                set
                {
                    if (childInfo != null && childInfo.Top != value)
                    {
                        childInfo.Top = value;
                        OnPropertyChanged("Top");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// NaN or negative Left or Top is a fatal issue; zero and any positive value pass, with
            /// no upper bound.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();
                if (double.IsNaN(Left) || Left < 0)
                {
                    issues.Add(new ValidationIssue(Left, "Please enter a valid number", "Invalid Input", BreakLevel.Fatal, "Left"));
                }

                if (double.IsNaN(Top) || Top < 0)
                {
                    issues.Add(new ValidationIssue(Top, "Please enter a valid number", "Invalid Input", BreakLevel.Fatal, "Top"));
                }
                return issues.ToArray();
            }
        }
    }

    [ClientOptionProvider]
    public sealed class SilverCanvasChildInfo : SilverContainerChildInfo
    {
        [ClientOption]
        public double Left { get; set; }
        [ClientOption]
        public double Top { get; set; }

        public SilverCanvasChildInfo(object child, double left, double top) : base(child)
        {
            Left = left;
            Top = top;
        }

        /// <summary>
        /// The initializer runs after the constructor, so the copy ends with a null Child while the
        /// original entry keeps its component.
        /// </summary>
        public override SilverContainerChildInfo ToClientData()
        {
            return new SilverCanvasChildInfo(Child, Left, Top) { Child = null };
        }
    }
}
