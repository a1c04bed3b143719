namespace Welnotec.Designers.Forms.Containers
{
    #region

    using System;
    using System.Linq;
    using NorbeTix.UI.Forms;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.Page;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.Design.Properties;
    using Welnotec.Components;

    #endregion

    /// <summary>
    /// Scrolling container with a single child. The child is restored through the base class's
    /// ReadChildInfo callback rather than by its own stream keys.
    /// </summary>
    public class SilverScrollBox : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainer, IPrintExport
    {
        // Silverlight Client Settings
        #region Client Options and Settings

        /// <summary>
        /// The JSON Data that will be created and used for RuntimeData
        /// </summary>
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo => this.Child != null ? new SilverContainerChildInfo[] { this.Child.ToClientData() }
            : new SilverContainerChildInfo[0];

        #endregion

        #region Read/Store

        /// <summary>
        /// Reads the child info, storing it in to the child array
        /// </summary>
        /// <param name="stream">The stream of data</param>
        /// <param name="child">The child</param>
        /// <param name="prefix">The prefix</param>
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            // The base class reads first, then the child is wrapped and handed to the handler
            // hooked by BeforeRead.
            base.ReadChildInfo(stream, child, prefix);

            var childInfo = new SilverScrollBoxChildInfo(child);
            // Outside a BeforeRead/ReadComplete window no handler is attached, so the child read
            // here is not stored in Child.
            if (this.ChildRead != null) this.ChildRead(childInfo);
        } // end of method ReadChildInfo

        /// <summary>
        /// The child, the info surrounding it
        /// </summary>
        public SilverScrollBoxChildInfo Child { get; private set; }

        public SilverScrollBox()
        {
            this.Child = new SilverScrollBoxChildInfo(this.Child);
        }  // end constructor

        /// <summary>
        /// Called before read starts, allows us to set initial values before components are read.
        /// </summary>
        public void BeforeRead()
        {
            // Clears the child so that a stream without a child leaves Child null after the read.
            this.Child = null;
            this.ChildRead += this.OnChildRead;
        } // end of method BeforeRead

        /// <summary>
        /// Handles the <see cref="ChildRead"/> event.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnChildRead(SilverScrollBoxChildInfo obj)
        {
            this.Child = obj;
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

        #endregion

        /// <summary>
        /// The child read event call, private so only our read method calls this.
        /// </summary>
        private event Action<SilverScrollBoxChildInfo> ChildRead;

        /// <summary>
        /// Gets or sets the children for the form container.
        /// </summary>
        /// <value>The children for the form container.</value>
        IFormComponent[] IFormContainer.Children
        {
            // Returns zero or one form component, depending on whether the child is a form
            // component.
            get { return this.Child != null && this.Child.Child is IFormComponent ? new[] { (IFormComponent)this.Child.Child } : new IFormComponent[0]; }
        } // end of method Children

        /// <summary>
        /// Exports the first child info for printing, if it supports it.
        /// </summary>
        /// <param name="context">The print export context.</param>
        /// <returns>The exported element, or null.</returns>
        public ExportElement Export(PrintExportContext context)
        {
            // Export uses the base class's ChildrenInfo, not Child. It returns null when that list
            // is null, empty, or its first entry is not exportable.
            IPrintExport exportable = (this.ChildrenInfo ?? new SilverContainerChildInfo[0]).FirstOrDefault() as IPrintExport;
            return exportable != null ? exportable.Export(context) : null;
        } // end of method Export
    } // end of class SilverScrollBox

    public sealed class SilverScrollBoxChildInfo : SilverContainerChildInfo
    {
        public SilverScrollBoxChildInfo(object child)
            : base(child)
        {
        } // end constructor
    } // end of class SilverScrollBoxChildInfo
}
