/*
 * Holds one child component inside a designer part that has separate header and content styling,
 * and saves that child as its assembly-qualified type name under child_type plus its body under
 * child_body. Loading the child takes three calls in order: BeforeRead clears Child and subscribes
 * OnChildRead to the private ChildRead event, Read decodes the child and raises that event, and
 * ReadComplete unsubscribes. Read returns before touching the child when nothing is subscribed, so
 * a Read without BeforeRead leaves Child as it was. Each styling property stores one field and
 * raises a change notification under its own name.
 */
namespace Welnotec.Designers.Forms.Containers
{
    #region

    using System;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Forms;
    using NorbeTix.UI.Utilities;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Page;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.Image;
    using TorveNor.Utilities;
    using Welnotec.Components;

    #endregion

    /// <summary>
    /// Sealed designer part that holds at most one child in the Child wrapper; the client data,
    /// form children and print export all come from that single reference.
    /// </summary>
    public sealed class SilverPartContainer : SilverPart, IClientContainer, IBeforeRead, IReadComplete, IFormContainer, IPrintExport
    {
        #region Private Members

        #region Header

        /// <summary>
        /// Header height, 40 until set; unlike the border widths, it is stored as given with no
        /// range check.
        /// </summary>
        private int headerHeight = 40;
        /// <summary>
        /// Header defaults: full border, solid color background, and a centered, unstretched image
        /// position; the border width starts at 1.
        /// </summary>
        private HeaderContainerBorder headerBorderType = HeaderContainerBorder.Full;
        private SilverContainerBackgroundType headerBackgroundType = SilverContainerBackgroundType.Color;
        private SilverContainerBackgroundAlignmentX headerBackgroundAlignmentX = SilverContainerBackgroundAlignmentX.Center;
        private SilverContainerBackgroundAlignmentY headerBackgroundAlignmentY = SilverContainerBackgroundAlignmentY.Center;
        private bool headerBackgroundStretch = false;
        /// <summary>
        /// Header and content start with the same background and border color strings, so both
        /// areas look alike until one of them is changed.
        /// </summary>
        private DesignerColor headerBackgroundColor = new DesignerColor { ColorName = "#FFFFFF" };
        private DesignerColor headerBorderColor = new DesignerColor { ColorName = "#C2C2C2" };
        private double headerBorderWidth = 1;
        /// <summary>
        /// Both start as null; nothing here creates default label attributes or a default image.
        /// </summary>
        private LabelAttributes headerLabelAttributes;
        private ImageInfo headerBackgroundImage;

        #endregion

        #region Content

        /// <summary>
        /// Content styling mirrors the header fields but has no border type, height or label
        /// attributes.
        /// </summary>
        private SilverContainerBackgroundType contentBackgroundType = SilverContainerBackgroundType.Color;
        private DesignerColor contentBackgroundColor = new DesignerColor { ColorName = "#FFFFFF" };
        private DesignerColor contentBorderColor = new DesignerColor { ColorName = "#C2C2C2" };
        private SilverContainerBackgroundAlignmentX contentBackgroundAlignmentX = SilverContainerBackgroundAlignmentX.Center;
        private SilverContainerBackgroundAlignmentY contentBackgroundAlignmentY = SilverContainerBackgroundAlignmentY.Center;
        private bool contentBackgroundStretch = false;
        private double contentBorderWidth = 1;
        private ImageInfo contentBackgroundImage;

        #endregion

        #region Settings

        /// <summary>
        /// Null until set through CssClass.
        /// </summary>
        private string cssClass;

        #endregion

        #endregion

        public SilverPartContainer()
        {
            // The part starts with no child, so a Save before any read writes an empty child_type,
            // which Read treats as a failed read.
            this.Child = null;
        } // end constructor

        #region Storage

        /// <summary>Saves the current state of the component</summary>
        /// <param name="stream">The stream to be written</param>
        public override void Save(WriteStream stream)
        {
            // super call
            base.Save(stream);

            // check to see if we have any children
            if (this.Child == null || this.Child.Child == null)
            {
                // no child: just write an empty type
                stream.Add("child_type", string.Empty);
            }
            else
            {
                // type with child
                stream.Add("child_type", this.Child.ChildType.AssemblyQualifiedName);
                // The body is written under a fixed key next to its type name, and Read needs that
                // type before it can turn child_body back into an object, so the two keys must
                // stay paired.
                stream.Add("child_body", this.Child.Child);
            } // end if-else
        } // end of method Save

        /// <summary>Reads the state of the component</summary>
        /// <param name="stream">The stream of data</param>
        public override void Read(ReadStream stream)
        {
            // super call
            base.Read(stream);

            // validate we have a read event to call (nothing we'll will anger if we don't call)
            if (this.ChildRead == null) return;

            // find the child type
            string type = stream.GetValue("child_type", string.Empty);

            // is there a type?
            bool readSuccessful = true;
            // An empty child_type is what Save writes when there is no child, so an empty
            // container also ends in the failure branch and reports null.
            if (string.IsNullOrEmpty(type))
            {
                // Each failure path only clears the flag, so the single call at the end reports
                // all three failures the same way.
                readSuccessful = false;
            }
            else
            {
                // lookup the type
                Type childType = TypeUtilities.FindTypeByFullName(type, true);
                // Null when the saved name no longer resolves to a type, which makes the child
                // body unreadable.
                if (childType == null)
                {
                    readSuccessful = false;
                }
                else
                {
                    // read in the child
                    object child = stream.GetValue("child_body", childType);
                    // The type resolved, but child_body did not yield an object.
                    if (child == null)
                    {
                        readSuccessful = false;
                    }
                    else
                    {
                        // call the read event with the read child
                        this.ChildRead(new SilverPartContainerChildInfo(child));
                    } // end if-else
                } // end if-else
            } // end if-else

            // did we fail to read the child?
            if (!readSuccessful)
            {
                // call it with last parameter null to ensure called
                this.ChildRead(null);
            } // end if
        } // end of method Read


        /// <summary>The event to call when reading the child back</summary>
        private event Action<SilverPartContainerChildInfo> ChildRead;

        #endregion

        #region Publics

        // ClientOption so the Portal Page can find the child part inside a container

        /// <summary>
        ///     The child part info, stored in a container of info because of collections
        /// </summary>
        [ClientOption]
        public SilverContainerChildInfo[] ClientChildrenInfo => this.Child != null
            ? new SilverContainerChildInfo[] { this.Child.ToClientData() }
            : new SilverContainerChildInfo[0];

        // designer property override: isCollapsable to ensure good designer gui and determine client side value
        [ClientOption]
        [WritableValue]
        [SilverPartPropertyEditor("Use portal settings", "Yes", "No")]
        [PropertyClassification(9, "Is Collapsable", "Settings")]
        public override bool? IsSilverPartCollapsable
        {
            // The isCollapsable field is not declared in this class, so it is inherited from the
            // base part; this override adds the designer and client attributes and a change
            // notification under this property's name.
            get { return this.isCollapsable; }
            set
            {
                this.isCollapsable = value;
                this.OnPropertyChanged("IsSilverPartCollapsable");
            }
        }

        #region Header

        /// <summary>
        ///     From Base: The height of the header, shown as header is collapsable
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(400, "Header height", "View", "Header")]
        public int HeaderHeight
        {
            // Returns the stored value unchanged, so a zero or negative height passes straight
            // through to the client option.
            get
            {
                return this.headerHeight;
            }
            set
            {
                this.headerHeight = value;
                this.OnPropertyChanged("HeaderHeight");
            } // end set
        }

        /// <summary>
        /// Chooses which header background settings apply; the image, alignment, stretch and color
        /// properties below are tied to this value through their PropertyHiddenByValue attributes.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Background Type", "View", "Header")]
        public SilverContainerBackgroundType HeaderBackgroundType
        {
            get { return this.headerBackgroundType; }
            set
            {
                this.headerBackgroundType = value;
                this.OnPropertyChanged("HeaderBackgroundType");
            }
        }

        /// <summary>
        /// Boolean view over the same field as HeaderBackgroundType, with no storage of its own.
        /// Setting true forces Transparent; setting false switches back to Color only when the type
        /// is Transparent. Example: with the type at Image, setting false leaves it at Image.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public bool HeaderTransparentBackground
        {
            get { return this.headerBackgroundType == SilverContainerBackgroundType.Transparent; }
            set
            {
                if (value) this.headerBackgroundType = SilverContainerBackgroundType.Transparent;
                else if (this.headerBackgroundType == SilverContainerBackgroundType.Transparent) this.headerBackgroundType = SilverContainerBackgroundType.Color;
            }
        }

        /// <summary>
        /// Null by default; assigning an image does not change HeaderBackgroundType.
        /// </summary>
        [ClientOption]
        [PropertyClassification(50, "Background Image", "View", "Header")]
        [WritableValue]
        [PropertyHiddenByValue("HeaderBackgroundType", SilverContainerBackgroundType.Image, false)]
        public ImageInfo HeaderBackgroundImage
        {
            get { return this.headerBackgroundImage; }
            set
            {
                this.headerBackgroundImage = value;
                this.OnPropertyChanged("HeaderBackgroundImage");
            }
        }

        /// <summary>
        /// Horizontal placement of the header image; its attributes tie it to both
        /// HeaderBackgroundType and HeaderBackgroundStretch.
        /// </summary>
        [ClientOption]
        [PropertyClassification(55, "Background Horizontal Alignment", "View", "Header")]
        [PropertyHiddenByValue("HeaderBackgroundType", SilverContainerBackgroundType.Image, false)]
        [PropertyHiddenByValue("HeaderBackgroundStretch", true, true)]
        [WritableValue]
        public SilverContainerBackgroundAlignmentX HeaderBackgroundAlignmentX
        {
            get { return this.headerBackgroundAlignmentX; }
            set
            {
                this.headerBackgroundAlignmentX = value;
                this.OnPropertyChanged("HeaderBackgroundAlignmentX");
            }
        }

        /// <summary>
        /// Vertical counterpart of HeaderBackgroundAlignmentX, with the same two attribute ties.
        /// </summary>
        [ClientOption]
        [PropertyClassification(56, "Background Vertical Alignment", "View", "Header")]
        [PropertyHiddenByValue("HeaderBackgroundType", SilverContainerBackgroundType.Image, false)]
        [PropertyHiddenByValue("HeaderBackgroundStretch", true, true)]
        [WritableValue]
        public SilverContainerBackgroundAlignmentY HeaderBackgroundAlignmentY
        {
            get { return this.headerBackgroundAlignmentY; }
            set
            {
                this.headerBackgroundAlignmentY = value;
                this.OnPropertyChanged("HeaderBackgroundAlignmentY");
            }
        }

        /// <summary>
        /// Stored on its own and does not reset either alignment field; the alignment pair refers
        /// to this value through their attributes.
        /// </summary>
        [ClientOption]
        [PropertyClassification(57, "Background Image Stretch", "View", "Header")]
        [PropertyHiddenByValue("HeaderBackgroundType", SilverContainerBackgroundType.Image, false)]
        [WritableValue]
        public bool HeaderBackgroundStretch
        {
            get { return this.headerBackgroundStretch; }
            set
            {
                this.headerBackgroundStretch = value;
                this.OnPropertyChanged("HeaderBackgroundStretch");
            }
        }

        /// <summary>
        /// Header fill used with the Color background type; the setter stores the reference as
        /// given, with no null check.
        /// </summary>
        [ClientOption]
        [PropertyClassification(100, "Background color", "View", "Header")]
        [PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("HeaderBackgroundType", SilverContainerBackgroundType.Color, false)]
        [PropertyHiddenByValue("HeaderBorderWidth", 0.0, true)]
        [WritableValue]
        public DesignerColor HeaderBackgroundColor
        {
            get { return this.headerBackgroundColor; }
            set
            {
                this.headerBackgroundColor = value;
                this.OnPropertyChanged("HeaderBackgroundColor");
            }
        }

        /// <summary>
        /// Border style of the header, stored separately from HeaderBorderWidth.
        /// </summary>
        [ClientOption]
        [PropertyClassification(150, "Border type", "View", "Header")]
        [WritableValue]
        public HeaderContainerBorder HeaderBorderType
        {
            get { return this.headerBorderType; }
            set
            {
                this.headerBorderType = value;
                this.OnPropertyChanged("HeaderBorderType");
            }
        }

        /// <summary>
        /// The width is cleaned up on write: NaN, either infinity, or a negative value becomes 0.
        /// The equality check runs on the raw value, so setting -3 while the width is 0 passes the
        /// check, stores 0 and still raises a notification. NaN never equals itself, so setting NaN
        /// always passes the check.
        /// </summary>
        [ClientOption]
        [PropertyClassification(200, "Border width", "View", "Header")]
        [WritableValue]
        public double HeaderBorderWidth
        {
            get { return this.headerBorderWidth; }
            set
            {
                if (this.headerBorderWidth == value) return;
                // Example: 2.5 is stored as 2.5, while -1 or positive infinity is stored as 0.
                this.headerBorderWidth = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                this.OnPropertyChanged("HeaderBorderWidth");
            }
        }

        /// <summary>
        /// Tied to HeaderBorderWidth by its attribute, with 0.0 as the compared value.
        /// </summary>
        [ClientOption]
        [PropertyClassification(250, "Border color", "View", "Header")]
        [PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("HeaderBorderWidth", 0.0, true)]
        [WritableValue]
        public DesignerColor HeaderBorderColor
        {
            get { return this.headerBorderColor; }
            set
            {
                this.headerBorderColor = value;
                this.OnPropertyChanged("HeaderBorderColor");
            }
        }

        /// <summary>
        ///     The label attributes to apply to the title of the panel
        /// </summary>
        [ClientOption]
        [PropertyClassification(350, "Title Label Attributes", "View", "Header")]
        [WritableValue]
        public LabelAttributes HeaderLabelAttributes
        {
            // Returns null until a value is assigned, because the field has no initializer.
            get
            {
                return this.headerLabelAttributes;
            }
            set
            {
                this.headerLabelAttributes = value;
                this.OnPropertyChanged("HeaderLabelAttributes");
            }
        }

        #endregion

        #region Content

        /// <summary>
        /// Content counterpart of HeaderBackgroundType; the content image, alignment, stretch and
        /// color properties refer to it through their attributes.
        /// </summary>
        [ClientOption]
        [PropertyClassification(0, "Background Type", "View", "Content")]
        [WritableValue]
        public SilverContainerBackgroundType ContentBackgroundType
        {
            get { return this.contentBackgroundType; }
            set
            {
                this.contentBackgroundType = value;
                this.OnPropertyChanged("ContentBackgroundType");
            }
        }

        /// <summary>
        /// Same derived flag as HeaderTransparentBackground, but over contentBackgroundType: true
        /// forces Transparent, and false switches back to Color only from Transparent.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public bool ContentTransparentBackground
        {
            get { return this.contentBackgroundType == SilverContainerBackgroundType.Transparent; }
            set
            {
                if (value) this.contentBackgroundType = SilverContainerBackgroundType.Transparent;
                else if (this.contentBackgroundType == SilverContainerBackgroundType.Transparent) this.contentBackgroundType = SilverContainerBackgroundType.Color;
            }
        }

        /// <summary>
        /// Content image, null by default; setting it leaves ContentBackgroundType as it was.
        /// </summary>
        [ClientOption]
        [PropertyClassification(50, "Background Image", "View", "Content")]
        [WritableValue]
        [PropertyHiddenByValue("ContentBackgroundType", SilverContainerBackgroundType.Image, false)]
        public ImageInfo ContentBackgroundImage
        {
            get { return this.contentBackgroundImage; }
            set
            {
                this.contentBackgroundImage = value;
                this.OnPropertyChanged("ContentBackgroundImage");
            }
        }

        /// <summary>
        /// Horizontal placement of the content image, tied to the background type and to
        /// ContentBackgroundStretch in the same way as the header pair.
        /// </summary>
        [ClientOption]
        [PropertyClassification(55, "Background Horizontal Alignment", "View", "Content")]
        [PropertyHiddenByValue("ContentBackgroundType", SilverContainerBackgroundType.Image, false)]
        [PropertyHiddenByValue("ContentBackgroundStretch", true, true)]
        [WritableValue]
        public SilverContainerBackgroundAlignmentX ContentBackgroundAlignmentX
        {
            get { return this.contentBackgroundAlignmentX; }
            set
            {
                this.contentBackgroundAlignmentX = value;
                this.OnPropertyChanged("ContentBackgroundAlignmentX");
            }
        }

        /// <summary>
        /// Vertical counterpart of ContentBackgroundAlignmentX, with the same ties.
        /// </summary>
        [ClientOption]
        [PropertyClassification(56, "Background Vertical Alignment", "View", "Content")]
        [PropertyHiddenByValue("ContentBackgroundType", SilverContainerBackgroundType.Image, false)]
        [PropertyHiddenByValue("ContentBackgroundStretch", true, true)]
        [WritableValue]
        public SilverContainerBackgroundAlignmentY ContentBackgroundAlignmentY
        {
            get { return this.contentBackgroundAlignmentY; }
            set
            {
                this.contentBackgroundAlignmentY = value;
                this.OnPropertyChanged("ContentBackgroundAlignmentY");
            }
        }

        /// <summary>
        /// Stored on its own; it does not reset the content alignment fields.
        /// </summary>
        [ClientOption]
        [PropertyClassification(57, "Background Image Stretch", "View", "Content")]
        [PropertyHiddenByValue("ContentBackgroundType", SilverContainerBackgroundType.Image, false)]
        [WritableValue]
        public bool ContentBackgroundStretch
        {
            get { return this.contentBackgroundStretch; }
            set
            {
                this.contentBackgroundStretch = value;
                this.OnPropertyChanged("ContentBackgroundStretch");
            }
        }

        /// <summary>
        /// Unlike the header color, this color is tied only to the background type and not to the
        /// border width.
        /// </summary>
        [ClientOption]
        [PropertyClassification(100, "Background color", "View", "Content")]
        [PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("ContentBackgroundType", SilverContainerBackgroundType.Color, false)]
        [WritableValue]
        public DesignerColor ContentBackgroundColor
        {
            get { return this.contentBackgroundColor; }
            set
            {
                this.contentBackgroundColor = value;
                this.OnPropertyChanged("ContentBackgroundColor");
            }
        }

        /// <summary>
        /// Cleaned up like HeaderBorderWidth: NaN, infinity or a negative value is stored as 0, and
        /// the equality check compares the raw value.
        /// </summary>
        [ClientOption]
        [PropertyClassification(150, "Border width", "View", "Content")]
        [WritableValue]
        public double ContentBorderWidth
        {
            get { return this.contentBorderWidth; }
            set
            {
                if (this.contentBorderWidth == value) return;
                this.contentBorderWidth = double.IsNaN(value) || double.IsInfinity(value) || value < 0 ? 0 : value;
                this.OnPropertyChanged("ContentBorderWidth");
            }
        }

        /// <summary>
        /// Tied to ContentBorderWidth by its attribute, with 0.0 as the compared value.
        /// </summary>
        [ClientOption]
        [PropertyClassification(200, "Border color", "View", "Content")]
        [PropertyEditor("Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("ContentBorderWidth", 0.0, true)]
        [WritableValue]
        public DesignerColor ContentBorderColor
        {
            get { return this.contentBorderColor; }
            set
            {
                this.contentBorderColor = value;
                this.OnPropertyChanged("ContentBorderColor");
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Optional class name, null by default; the dropdown editor is bound to the name
        /// CssClassList, and the setter accepts any string, including null.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }

            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Called before read starts, allows us to set initial values before components are read.
        /// </summary>
        public void BeforeRead()
        {
            // Clearing first means a read that fails or is skipped leaves the container empty,
            // rather than keeping a child from earlier.
            this.Child = null;
            // Subscribing here is what lets Read go on to decode the child, because Read returns
            // early when ChildRead has no subscriber.
            this.ChildRead += this.OnChildRead;
        } // end of method BeforeRead

        /// <summary>
        /// Handles the <see cref="ChildRead"/> event.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnChildRead(SilverPartContainerChildInfo obj)
        {
            // Assigns whatever Read passes, including null on failure, so every Read between
            // BeforeRead and ReadComplete replaces Child.
            this.Child = obj;
        } // end of method OnChildRead

        /// <summary>
        /// Called when read is complete, allows us to unwire events so items are not replaced, etc.
        /// </summary>
        public void ReadComplete()
        {
            // Removes the subscription added by BeforeRead, so a later Read without a new
            // BeforeRead returns early and leaves Child as it is.
            this.ChildRead -= this.OnChildRead;
        } // end of method ReadComplete

        #region Interface

        /// <summary>
        /// Changed only by the constructor, BeforeRead and OnChildRead; the wrapper holds the
        /// actual component in its own Child member.
        /// </summary>
        public SilverPartContainerChildInfo Child { get; private set; }

        #endregion

        #endregion

        /// <summary>
        /// Gets or sets the children for the form container.
        /// </summary>
        /// <value>The children for the form container.</value>
        IFormComponent[] IFormContainer.Children
        {
            // Returns a one-element array only when the wrapped object implements IFormComponent;
            // a missing wrapper, a null object or any other type gives an empty array, never null.
            get { return this.Child != null && this.Child.Child is IFormComponent ? new[] { (IFormComponent)this.Child.Child } : new IFormComponent[0]; }
        } // end of method Children

        /// <summary>
        /// Exports the child for printing, if the child supports it.
        /// </summary>
        /// <param name="context">The print export context.</param>
        /// <returns>The exported element, or null.</returns>
        public ExportElement Export(PrintExportContext context)
        {
            // Export is handed to the wrapped object; with no child, or with a child that does not
            // implement IPrintExport, the result is null.
            IPrintExport exportable = this.Child == null ? null : this.Child.Child as IPrintExport;
            return exportable != null ? exportable.Export(context) : null;
        } // end of method Export
    } // end of class SilverPartContainer

    /// <summary>
    /// Typed wrapper passed through ChildRead; it only forwards the child object to the
    /// SilverContainerChildInfo constructor.
    /// </summary>
    public sealed class SilverPartContainerChildInfo : SilverContainerChildInfo
    {
        public SilverPartContainerChildInfo(object child)
            : base(child)
        {
        } // end constructor
    } // end of class SilverPartContainerChildInfo
} // end of namespace Welnotec.Designers.Forms.Containers
