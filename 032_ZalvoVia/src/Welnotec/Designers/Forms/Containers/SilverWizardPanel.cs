/*
 * A canvas-based wizard panel that holds border, corner-radius, curve, margin and position
 * settings, plus a Left and Top position for each child. Read loads each setting only when its key
 * is present, so a missing key keeps the current field value. Child positions are written as
 * prefix_left and prefix_top keys and read back into SilverWizardChildInfo entries. These entries
 * are collected into Children by the same cycle as the other containers: BeforeRead subscribes,
 * ReadChildInfo raises ChildRead, and ReadComplete unsubscribes. The Wizard* properties get and
 * set the fields directly, with no change notification.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Windows;

namespace Welnotec.Designers.Forms.Containers
{
    public class SilverWizardPanel : SilverCanvas, IBeforeRead, IReadComplete, IFormContainer, IFormComponent
    {
        double radius;
        double radiusExtent;
        bool insideCurve;
        bool autoAdjustMargins;
        Thickness wizardPanelBorder;
        WizardPosition wizardPosition;

        public override void Read(ReadStream stream)
        {
            // Base data is read first; the wizard-specific keys below only add to it.
            base.Read(stream);

            if (stream.ContainsValue("PanelBorder"))
            {
                wizardPanelBorder = stream.GetValue<Thickness>("PanelBorder");
            }
            
            if (stream.ContainsValue("Radius"))
            {
                radius = stream.GetValue<double>("Radius");
            }
            
            if (stream.ContainsValue("Extent"))
            {
                radiusExtent = stream.GetValue<double>("Extent");
            }
            
            if (stream.ContainsValue("InsideCurve"))
            {
                insideCurve = stream.GetValue<bool>("InsideCurve");
            }
           
            if (stream.ContainsValue("AutoAdjustMargins"))
            {
                autoAdjustMargins = stream.GetValue<bool>("AutoAdjustMargins");
            }

            // Unlike the other keys, the position is read inside a try block, and any conversion
            // exception resets it to the enum's default instead of aborting the read.
            if (stream.ContainsValue("WizardPosition"))
            {
                try
                {
                    wizardPosition= stream.GetValue<WizardPosition>("WizardPosition");

                }
                catch (Exception)
                {
                    // This fails when Diagram was created in previous versions (9.0.4 for instance) with Custom1 Action
                    wizardPosition = default(WizardPosition);
                }
            }
        }
        [PropertyHidden]
        public double WizardBorderWidth { get { return base.BorderWidth; } set{} }
        [PropertyHidden]
        public double WizardDesignerCornerRadius {
            get {
                // Mirrors the base corner radius; the empty setter discards any assigned value.
                return base.DesignerCornerRadius;
            }
            set
            {
            }
        }
        [PropertyHidden]
        public Thickness WizardPanelBorder {
            get {
                return wizardPanelBorder;
            }
            set {
                wizardPanelBorder = value;
            }
        }
        [PropertyHidden]
        public double WizardRadius
        {
            get {
                return radius;
            }
            set {
                radius = value;
            }
        }
        [PropertyHidden]
        public double WizardExtent {
            get {
                return radiusExtent;
            }
            set {
                radiusExtent = value;
            }
        }
        /// <summary>
        /// Among these wizard settings, only WizardPosition carries WritableValue.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public WizardPosition WizardPosition {
            get {
                return wizardPosition;
            }
            set
            {
                wizardPosition = value;
            }
        }
        [PropertyHidden]
        public bool WizardInsideCurve {
            get {
                return insideCurve;
            }
            set {
                insideCurve = value;
            }
        }
        [PropertyHidden]
        public bool WizardAutoAdjustMargins {
            get {
                return autoAdjustMargins;
            }
            set {
                autoAdjustMargins = value;
            }
        }

        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);

            // Entries of other types get only the base data, with no position keys.
            SilverWizardChildInfo ch = child as SilverWizardChildInfo;

            if (ch == null)
                return;
            
            stream.Add($"{prefix}_left", ch.Left);
            stream.Add($"{prefix}_top", ch.Top);
        }

        private event Action<SilverWizardChildInfo> ChildRead;
        protected override void ReadChildInfo(ReadStream stream, object child, String prefix)
        {
            base.ReadChildInfo(stream, child, prefix);

            // Left and top are read for every child, even when no collector is attached, in which
            // case the built entry is discarded.
            double left = stream.GetValue<double>($"{prefix}_left");
            double top = stream.GetValue<double>($"{prefix}_top");

            var childInfo = new SilverWizardChildInfo(child, left, top);

            if (ChildRead != null)
                ChildRead(childInfo);
        }

        public List<SilverWizardChildInfo> Children { get; private set; }
        public SilverWizardPanel()
        {
            Children = new List<SilverWizardChildInfo>();
        }

        public void BeforeRead()
        {
            // Clearing first keeps positions from an earlier read out of the new list.
            Children.Clear();
            ChildRead += OnChildRead;
        }

        private void OnChildRead(SilverWizardChildInfo obj)
        {
            Children.Add(obj);
        }

        public override void ReadComplete()
        {
            base.ReadComplete();
            // Base completion runs first, then the collector is detached.
            ChildRead -= OnChildRead;
        }

        /// <summary>
        /// OfType drops nulls and children that do not implement IFormComponent.
        /// </summary>
        IFormComponent[] IFormContainer.Children => Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();
    }

    public sealed class SilverWizardChildInfo : SilverContainerChildInfo
    {
        /// <summary>
        /// Read-only outside the constructor; a position is fixed when the entry is built.
        /// </summary>
        public double Left { get; private set; }
        public double Top { get; private set; }
        public SilverWizardChildInfo(object child, double left, double top) : base(child)
        {
            Left = left;
            Top = top;
        }
    }
}
