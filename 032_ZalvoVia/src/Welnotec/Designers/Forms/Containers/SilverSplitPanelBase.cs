namespace Welnotec.Designers.Forms.Containers
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NorbeTix.UI.Forms;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Utilities;
    using Welnotec.Components;

    #endregion

    /// <summary>
    /// Base class for the two-panel split containers. Each panel's content is stored under keys
    /// numbered by panel, 1 or 2.
    /// </summary>
    [Writable]
    public abstract class SilverSplitPanelBase : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainer
    {
        #region Privates

        /// <summary>
        /// The first panel takes 50 percent by default. No range is enforced on this value.
        /// </summary>
        private double initialPercent = 50;
        private bool rememberPercent = false;

        #endregion

        #region Publics

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Percent of First Panel", "Split Container")]
        public double InitialPercent
        {
            get { return this.initialPercent; }
            set { this.ChangeProperty(ref this.initialPercent, value, "InitialPercent"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Remember Percent", "Split Container")]
        public bool RememberPercent
        {
            get { return this.rememberPercent; }
            set { this.ChangeProperty(ref this.rememberPercent, value, "RememberPercent"); }
        }

        /// <summary>
        ///     The JSON Data that will be created and used for RuntimeData
        /// </summary>
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo => this.Children?.Select(c => c.ToClientData()).ToArray();

        #endregion

        public override void Save(WriteStream stream)
        {
            // super call
            base.Save(stream);

            // save each panel's content
            this.SavePanelContent(stream, this.Children.FirstOrDefault(c => c.PanelIndex == 1), 1);
            // Panels are saved in order 1 then 2, under keys such as "child_2_type" and
            // "child_2_body".
            this.SavePanelContent(stream, this.Children.FirstOrDefault(c => c.PanelIndex == 2), 2);
        } // end of method Save

        /// <summary>
        /// Saves panel content to the stream
        /// </summary>
        /// <param name="stream">The stream of writable data in which to save</param>
        /// <param name="child">The child or container</param>
        /// <param name="panelIndex">The panel number, 1 or 2</param>
        private void SavePanelContent(WriteStream stream, SilverContainerChildInfo child, int panelIndex)
        {
            // check to see if we have any children
            if (child == null || child.Child == null)
            {
                // no child: just write an empty type
                stream.Add("child_" + panelIndex + "_type", string.Empty);
            }
            else
            {
                // type with child
                stream.Add("child_" + panelIndex + "_type", child.ChildType.AssemblyQualifiedName);
                stream.Add("child_" + panelIndex + "_body", child.Child);
            } // end if-else
        } // end of method SavePanelContent

        /// <summary>
        /// Reads the state of the component
        /// </summary>
        /// <param name="stream">The stream of data</param>
        public override void Read(ReadStream stream)
        {
            // super call
            base.Read(stream);

            // validate we have a read event to call (nothing we'll will anger if we don't call)
            if (this.ChildRead == null) return;

            // attempt to read panel 1
            this.ReadPanelContent(stream, 1);

            // attempt to read panel 2
            this.ReadPanelContent(stream, 2);
        } // end of method Read

        /// <summary>
        /// Reads specific panel content
        /// </summary>
        /// <param name="stream">The stream of readable data</param>
        /// <param name="panelIndex">1 or 2, matching the desired panel of data to get</param>
        private void ReadPanelContent(ReadStream stream, int panelIndex)
        {
            // find the child type
            string type = stream.GetValue<string>("child_" + panelIndex + "_type", string.Empty);

            // is there a type?
            if (!string.IsNullOrEmpty(type))
            {
                // An unresolved type or a null body skips that panel silently. Unlike the
                // single-child containers, the handler is not called with null.
                Type childType = TypeUtilities.FindTypeByFullName(type, true);

                // did we find the child type? (sanity check: making sure we find it, only way it shouldn't be found would be someone removed a the container class)
                if (childType != null)
                {
                    // read in the child
                    object child = stream.GetValue("child_" + panelIndex + "_body", childType);

                    // did we find the child?
                    if (child != null)
                    {
                        // call the panel read
                        this.ChildRead(new SilverSplitPanelChildInfo(panelIndex, child));
                    } // end if
                } // end if
            } // end if
        } // end of method ReadPanelContent

        /// <summary>The event to call when reading the child back</summary>
        private event Action<SilverSplitPanelChildInfo> ChildRead;

        /// <summary>
        /// The children of this container, derived from the parent concept(s)
        /// </summary>
        public List<SilverSplitPanelChildInfo> Children { get; private set; }

        public SilverSplitPanelBase()
        {
            // The list is created here so that BeforeRead and OnChildRead can use it without null
            // checks.
            this.Children = new List<SilverSplitPanelChildInfo>();
        } // end constructor

        /// <summary>
        /// Called before read starts, allows us to set initial values before components are read.
        /// </summary>
        public void BeforeRead()
        {
            // Clears the list so the panels read from the stream replace the earlier ones rather
            // than adding to them.
            this.Children.Clear();
            this.ChildRead += this.OnChildRead;
        } // end of method BeforeRead

        /// <summary>
        /// Handles the <see cref="ChildRead"/> event.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnChildRead(SilverSplitPanelChildInfo obj)
        {
            // Entries are appended in read order: panel 1, then panel 2. Absent panels are left
            // out, so the list position need not equal PanelIndex.
            this.Children.Add(obj);
        } // end of method OnChildRead

        /// <summary>
        /// Called when read is complete, allows us to unwire events so items are not replaced, etc.
        /// </summary>
        public override void ReadComplete()
        {
            // allow the base class to perform its logic
            base.ReadComplete();

            // unwire events that may cause problems
            this.ChildRead -= this.OnChildRead;
        } // end of method ReadComplete

        /// <summary>
        /// Only children that are form components are listed, so the result may hold fewer entries
        /// than Children.
        /// </summary>
        IFormComponent[] IFormContainer.Children => this.Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();
    } // end of class SilverSplitPanelBase

    public sealed class SilverSplitPanelChildInfo : SilverContainerChildInfo
    {
        /// <summary>
        /// The panel number, 1 or 2, taken from the stream key the child was read under.
        /// </summary>
        public int PanelIndex { get; private set; }

        public SilverSplitPanelChildInfo(int panel, object child)
            : base(child)
        {
            this.PanelIndex = panel;
        } // end constructor

        public override SilverContainerChildInfo ToClientData()
        {
            // Only the panel index is kept for the client. The child itself is cleared, so the
            // client data does not carry the component body.
            return new SilverSplitPanelChildInfo(this.PanelIndex, this.Child)
            {
                Child = null
            };
        } // end of method ToClientData
    } // end of class SilverSplitPanelChildInfo

    /// <summary>
    /// Horizontal variant. All storage and child handling come from SilverSplitPanelBase.
    /// </summary>
    public class SilverSplitPanelHorizontal : SilverSplitPanelBase
    {
    } // end of class SilverSplitPanelHorizontal
}
