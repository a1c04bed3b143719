/*
 * Defines a folder entity with many data-contract properties, one for each of many property-grid
 * editor kinds, plus PropertyGridTestClass as the item type of the link-array editor. Most
 * properties are plain auto-properties that differ only in their CLR type. Others carry an editor
 * attribute that names a list-source property by string, passes arguments, or names an editor by
 * assembly-qualified type. A few read-only properties return constants and discard writes, and
 * RadioListEditor and DropDownEditor share one backing field. GetActions exposes a single edit
 * action for the entity.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;
using System.Linq;
using TorveNor;
using TorveNor.Data;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.Properties.Attributes.CoreImpl;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Web.Editors
{
    [DataContract]
    public class FormEditors : AbstractFolderEntity
    {
        /// <summary>
        /// ORM primary key with no column name given; hidden from the property grid but still
        /// serialized.
        /// </summary>
        [ORMPrimaryKeyField]
        [PropertyHiddenAttribute()]
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Reads and writes the inherited EntityFolderID, so the folder link travels in the data
        /// contract under this name while only one stored value exists. It is hidden from the grid.
        /// </summary>
        [PropertyHiddenAttribute()]
        [DataMember]
        public string FolderId { get => EntityFolderID; set => EntityFolderID = value; }

        [DataMember]
        public string SimpleStringEditor { get; set; }

        [DataMember]
        public PickerFolders EnumPickerEditorForFolderPick { get; set; }

        /// <summary>
        /// From here through DigitsEditorForDouble there is one property for each built-in numeric
        /// type, from sbyte and byte up to decimal, covering each signed, unsigned and floating
        /// width once. Each starts at zero.
        /// </summary>
        [DataMember]
        public short DigitsEditorForInt16 { get; set; }

        [DataMember]
        public int DigitsEditorForInt32 { get; set; }

        [DataMember]
        public long DigitsEditorForInt64 { get; set; }

        [DataMember]
        public ushort DigitsEditorForUInt16 { get; set; }

        [DataMember]
        public uint DigitsEditorForUInt32 { get; set; }

        [DataMember]
        public ulong DigitsEditorForUInt64 { get; set; }

        [DataMember]
        public byte DigitsEditorForByte { get; set; }

        [DataMember]
        public sbyte DigitsEditorForSByte { get; set; }

        [DataMember]
        public decimal DigitsEditorForDecimal { get; set; }

        [DataMember]
        public Single DigitsEditorForSingle { get; set; }

        [DataMember]
        public double DigitsEditorForDouble { get; set; }

        /// <summary>
        /// Nullable twins of the numeric block above, in the same order, so each width can also
        /// hold null, which is their starting value.
        /// </summary>
        [DataMember]
        public short? DigitsEditorForInt16Nullable { get; set; }

        [DataMember]
        public int? DigitsEditorForInt32Nullable { get; set; }

        [DataMember]
        public long? DigitsEditorForInt64Nullable { get; set; }

        [DataMember]
        public ushort? DigitsEditorForUInt16Nullable { get; set; }

        [DataMember]
        public uint? DigitsEditorForUInt32Nullable { get; set; }

        [DataMember]
        public ulong? DigitsEditorForUInt64Nullable { get; set; }

        [DataMember]
        public byte? DigitsEditorForByteNullable { get; set; }

        [DataMember]
        public sbyte? DigitsEditorForSByteNullable { get; set; }

        [DataMember]
        public decimal? DigitsEditorForDecimalNullable { get; set; }

        [DataMember]
        public Single? DigitsEditorForSingleNullable { get; set; }

        [DataMember]
        public double? DigitsEditorForDoubleNullable { get; set; }

        /// <summary>
        /// Arrays for five of the numeric types; each is null until assigned rather than empty.
        /// </summary>
        [DataMember]
        public decimal[] NumericArrayEditorForDecimal { get; set; }

        [DataMember]
        public short[] NumericArrayEditorForInt16 { get; set; }

        [DataMember]
        public int[] NumericArrayEditorForInt32 { get; set; }

        [DataMember]
        public long[] NumericArrayEditorForInt64 { get; set; }

        [DataMember]
        public double[] NumericArrayEditorForDouble { get; set; }

        /// <summary>
        /// A bool and bool? pair: the nullable one adds a third, unset state.
        /// </summary>
        [DataMember]
        public bool BooleanEditor { get; set; }

        [DataMember]
        public bool? NullableBooleanEditor { get; set; }

        /// <summary>
        /// Date is a separate type from the DateTime used by the next properties.
        /// </summary>
        [DataMember]
        public Date DatePickerEditor { get; set; }

        [DataMember]
        public DateTime DateAndTimePickerEditor { get; set; }

        /// <summary>
        /// The nullable date-time and time-span twins follow the same pattern as the numeric block.
        /// </summary>
        [DataMember]
        public DateTime? DateAndTimePickerEditorForNull { get; set; }

        [DataMember]
        public TimeSpan TimeSpanEditor { get; set; }

        [DataMember]
        public TimeSpan? TimeSpanEditorForNull { get; set; }

        /// <summary>
        /// Raw bytes, a single FileData and an array of FileData cover the file editor variants.
        /// </summary>
        [DataMember]
        public byte[] FileContentPickerEditor { get; set; }

        [DataMember]
        public FileData FilePickerEditor { get; set; }

        [DataMember]
        public FileData[] MultiFilePickerEditor { get; set; }

        [DataMember]
        public string[] StringArrayEditor { get; set; }

        [DataMember]
        public char[] CharArrayEditor { get; set; }

        [DataMember]
        public DateTime[] DateTimeLinkArrayEditor { get; set; }

        /// <summary>
        /// Flow, rule and form references use typed reference classes. The report and page pickers
        /// store plain strings and get their picker from an attribute.
        /// </summary>
        [DataMember]
        public FlowReference SelectElementRegistrationEditorForFlow { get; set; }

        [DataMember]
        [ReportPickerEditor]
        public string SelectElementRegistrationEditorForReport { get; set; }

        [DataMember]
        public RuleReference SelectElementRegistrationEditorForRule { get; set; }

        [DataMember]
        public FormReference SelectElementRegistrationEditorForForm { get; set; }

        /// <summary>
        /// The array given to the attribute limits this picker to ElementType.Page.
        /// </summary>
        [DataMember]
        [ElementRegistrationPickerEditor(new[] { TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Page })]
        public string SelectElementRegistrationEditorForPage { get; set; }

        [DataMember]
        public ApprovalData[] ApprovalChainEditor { get; set; }

        [DataMember]
        [AssigneesEditor()]
        public AssigneesHolder AssigneeListEditor { get; set; }

        /// <summary>
        /// Backing field starts as a new ShortcutInfo, so ShortcutEditor is non-null on a freshly
        /// constructed instance until null is assigned.
        /// </summary>
        private ShortcutInfo shortCutInfodata = new ShortcutInfo();

        [DataMember]
        public ShortcutInfo ShortcutEditor { get => shortCutInfodata; set => shortCutInfodata = value; }

        [DataMember]
        public ImageInfo ImageInfoEditor { get; set; }

        [DataMember]
        public EntityInformation EntityInformationEditor { get; set; }

        [DataMember()]
        public DesignerColor ColorPickerEditor { get; set; }

        [DataMember()]
        public DecisionsType DecisionsTypePickerEditor { get; set; }

        /// <summary>
        /// The rich-text, password and long-text strings differ only by attribute;
        /// LongTextPropertyEditor is given 50 as its argument.
        /// </summary>
        [DataMember()]
        [RichTextInputEditor]
        public string RichTextInputEditor { get; set; }

        [DataMember()]
        [RichTextViewEditor]
        public string RichTextViewEditor { get; set; }

        [DataMember()]
        [PasswordText()]
        public string PasswordTextEditor { get; set; }

        [DataMember()]
        [LongTextPropertyEditor(50)]
        public string LongTextEditor { get; set; }

        [DataMember()]
        [SelectGroupsEditor()]
        public string[] GroupPickerEditor { get; set; }

        [DataMember()]
        [FolderPickerEditor()]
        public string FolderPickerEditor { get; set; }

        /// <summary>
        /// Backing field for ThemeSelector, initialised so that it starts as an empty string rather
        /// than null.
        /// </summary>
        private string selectedTheme = "";

        /// <summary>
        /// Source list for CheckListEditor, EditableDropdownListEditor, RadioListEditor and
        /// DropDownEditor, which each name it by string in their attributes, so a rename must be
        /// matched in all four. Each read builds a fresh three-item array, and PropertyHidden(true)
        /// keeps the list itself out of the grid.
        /// </summary>
        [PropertyHidden(true)]
        public string[] AllListItems
        {
            get
            {
                return new[]
                {
                    "Decisions","Dalrovel", "India"
                };
            }
        }

        /// <summary>
        /// Source list for CheckListEditorWithSearchBox, holding 32 entries, far longer than
        /// AllListItems. A new array is built on each read.
        /// </summary>
        [PropertyHidden(true)]
        public string[] ManyListItems
        {
            get
            {
                return new[]
                {
                    "Andhra Pradesh",
                    "Arunachal Pradesh",
                    "Assam",
                    "Bihar",
                    "Chhattisgarh",
                    "Goa",
                    "Gujarat",
                    "Haryana",
                    "Himachal Pradesh",
                    "Jammu and Kashmir",
                    "Jharkhand",
                    "Karnataka",
                    "Kerala",
                    "Madhya Pradesh",
                    "Maharashtra",
                    "Manipur",
                    "Meghalaya",
                    "Mizoram",
                    "Nagaland",
                    "Odisha",
                    "Punjab",
                    "Rajasthan",
                    "Sikkim",
                    "Tamil Nadu",
                    "Telangana",
                    "Tripura",
                    "Uttar Pradesh",
                    "Uttarakhand",
                    "West Bengal",
                    "Andaman and Nicobar",
                    "Delhi",
                    "Puducherry"

                };
            }

        }
        /// <summary>
        /// Each checkbox-list property has its own backing array, so a selection stored in one does
        /// not change the other.
        /// </summary>
        private string[] listlItems;

        [DataMember]
        [CheckboxListEditor("AllListItems")]
        public string[] CheckListEditor { get { return listlItems; } set { listlItems = value; } }

        private string[] list2Items;

        [DataMember]
        [CheckboxListEditor("ManyListItems")]
        public string[] CheckListEditorWithSearchBox { get { return list2Items; } set { list2Items = value; } }

        private string editableDropdownValue;

        [DataMember()]
        [EditableDropDownEditor("AllListItems")]
        public string EditableDropdownListEditor { get { return editableDropdownValue; } set { editableDropdownValue = value; } }

        /// <summary>
        /// Shared backing field: RadioListEditor and DropDownEditor both read and write
        /// selectedItem. For example, setting RadioListEditor to the first AllListItems entry makes
        /// DropDownEditor return that same entry.
        /// </summary>
        private string selectedItem;

        [DataMember]
        [SelectStringEditor("AllListItems", SelectStringEditorType.RadioList, true)]
        public string RadioListEditor { get { return selectedItem; } set { selectedItem = value; } }

        [DataMember]
        [SelectStringEditor("AllListItems", SelectStringEditorType.DropdownList, true)]
        public string DropDownEditor { get { return selectedItem; } set { selectedItem = value; } }

        /// <summary>
        /// The calendar and time pickers both store a full DateTime; only their attributes differ.
        /// </summary>
        [DataMember()]
        [CalendarEditor]
        public DateTime CalendarEditor { get; set; }

        [DataMember()]
        [TimePickerEditor]
        public DateTime TimePickerEditor { get; set; }

        [DataMember()]
        [SelectAccountsEditor]
        public string[] AccountsPickerEditor { get; set; }

        [DataMember()]
        [StringFormatEditor]
        public string StringFormatEditor { get; set; }

        [DataMember()]
        [NumberFormatEditor]
        public string NumberFormatEditor { get; set; }

        /// <summary>
        /// The getter returns a fixed string and the setter discards input, so any value written,
        /// including during deserialization, is dropped and reads stay constant.
        /// </summary>
        [DataMember()]
        [ReadonlyEditor()]
        public string ReadOnlyEditor { get => "ReadOnlyData"; set { } }

        /// <summary>
        /// Returns a new three-element array on each read; writes are ignored, as with
        /// ReadOnlyEditor.
        /// </summary>
        [DataMember()]
        [ReadonlyEditor()]
        public string[] MultilineReadOnlyEditor { get => new[] { "De", "Ci", "Sions" }; set { } }

        /// <summary>
        /// The editor is chosen by the string key passed to PropertyEditor rather than by a
        /// dedicated attribute.
        /// </summary>
        [DataMember]
        [PropertyEditor("default:themeselector")]
        public string ThemeSelector { get { return selectedTheme; } set { selectedTheme = value; } }

        /// <summary>
        /// An array of PropertyGridTestClass items, each with a Name and an Age.
        /// </summary>
        [DataMember]
        [LinkArrayEditor]
        public PropertyGridTestClass[] ComplexTypeLinkArrayEditor { get; set; }

        [DataMember]
        [ComplexTypeEditor()]
        public Account ComplexTypeGridPopupEditor { get; set; }

        /// <summary>
        /// The editor is named by assembly-qualified type plus an editor name; the value is fixed
        /// and writes are dropped.
        /// </summary>
        [DataMember]
        [PropertyEditor("Silverdark.Editors.DisplayStringEditor, Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
        public string DisplayStringEditor { get => "Decisions"; set { } }

        /// <summary>
        /// Also named by assembly-qualified type, but this property keeps whatever is assigned.
        /// </summary>
        [DataMember]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringEditor")]
        public string FormDataPickerEditor { get; set; }

        [DataMember]
        [TokenPicker()]
        public string TokenPickerEditor { get; set; }

        DesignerFolderItem designerFolderItem = new DesignerFolderItem();

        [DataMember]
        [CornerRadiusEditor]
        public DesignerCornerRadius CornerRadiusEditor { get; set; }

        /// <summary>
        /// Tags are held as string key/value pairs; the dictionary is null until assigned.
        /// </summary>
        [DataMember, FormTagsEditor()]
        public Dictionary<string, string> FormTagsEditor { get; set; }

        /// <summary>
        /// Backing field starts as a new DesignerThickness, so ThicknessEditor is non-null on a new
        /// instance.
        /// </summary>
        DesignerThickness designerThickness = new DesignerThickness();

        [DataMember]
        [ThicknessEditor()]
        public DesignerThickness ThicknessEditor { get { return designerThickness; } set { designerThickness = value; } }

        [DataMember()]
        public LabelAttributes LabelAttributeEditor { get; set; }

        /// <summary>
        /// Stores a string for the chosen entity; the type array limits the picker to Account, and
        /// the second argument is its title text.
        /// </summary>
        [DataMember]
        [EntityPickerEditor(new[] { typeof(Account) }, "Pick Account")]
        public string EntityPickerEditorForAccount { get; set; }

        /// <summary>
        /// Backing field for ColorPaletteEditor; it is null until a palette is set.
        /// </summary>
        private string[] colorPalette;
        [DataMember]
        [ColorPaletteEditor()]
        public string[] ColorPaletteEditor { get { return colorPalette; } set { colorPalette = value; } }

        /// <summary>
        /// Ignores userContext and the requested action types, and returns one EditEntityAction for
        /// FormEditors, built fresh on each call.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            actions.Add(new EditEntityAction(typeof(FormEditors), "Edit Editor", "Checking editor property value"));

            return actions.ToArray();
        }
    }

    /// <summary>
    /// Serializable item type for ComplexTypeLinkArrayEditor; both members are data members, so
    /// each row carries its name and age in the contract.
    /// </summary>
    [DataContract]
    public class PropertyGridTestClass
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Age { get; set; }
    }
}
