/*
 * An abstract stack container that keeps one entry per child in Children, filled while the
 * container is being read. BeforeRead clears the list and subscribes OnChildRead to the private
 * ChildRead event. Each ReadChildInfo call then wraps the child in a SilverStackChildInfo and
 * raises the event, which appends it. ReadComplete unsubscribes, so ReadChildInfo calls outside
 * that window add nothing. InnerMargin and OuterMargin store only finite, non-negative numbers.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;
using Silverdark.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Designers.Forms.Containers
{
    public abstract class SilverStackBase : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainer, IFormComponent
    {
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo
        {
            get
            {
                // Returns null when Children is null; otherwise one client entry per child, in
                // list order.
                return Children?.Select(c => c.ToClientData()).ToArray();
            }
        }

        #region Properties

        SilverStackFillMode fillMode;
        [ClientOption]
        [PropertyClassification(20, "Children size mode", new string[] { "Common Properties" })]
        [WritableValue]
        public virtual SilverStackFillMode FillMode
        {
            get => fillMode;
            set
            {
                // The early return compares the incoming value, so a repeated assignment raises no
                // change notification.
                if (fillMode == value)
                    return;

                fillMode = value;
                OnPropertyChanged(nameof(FillMode));
            }
        }

        double innerMargin = 0;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Inner Margin", new string[] { "View" })]
        public double InnerMargin
        {
            get => innerMargin;
            set
            {

                // The check runs before clamping, so NaN never compares equal and always passes;
                // setting -5 while the margin is 0 still stores 0 and raises the notification.
                if (innerMargin == value)
                    return;

                // NaN, positive or negative infinity, and any negative number are all stored as 0;
                // for example 3.5 stays 3.5 and -2 becomes 0.
                innerMargin = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                OnPropertyChanged(nameof(InnerMargin));
            }
        }

        double outerMargin = 0;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(21, "Outer Margin", new string[] { "View" })]
        public double OuterMargin
        {
            get => outerMargin;
            set
            {

                if (outerMargin == value)
                    return;

                outerMargin = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                OnPropertyChanged(nameof(OuterMargin));
            }
        }
        #endregion
        public List<SilverStackChildInfo> Children { get; private set; }

        public SilverStackBase()
        {
            Children = new List<SilverStackChildInfo>();
        }

        /// <summary>
        /// Adds no stack-specific keys; only the base container's child data is written.
        /// </summary>
        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);
        }

        private event Action<SilverStackChildInfo> ChildRead;
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);
            // Only listeners attached by BeforeRead receive the wrapped child; with no subscriber
            // the entry is discarded.
            ChildRead?.Invoke(new SilverStackChildInfo(child));
        }

        public void BeforeRead()
        {
            // Clearing first keeps entries from an earlier read from mixing with the new ones.
            Children.Clear();
            ChildRead += OnChildRead;
        }

        private void OnChildRead(SilverStackChildInfo obj)
        {
            Children.Add(obj);
        }

        public override void ReadComplete()
        {
            base.ReadComplete();
            // Base completion runs first, then the collector is detached, ending the read window
            // opened by BeforeRead.
            ChildRead -= OnChildRead;
        }

        /// <summary>
        /// OfType drops both nulls and child objects that do not implement IFormComponent.
        /// </summary>
        IFormComponent[] IFormContainer.Children => Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();
    }

    public sealed class SilverStackChildInfo : SilverContainerChildInfo
    {
        public SilverStackChildInfo(object child) : base(child)
        {
        }
    }
}
