/*
 * Defines the serializable templates for one cell of a report matrix, and the editable models the
 * designer uses to change them. CellTemplate places a cell by row and column, holds its span
 * settings and border style, and lists its content items as CellDataTemplate subclasses: spacer,
 * text, field or image. To edit an item, call GetEditModel: the returned model copies the item's
 * values, falling back to TableTemplate.DefaultCellStyle when the item has no style, and raises
 * PropertyChanged as they change. UpdateTemplate then writes the values back into the same item.
 * TableSlotInfo holds the null-value behavior and sizing of one matrix row or column.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
    /// <summary>
    /// Only members marked DataMember are serialized. IsHorizontal and the border wrappers below
    /// are not: they are computed from SpanDirection and Style each time they are read.
    /// </summary>
    [DataContract]
    public class CellTemplate
    {
        /// <summary>
        /// The content of the cell, held as base-class references. The KnownType list on
        /// CellDataTemplate is what allows each concrete item type to round-trip through this
        /// array.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public CellDataTemplate[] Items { get; set; }

        [DataMember]
        [PropertyHidden]
        public int Row { get; set; }

        [DataMember]
        [PropertyHidden]
        public int Column { get; set; }

        /// <summary>
        /// Decides which span pair can be edited. The PropertyHiddenByValue attributes below test
        /// IsHorizontal, which is derived from this value.
        /// </summary>
        [DataMember]
        [PropertyClassification("Span Direction", 1)]
        public SpanDirection SpanDirection { get; set; }

        /// <summary>
        /// Not a DataMember, so it is never stored; it is rebuilt from SpanDirection on each read.
        /// Other attributes refer to it by the string "IsHorizontal", so renaming the property
        /// silently breaks those attributes.
        /// </summary>
        public bool IsHorizontal
        {
            get
            {
                return SpanDirection == SpanDirection.Horizontal;
            }
        }

        /// <summary>
        /// RowSpanBehavior and ColumnSpanBehavior take opposite third arguments against
        /// IsHorizontal. As a result, one span behavior is shown for each direction.
        /// </summary>
        [DataMember]
        [PropertyHiddenByValue("IsHorizontal", true, true)]
        [PropertyClassification("Span Behavior", 2)]
        public SpanBehavior RowSpanBehavior { get; set; }

        [DataMember]
        [PropertyHiddenByValue("IsHorizontal", true, false)]
        [PropertyClassification("Span Behavior", 4)]
        public SpanBehavior ColumnSpanBehavior { get; set; }

        /// <summary>
        /// Depends on two conditions: the direction must allow row spanning, and RowSpanBehavior
        /// must equal SpanBehavior.Specified. With any other behavior the number is still
        /// serialized but is not offered for editing.
        /// </summary>
        [DataMember]
        [PropertyHiddenByValue("IsHorizontal", true, true)]
        [PropertyHiddenByValue("RowSpanBehavior", SpanBehavior.Specified, false)]
        [PropertyClassification("Row Span", 3)]
        public int RowSpan { get; set; }

        [DataMember]
        [PropertyHiddenByValue("IsHorizontal", true, false)]
        [PropertyHiddenByValue("ColumnSpanBehavior", SpanBehavior.Specified, false)]
        [PropertyClassification("Column Span", 5)]
        public int ColumnSpan { get; set; }

        [DataMember]
        [PropertyClassification("Null Value Behavior", 0)]
        public CellBehavior NullValueBehavior { get; set; }

        [DataMember]
        [PropertyHidden]
        public CellOrientation Orientation { get; set; }

        /// <summary>
        /// The shared backing for every border wrapper below. When it is null, the getters return
        /// fixed defaults and the setters discard what they are given.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public CellTemplateStyle Style { get; set; }

        /// <summary>
        /// A pass-through to Style.HasBorder. It reads false when there is no style. Border,
        /// BorderThickness and the four side flags are all hidden according to this value.
        /// </summary>
        [PropertyClassification("Has Border", 6)]
        public bool HasBorder
        {
            get
            {
                if (Style == null) return false;
                return Style.HasBorder;
            }
            set
            {
                // With no style, the assignment is dropped without an error, so the getter keeps
                // returning false. The inner check skips the write when the value is already
                // equal.
                if (Style != null)
                {
                    if (Style.HasBorder != value)
                    {
                        Style.HasBorder = value;
                    }
                }
            }
        }

        /// <summary>
        /// Shares the null-style rule of the other wrappers. The Style check and the reference
        /// comparison in the setter are what keep its behavior distinct.
        /// </summary>
        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Border Color", 7)]
        [ColorPickerEditor(false, false)]
        public DesignerColor Border
        {
            get
            {
                // Builds a new solid black color on every read. Changes made to the returned
                // instance are therefore not kept anywhere, because no Style exists to hold them.
                if (Style == null) return new DesignerColor() { Type = ThemeGradientType.SolidColor, ColorName = "Black" };
                return Style.Border;
            }
            set
            {
                if (Style != null)
                {
                    // The casts force a reference comparison and bypass any == operator that
                    // DesignerColor might define. Any different instance is stored, even when it
                    // describes the same color.
                    if ((object)Style.Border != (object)value)
                    {
                        Style.Border = value;
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to 1 when there is no style, the same way Border falls back to black.
        /// </summary>
        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Border Thickness", 8)]
        public int BorderThickness
        {
            get
            {
                if (Style == null) return 1;
                return Style.BorderThickness;
            }
            set
            {
                if (Style != null)
                {
                    if (Style.BorderThickness != value)
                    {
                        Style.BorderThickness = value;
                    }
                }
            }
        }

        /// <summary>
        /// This flag and the three that follow have the same shape. They read false with no style,
        /// and their setters write to Style without checking whether the value changed.
        /// </summary>
        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Left Border", 9)]
        public bool HasLeftBorder
        {
            get
            {
                if (Style == null) return false;
                return Style.HasLeftBorder;
            }
            set
            {
                if (Style != null)
                {
                    Style.HasLeftBorder = value;
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Top Border", 10)]
        public bool HasTopBorder
        {
            get
            {
                if (Style == null) return false;
                return Style.HasTopBorder;
            }
            set
            {
                if (Style != null)
                {
                    Style.HasTopBorder = value;
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Right Border", 11)]
        public bool HasRightBorder
        {
            get
            {
                if (Style == null) return false;
                return Style.HasRightBorder;
            }
            set
            {
                if (Style != null)
                {
                    Style.HasRightBorder = value;
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Bottom Border", 12)]
        public bool HasBottomBorder
        {
            get
            {
                if (Style == null) return false;
                return Style.HasBottomBorder;
            }
            set
            {
                if (Style != null)
                {
                    Style.HasBottomBorder = value;
                }
            }
        }
    }

    /// <summary>
    /// The KnownType entries let the data contract serializer rebuild derived instances from the
    /// Items array. A new concrete item type must be listed here or on an intermediate base such as
    /// CellFieldDataTemplate.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CellSpacerTemplate))]
    [KnownType(typeof(CellTextTemplate))]
    [KnownType(typeof(CellFieldDataTemplate))]
    public abstract class CellDataTemplate
    {
        [DataMember]
        [PropertyHidden]
        public bool IsHidden { get; set; }

        /// <summary>
        /// May be null. The edit models then read from TableTemplate.DefaultCellStyle and assign a
        /// style only when UpdateTemplate runs.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public CellTemplateStyle Style { get; set; }

        /// <summary>
        /// Copied into the field and image edit models. There, the field selector editor looks it
        /// up by the name "ReportContextId".
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string ReportContextId { get; set; }

        /// <summary>
        /// Each concrete subclass returns a model built around itself, so UpdateTemplate on that
        /// model writes back to this same instance.
        /// </summary>
        internal abstract CellDataTemplateModel GetEditModel();
    }

    /// <summary>
    /// Base for the edit-time mirrors of the item templates. It carries no DataContract, so models
    /// are never serialized; they exist only between GetEditModel and UpdateTemplate.
    /// </summary>
    public abstract class CellDataTemplateModel : INotifyPropertyChanged
    {
        [PropertyHidden]
        public string ReportContextId { get; set; }

        /// <summary>
        /// Copies the model's current values into the template it was built from. Until this is
        /// called, edits stay in the model only.
        /// </summary>
        internal abstract void UpdateTemplate();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is checked for null first, because raising the event with no subscribers
        /// would otherwise throw.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Adds no data of its own. Its only settings are the Width and Height it keeps in the
    /// inherited Style.
    /// </summary>
    [DataContract]
    public class CellSpacerTemplate : CellDataTemplate
    {
        internal override CellDataTemplateModel GetEditModel()
        {
            return new CellSpacerTemplateModel(this);
        }
    }

    [DataContract]
    public class CellTextTemplate : CellDataTemplate
    {
        [DataMember]
        public string Text { get; set; }

        internal override CellDataTemplateModel GetEditModel()
        {
            return new CellTextTemplateModel(this);
        }
    }

    /// <summary>
    /// The shared base for items bound to a report field. Its own KnownType list covers the two
    /// field-bound item types.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CellFieldTemplate))]
    [KnownType(typeof(CellImageTemplate))]
    public abstract class CellFieldDataTemplate : CellDataTemplate
    {
        [DataMember]
        public string FieldName { get; set; }
    }

    [DataContract]
    public class CellFieldTemplate : CellFieldDataTemplate
    {
        [DataMember]
        public string FieldTitle { get; set; }

        [DataMember]
        public string StringFormat { get; set; }

        [DataMember]
        public string NullString { get; set; }

        internal override CellDataTemplateModel GetEditModel()
        {
            return new CellFieldTemplateModel(this);
        }
    }

    [DataContract]
    public class CellImageTemplate : CellFieldDataTemplate
    {
        [DataMember]
        public double DefaultWidth { get; set; }

        [DataMember]
        public double DefaultHeight { get; set; }

        [DataMember]
        public TorveNor.ServiceLayer.Services.Image.ImageInfo Image { get; set; }

        internal override CellDataTemplateModel GetEditModel()
        {
            return new CellImageTemplateModel(this);
        }
    }

    /// <summary>
    /// Edits the Text of a text item together with the parts of its style that concern display:
    /// format, alignment, size, character limit and wrapping.
    /// </summary>
    public class CellTextTemplateModel : CellDataTemplateModel
    {
        private CellTextTemplate template;

        /// <summary>
        /// Assigning through the public properties raises PropertyChanged. This does nothing while
        /// the model is still being constructed, because no handler can be attached yet.
        /// </summary>
        public CellTextTemplateModel(CellTextTemplate template)
        {
            this.template = template;

            this.Text = template.Text;

            // The fallback style is only read here, so building a model never changes the
            // template.
            CellTemplateStyle style = template.Style ?? TableTemplate.DefaultCellStyle;
            this.TextAttributes = style.TextAttributes;
            this.VerticalAlignment = style.VerticalAlignment;
            this.Width = style.Width;
            this.Height = style.Height;
            this.TextMaxChars = style.TextMaxChars;
            this.TextWrapping = style.TextWrapping;
        }

        /// <summary>
        /// Writes back the same six style values that the constructor read. Any other style values
        /// the template holds are left unchanged.
        /// </summary>
        internal override void UpdateTemplate()
        {
            template.Text = this.Text;

            // When no style is set, whatever object TableTemplate.DefaultCellStyle returns becomes
            // this item's style, and that object is then written to directly.
            if (template.Style == null)
            {
                template.Style = TableTemplate.DefaultCellStyle;
            }

            template.Style.TextAttributes = this.TextAttributes;
            template.Style.VerticalAlignment = this.VerticalAlignment;
            template.Style.Width = this.Width;
            template.Style.Height = this.Height;
            template.Style.TextMaxChars = this.TextMaxChars;
            template.Style.TextWrapping = this.TextWrapping;
        }

        private string text;

        [PropertyClassification("Text", 2)]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                if (text != value)
                {
                    text = value;
                    base.OnPropertyChanged("Text");
                }
            }
        }

        private LabelAttributes textAttributes;

        [PropertyClassification("Format", 1)]
        public LabelAttributes TextAttributes
        {
            get
            {
                return this.textAttributes;
            }
            set
            {
                // Compares references, as Border does, so a new LabelAttributes instance is always
                // stored and reported, even when its contents are equal.
                if ((object)this.textAttributes != (object)value)
                {
                    this.textAttributes = value;
                    base.OnPropertyChanged("TextAttributes");
                }
            }
        }

        private double? width;
        [PropertyClassification("Width", 3)]
        public double? Width
        {
            get
            {
                return width;
            }
            set
            {
                // GetValueOrDefault turns null into 0, so only a real NaN reaches the assignment.
                // For example, NaN becomes null and then matches a field that is already null, so
                // no notification is raised.
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (width != value)
                {
                    width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double? height;
        [PropertyClassification("Height", 4)]
        public double? Height
        {
            get
            {
                return height;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (height != value)
                {
                    height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private TextWrapping textWrapping;
        [PropertyClassification("Text Display Options", 5)]
        public TextWrapping TextWrapping
        {
            get
            {
                return textWrapping;
            }
            set
            {
                if (textWrapping != value)
                {
                    textWrapping = value;
                    OnPropertyChanged("TextWrapping");
                }
            }
        }

        private TemplateVerticalAlignment verticalAlignment;
        [PropertyClassification("Vertical Alignment", 6)]
        public TemplateVerticalAlignment VerticalAlignment
        {
            get
            {
                return verticalAlignment;
            }
            set
            {
                if (verticalAlignment != value)
                {
                    verticalAlignment = value;
                    OnPropertyChanged("VerticalAlignment");
                }
            }
        }

        private int? textMaxChars;
        [PropertyClassification("Maximum Characters", 7)]
        public int? TextMaxChars
        {
            get
            {
                return textMaxChars;
            }
            set
            {
                if (textMaxChars != value)
                {
                    textMaxChars = value;
                    OnPropertyChanged("TextMaxChars");
                }
            }
        }
    }

    public class CellFieldTemplateModel : CellDataTemplateModel
    {
        private CellFieldTemplate template;

        /// <summary>
        /// Seeds FieldName and FieldTitle first, and then builds SelectedValue from them. The
        /// selector editor edits that pair as one value.
        /// </summary>
        public CellFieldTemplateModel(CellFieldTemplate template)
        {
            this.template = template;

            this.FieldName = template.FieldName;
            this.FieldTitle = template.FieldTitle;

            CellTemplateStyle style = template.Style ?? TableTemplate.DefaultCellStyle;
            this.TextAttributes = style.TextAttributes;
            this.VerticalAlignment = style.VerticalAlignment;
            this.Width = style.Width;
            this.WidthLengthType = style.WidthLengthType;
            this.MinWidth = style.MinWidth;
            this.Height = style.Height;
            this.TextMaxChars = style.TextMaxChars;
            this.TextWrapping = style.TextWrapping;
            this.ReportContextId = template.ReportContextId;
            // Index 0 holds the name and index 1 the title. The SelectedValue setter unpacks the
            // array in that same order.
            this.SelectedValue = new string[] { FieldName, FieldTitle };
        }

        /// <summary>
        /// FieldName and FieldTitle come from the backing fields, which the SelectedValue setter
        /// keeps current. Unlike the text model, this also writes back WidthLengthType and
        /// MinWidth.
        /// </summary>
        internal override void UpdateTemplate()
        {
            template.FieldName = this.FieldName;
            template.FieldTitle = this.FieldTitle;

            if (template.Style == null)
            {
                template.Style = TableTemplate.DefaultCellStyle;
            }

            template.Style.TextAttributes = this.TextAttributes;
            template.Style.VerticalAlignment = this.VerticalAlignment;
            template.Style.Width = this.Width;
            template.Style.WidthLengthType = this.WidthLengthType;
            template.Style.MinWidth = this.MinWidth;
            template.Style.Height = this.Height;
            template.Style.TextMaxChars = this.TextMaxChars;
            template.Style.TextWrapping = this.TextWrapping;
        }

        private string fieldName;
        [PropertyHidden]
        public string FieldName
        {
            get
            {
                return fieldName;
            }
            // Raises a notification on every assignment, even when the value is the same. It also
            // leaves SelectedValue unchanged, so the two can show different names.
            set
            {
                fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        private string fieldTitle;
        [PropertyHidden]
        public string FieldTitle
        {
            get
            {
                return fieldTitle;
            }
            set
            {
                fieldTitle = value;
                OnPropertyChanged("FieldTitle");
            }
        }

        private string[] selectedValue;
        [PropertyClassification("Column", 2)]
        [ReportFieldSelectorEditor("ReportContextId", false)]
        public string[] SelectedValue
        {
            get
            {
                return selectedValue;
            }
            // Expects an array of at least two entries. A null or shorter array throws while being
            // indexed, after the array has already been stored.
            set
            {
                selectedValue = value;
                // Writes the backing fields rather than the FieldName and FieldTitle setters. It
                // then raises all three notifications itself, each one exactly once.
                this.fieldName = selectedValue[0];
                this.fieldTitle = selectedValue[1];
                OnPropertyChanged("FieldName");
                OnPropertyChanged("FieldTitle");
                OnPropertyChanged("SelectedValue");
            }
        }

        private LabelAttributes textAttributes;
        [PropertyClassification("Format", 1)]
        public LabelAttributes TextAttributes
        {
            get
            {
                return this.textAttributes;
            }
            set
            {
                this.textAttributes = value;
                OnPropertyChanged("TextAttributes");
            }
        }

        private TemplateVerticalAlignment verticalAlignment;
        [PropertyClassification("Vertical Alignment", 8)]
        public TemplateVerticalAlignment VerticalAlignment
        {
            get
            {
                return verticalAlignment;
            }
            set
            {
                if (verticalAlignment != value)
                {
                    verticalAlignment = value;
                    OnPropertyChanged("VerticalAlignment");
                }
            }
        }

        /// <summary>
        /// The NumericEditor accepts an empty entry here, and NaN is stored as null. The property
        /// is hidden when WidthLengthType is Auto.
        /// </summary>
        private double? width;
        [PropertyClassification("Width Value", 4)]
        [NumericEditor(IsNullable = true)]
        [PropertyHiddenByValue("WidthLengthType", LengthType.Auto, true)]
        public double? Width
        {
            get
            {
                return width;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (width != value)
                {
                    width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private LengthType widthLengthType;
        [PropertyClassification("Width", 3)]
        public LengthType WidthLengthType
        {
            get
            {
                return widthLengthType;
            }
            set
            {
                if (widthLengthType != value)
                {
                    widthLengthType = value;
                    OnPropertyChanged("WidthLengthType");
                }
            }
        }

        /// <summary>
        /// Shown depending on whether WidthLengthType is Percentage. Like Width, it stores NaN as
        /// null.
        /// </summary>
        private double? minWidth;
        [PropertyClassification("Min Width", 5)]
        [PropertyHiddenByValue("WidthLengthType", LengthType.Percentage, false)]
        public double? MinWidth
        {
            get
            {
                return minWidth;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (minWidth != value)
                {
                    minWidth = value;
                    OnPropertyChanged("MinWidth");
                }
            }
        }

        private double? height;
        [PropertyClassification("Height", 6)]
        [NumericEditor(IsNullable = true)]
        public double? Height
        {
            get
            {
                return height;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (height != value)
                {
                    height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private int? textMaxChars;
        [PropertyClassification("Maximum Characters", 9)]
        [NumericEditor(IsNullable = true)]
        public int? TextMaxChars
        {
            get
            {
                return textMaxChars;
            }
            set
            {
                if (textMaxChars != value)
                {
                    textMaxChars = value;
                    OnPropertyChanged("TextMaxChars");
                }
            }
        }

        private TextWrapping textWrapping;
        [PropertyClassification("Text Display Options", 7)]
        public TextWrapping TextWrapping
        {
            get
            {
                return textWrapping;
            }
            set
            {
                if (textWrapping != value)
                {
                    textWrapping = value;
                    OnPropertyChanged("TextWrapping");
                }
            }
        }
    }

    public class CellImageTemplateModel : CellDataTemplateModel
    {
        private CellImageTemplate template;

        /// <summary>
        /// Reads neither Style nor the default cell style. Image items are sized only through
        /// DefaultWidth and DefaultHeight.
        /// </summary>
        public CellImageTemplateModel(CellImageTemplate template)
        {
            this.template = template;

            this.DefaultWidth = template.DefaultWidth;
            this.DefaultHeight = template.DefaultHeight;
            this.ReportContextId = template.ReportContextId;
            this.Image = template.Image;
            // Sets the backing field directly, so no FieldName notification is raised while the
            // model is being built.
            this.fieldName = template.FieldName;
        }

        /// <summary>
        /// Leaves template.Style as it is, because this model does not hold any style values.
        /// </summary>
        internal override void UpdateTemplate()
        {
            template.FieldName = this.FieldName;
            template.DefaultWidth = this.DefaultWidth;
            template.DefaultHeight = this.DefaultHeight;
            template.Image = this.Image;
        }

        private string fieldName;
        [PropertyClassification("Column", 1)]
        [ReportFieldSelectorEditor("ReportContextId", true)]
        public string FieldName
        {
            get
            {
                return fieldName;
            }
            set
            {
                if (fieldName != value)
                {
                    fieldName = value;
                    OnPropertyChanged("FieldName");
                }
            }
        }

        private double defaultWidth;
        [PropertyClassification("Default Width", 2)]
        [NumericEditor(IsNullable = true)]
        public double DefaultWidth
        {
            get
            {
                return defaultWidth;
            }
            set
            {
                if (defaultWidth != value)
                {
                    defaultWidth = value;
                    OnPropertyChanged("DefaultWidth");
                }
            }
        }

        private double defaultHeight;
        [PropertyClassification("Default Height", 3)]
        [NumericEditor(IsNullable = true)]
        public double DefaultHeight
        {
            get
            {
                return defaultHeight;
            }
            set
            {
                if (defaultHeight != value)
                {
                    defaultHeight = value;
                    OnPropertyChanged("DefaultHeight");
                }
            }
        }

        private TorveNor.ServiceLayer.Services.Image.ImageInfo image;
        [PropertyClassification("Image", 4)]
        public TorveNor.ServiceLayer.Services.Image.ImageInfo Image
        {
            get
            {
                return image;
            }
            // Has no equality check, so assigning the same ImageInfo still raises a notification.
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }
    }

    public class CellSpacerTemplateModel : CellDataTemplateModel
    {
        private CellSpacerTemplate template;

        /// <summary>
        /// Uses the same default-style fallback as the text and field models, but reads only Width
        /// and Height.
        /// </summary>
        public CellSpacerTemplateModel(CellSpacerTemplate template)
        {
            this.template = template;

            CellTemplateStyle style = template.Style ?? TableTemplate.DefaultCellStyle;
            this.Width = style.Width;
            this.Height = style.Height;
        }

        /// <summary>
        /// The default style is assigned here when needed, and only its Width and Height are then
        /// overwritten.
        /// </summary>
        internal override void UpdateTemplate()
        {
            if (template.Style == null)
            {
                template.Style = TableTemplate.DefaultCellStyle;
            }

            template.Style.Width = this.Width;
            template.Style.Height = this.Height;
        }

        private double? width;
        [PropertyClassification("Width", 1)]
        [NumericEditor(IsNullable = true)]
        public double? Width
        {
            get
            {
                return width;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (width != value)
                {
                    width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double? height;
        [PropertyClassification("Height", 1)]
        [NumericEditor(IsNullable = true)]
        public double? Height
        {
            get
            {
                return height;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (height != value)
                {
                    height = value;
                    OnPropertyChanged("Height");
                }
            }
        }
    }

    /// <summary>
    /// Settings for one matrix row or column, selected by Index. Unlike the cell items, it raises
    /// PropertyChanged itself and is serialized directly.
    /// </summary>
    [DataContract]
    public class TableSlotInfo : INotifyPropertyChanged
    {
        [DataMember]
        [PropertyHidden]
        public int Index { get; set; }

        /// <summary>
        /// Not a DataMember, so after deserialization it is false until set. While false, the
        /// row-only Height is treated as belonging to a column, and the width group applies
        /// instead.
        /// </summary>
        [PropertyHidden]
        public bool IsRowSlot { get; set; }

        [DataMember]
        [PropertyClassification("Null Value Behavior", 0)]
        public TableSlotBehavior NullValueBehavior { get; set; }

        private double? height;
        /// <summary>
        /// The DataMember is on the property, so deserialization goes through this setter, and a
        /// stored NaN becomes null when loaded.
        /// </summary>
        [DataMember]
        [PropertyHiddenByValue("IsRowSlot", true, false)]
        [NumericEditor(IsNullable = true)]
        public double? Height
        {
            get
            {
                return height;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (height != value)
                {
                    height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private double? width;
        [DataMember]
        [PropertyClassification("Width Value", 2)]
        [PropertyHiddenByValue("IsRowSlot", true, true)]
        [PropertyHiddenByValue("LengthType", LengthType.Auto, true)]
        [NumericEditor(IsNullable = true)]
        public double? Width
        {
            get
            {
                return width;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (width != value)
                {
                    width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double? minWidth;
        [DataMember]
        [PropertyClassification("Min Width", 3)]
        [PropertyHiddenByValue("IsRowSlot", true, true)]
        [PropertyHiddenByValue("LengthType", LengthType.Percentage, false)]
        [NumericEditor(IsNullable = true)]
        public double? MinWidth
        {
            get
            {
                return minWidth;
            }
            set
            {
                if (double.IsNaN(value.GetValueOrDefault()))
                {
                    value = null;
                }

                if (minWidth != value)
                {
                    minWidth = value;
                    OnPropertyChanged("MinWidth");
                }
            }
        }

        private LengthType lengthType;
        /// <summary>
        /// The DataMember attributes set no Order, so the serializer applies members in
        /// alphabetical order. LengthType is set before Width, while Width is still null, so the
        /// clamp below does nothing during load.
        /// </summary>
        [DataMember]
        [PropertyClassification("Width", 1)]
        [PropertyHiddenByValue("IsRowSlot", true, true)]
        public LengthType LengthType
        {
            get
            {
                return lengthType;
            }
            // Only a switch into Percentage adjusts Width. Switching back to another type does not
            // restore a width that was clamped earlier.
            set
            {
                if (lengthType != value)
                {
                    lengthType = value;
                    if (value == LengthType.Percentage)
                    {
                        if (Width.HasValue)
                        {
                            // Goes through the Width setter, so a Width notification comes before
                            // the LengthType one. For example, 250 becomes 100 and raises Width,
                            // while 40 stays 40 and raises nothing.
                            Width = Math.Min(100, (double)Width);
                        }
                    }
                    OnPropertyChanged("LengthType");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private, because TableSlotInfo does not derive from CellDataTemplateModel and has no
        /// subclasses that need to raise events.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
