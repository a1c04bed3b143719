/*
 * A tab container for the form designer: Pages lists the tabs, and each entry in Children links a
 * child to a tab by TabId, with TabIndex kept for older data. The DefaultTab getter always
 * resolves to a header that exists, falling back to the first non-blank one. ConsumeData can pick
 * that tab from incoming data when DefaultTabFromDataName is set. During a read, BeforeRead starts
 * collecting entries, ReadChildInfo reads each child's tab index and id, and ReadComplete fills in
 * missing ids from the page at the stored index before it stops collecting. IsInActiveTab uses
 * these ids to decide whether a child sits on the shown tab.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Linq;
using System.ComponentModel;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Containers
{
    public sealed class SilverTabContainer : SilverContainerBase, ISilverFormEventsProvider, IFormComponent, ISilverFormDataConsumer, IDataConsumer, IBeforeRead, IReadComplete, IFormContainer, ITabContainer
    {
        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo
        {
            get
            {
                // Returns null when Children is null; otherwise one client copy per entry, each
                // without its child object.
                return Children?.Select(c => c.ToClientData()).ToArray();
            }
        }

        #region Properties

        string defaultTab = string.Empty;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Default tab", new string[] { "Layout" })]
        [DefaultTabEditor]
        [PropertyHiddenByValue(nameof(DefaultTabFromDataName), false, false)]
        public string DefaultTab
        {
            get
            {
                // Blank and whitespace-only headers are skipped. With headers "A", "" and "B" and
                // a stored value of "C", the getter returns "A". With no pages at all it returns
                // null.
                var panels = (Pages ?? Enumerable.Empty<TabPageInformation>()).Select(p => p.Header).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();

                if (panels.Contains(defaultTab))
                    return defaultTab; 
                else
                    return panels.FirstOrDefault();
            }
            set
            {

                // The raw field is compared and stored, so a value that names no tab is kept and
                // only corrected when the getter is read.
                if (defaultTab == value)
                    return;

                defaultTab = value;
                OnPropertyChanged(nameof(DefaultTab));
            }
        }

        [PropertyClassification(1, "Default Tab From Data Name", new string[] { "Layout" })]
        public bool DefaultTabFromDataName
        {
            get
            {
                return defaultTabFromDataName;
            }
            set
            {
                // There is no equality check, so every assignment raises all three notifications.
                // DefaultTab and DefaultTabDataName both carry PropertyHiddenByValue attributes
                // that name this flag.
                defaultTabFromDataName=value;
                OnPropertyChanged(nameof(DefaultTabFromDataName));
                OnPropertyChanged(nameof(DefaultTab));
                OnPropertyChanged(nameof(DefaultTabDataName));
            }
        }

        [PropertyClassification(2, "Default Tab Data Name", new string[] { "Layout" })]
        [PropertyHiddenByValue(nameof(DefaultTabFromDataName), false, true)]
        public string DefaultTabDataName
        {
            get
            {
                return defaultTabDataName;
            }
            set
            {
                // InputData is notified as well, because it lists this name when
                // DefaultTabFromDataName is set.
                defaultTabDataName=value;
                OnPropertyChanged(nameof(DefaultTabDataName));
                OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// These two properties carry WritableValue on their backing fields rather than on the
        /// properties themselves.
        /// </summary>
        [WritableValue]
        bool defaultTabFromDataName;
        [WritableValue]
        string defaultTabDataName;

        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public string DesignTimeSelectedTabId
        {
            get => designTimeSelectedTabId;
            set
            {
                if (designTimeSelectedTabId == value)
                    return;

                designTimeSelectedTabId = value;
                OnPropertyChanged(nameof(DesignTimeSelectedTabId));
            }
        }

        TabPageInformation[] pages;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Tabs", new string[] { "Layout" })]
        [LinkArrayEditor()]
        public TabPageInformation[] Pages
        {
            get
            {
                return pages;
            }

            set
            {
                // The array is stored as given, with no copy and no equality check. DefaultTab,
                // ConsumeData and ReadComplete all tolerate null here.
                pages = value;
                OnPropertyChanged(nameof(Pages));
            }
        }

        TabHeadersPlacement headersPlacement = TabHeadersPlacement.Top;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Headers Placement", new string[] { "Layout" })]
        public TabHeadersPlacement HeadersPlacement
        {
            get => headersPlacement;
            set
            {
                // Extension helper from another file, given the backing field by ref together with
                // the property name.
                this.ChangeProperty(ref headersPlacement, value, nameof(HeadersPlacement));
            }
        }

        LabelAttributes labelAttributes;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue(nameof(UseFormFont), true, true)]
        public LabelAttributes LabelAttributes
        {
            // The result depends on useFormFont, which is why UseFormFont's setter also names
            // LabelAttributes.
            get => GetLabelAttributes(useFormFont, ref labelAttributes);
            set
            {
                labelAttributes = value;
                OnPropertyChanged(nameof(LabelAttributes));
            }
        }

        
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get => useFormFont;
            set
            {
                // LabelAttributes is passed as an extra name because its getter reads useFormFont.
                this.ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(LabelAttributes));
            }
        }

        string designTimeSelectedTabId;
        bool useFormFont = false;
        string tabPanelCssClass;
        string tabButtonCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Tab Panel Css Class", new string[] { "View" })]
        [SelectStringEditor(nameof(CssClassList))]
        public string TabPanelCssClass
        {
            get
            {
                return tabPanelCssClass;
            }
            set
            {
                tabPanelCssClass = value;
                OnPropertyChanged(nameof(TabPanelCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Tab Button Css Class", new string[] { "View" })]
        [SelectStringEditor(nameof(CssClassList))]
        public string TabButtonCssClass
        {
            get
            {
                return tabButtonCssClass;
            }
            set
            {
                tabButtonCssClass = value;
                OnPropertyChanged(nameof(TabButtonCssClass));
            }
        }


        #endregion

        /// <summary>
        /// Builds a new array on each access, holding only the TabChanged trigger.
        /// </summary>
        public TorveNor.ComponentData.FormTriggerType[] ProvidedEvents => new[] { TorveNor.ComponentData.FormTriggerType.TabChanged };

        string dataName;
        [WritableValue]
        [PropertyClassification(101, "Data Name", new string[] { "Common Properties" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public string DataName
        {
            get => dataName;
            set
            {
                // InputData depends on DataName and is refreshed along with it.
                this.ChangeProperty(ref dataName, value, nameof(DataName), nameof(InputData));
            }
        }
        [PropertyHidden]
        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // A null dictionary leaves ConsumeDataReturnValue and DefaultTab untouched.
            if (data == null)
                return;

            // When the key is missing, the earlier ConsumeDataReturnValue is kept rather than
            // cleared.
            if (!string.IsNullOrEmpty(dataName) && data.ContainsKey(dataName))
                ConsumeDataReturnValue = data[dataName];

            if (DefaultTabFromDataName)
            {
                var panels = (Pages ?? Enumerable.Empty<TabPageInformation>()).Select(p => p.Header).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();

                // With headers "General" and "Details", a value of "Details" selects that tab. A
                // value of "Other" leaves DefaultTab unchanged because of the return below. A
                // missing key, an empty string, or a value that is not a string (such as 42) falls
                // through and selects "General".
                if (!string.IsNullOrEmpty(DefaultTabDataName) && data.ContainsKey(DefaultTabDataName))
                {
                    var tabName = data[DefaultTabDataName] as string;
                    if (!string.IsNullOrEmpty(tabName))
                    {
                        if (panels.Contains(tabName))
                            DefaultTab = tabName;

                        return;
                    }
                }

                // Becomes null when no page has a non-blank header.
                DefaultTab = panels.FirstOrDefault();
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Holds at most two entries, both typed as string: the DataName value and, when
                // the flag is set, the data name for the default tab.
                List<DataDescription> ret = new List<DataDescription>();

                if (!string.IsNullOrEmpty(dataName))
                    ret.Add(new DataDescription(new QuameVex(typeof(string)), dataName, false, false, true));

                if (DefaultTabFromDataName && !string.IsNullOrEmpty(DefaultTabDataName))
                    ret.Add(new DataDescription(new QuameVex(typeof(string)), DefaultTabDataName, false, false, true));

                return ret.ToArray();
            }
        }

        public List<SilverTabChildInfo> Children { get; private set; }

        public bool IsInActiveTab(SilverTabChildInfo child)
        {
            if (IsInDesignMode)
            {
                // In design mode the tab chosen in the designer decides, and DefaultTab is
                // ignored.
                return child.TabId == DesignTimeSelectedTabId;
            }
            else
            {
                // This uses the first page whose header matches. If none matches, activePage is
                // null, and object.Equals then treats only children with a null TabId as active.
                var activePage = Pages.FirstOrDefault(p => p.Header == DefaultTab);

                return object.Equals(child.TabId, activePage?.PageId);
            }

        }

        public SilverTabContainer()
        {
            Children = new List<SilverTabChildInfo>();
        }

        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);

            // Entries of other types get only the base data, with no tab keys.
            if (!(child is SilverTabChildInfo))
                return;

            // For a prefix of "c0" this writes "c0_tabIndex" and "c0_tabId", the same keys that
            // ReadChildInfo reads back.
            stream.Add(prefix + "_tabIndex", ((SilverTabChildInfo)child).TabIndex);
            stream.Add(prefix + "_tabId", ((SilverTabChildInfo)child).TabId);
        }

        private event Action<SilverTabChildInfo> ChildRead;
        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);
            
            // Tab keys are read only while BeforeRead's collector is attached.
            if (ChildRead != null)
            {
                int tabIndex = stream.GetValue<int>(prefix + "_tabIndex", 0); //For backstop compatibility- Default to 0 if no tab index data found.
                string tabId = stream.GetValue<string>(prefix + "_tabId");
                
                ChildRead(new SilverTabChildInfo(child, tabIndex, tabId));
            }

        }

        public void BeforeRead()
        {
            Children.Clear();
            ChildRead += OnChildRead;
        }

        private void OnChildRead(SilverTabChildInfo obj)
        {
            Children.Add(obj);
        }

        public override void ReadComplete()
        {
            base.ReadComplete();

            if (pages != null && Children != null)
            {
                foreach (var child in Children)
                {
                    if (string.IsNullOrEmpty(child.TabId))
                    {
                        // Backfill for entries saved without an id: the stored index selects the
                        // page. ElementAtOrDefault returns null for an index out of range,
                        // including a negative one, and the TabId then stays empty.
                        var page = pages.ElementAtOrDefault(child.TabIndex);

                        if (page != null)
                        {
                            child.TabId = page.PageId;
                        }
                    }
                }
            }

            // The collector is detached only after the backfill, so every entry gathered during
            // the read has already been fixed up.
            ChildRead -= OnChildRead;
        }

        IFormComponent[] IFormContainer.Children => Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();
    }

    /// <summary>
    /// One child of the tab container. TabId links to a page's PageId, and TabIndex is the page
    /// position used when no id was stored.
    /// </summary>
    public sealed class SilverTabChildInfo : SilverContainerChildInfo
    {
        public int TabIndex { get; set; }
        public string TabId { get; set; }


        public SilverTabChildInfo(object child, int index) : base(child)
        {
            TabIndex = index;
        }

        public SilverTabChildInfo(object child, int index, string tabId) : this(child, index)
        {
            TabId = tabId;
        }

        public override SilverContainerChildInfo ToClientData()
        {
            // This returns a fresh copy, so the entry held in Children keeps its child object.
            return new SilverTabChildInfo(this.Child, TabIndex, TabId) { /* avoid serialization */ Child = null };
        }
    }

    public sealed class DefaultTabEditorAttribute : SelectStringEditorAttribute
    {
        public DefaultTabEditorAttribute() : base(SelectStringEditorType.DropdownList)
        {

        }

        protected override string[] GetValues(object target, TorveNor.Design.Properties.MemberInformation member)
        {
            // Any target other than a tab container gets an empty list of choices.
            var silverTabs = target as SilverTabContainer;

            if (silverTabs == null)
                return new string[0];

            // Applies the same blank-header filter as the DefaultTab getter, so every choice
            // offered is one the getter accepts.
            return (silverTabs.Pages ?? Enumerable.Empty<TabPageInformation>()).Select(p => p.Header).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();
        }
    }

    [Writable]
    public class TabPageInformation : INotifyPropertyChanged, ITabPageInformation
    {
        [PropertyHidden]
        [WritableValue]
        public string PageId { get; set; }

        string header = string.Empty;

        public TabPageInformation()
        {
            // PageId is still null at this point, so each new instance receives a fresh GUID
            // string. A stored id can only replace it later, through the setter.
            if (string.IsNullOrEmpty(PageId))
                PageId = Guid.NewGuid().ToString();
        }

        [WritableValue]
        public string Header
        {
            get
            {
                // Callers never see null; a null header reads as an empty string.
                return header ?? string.Empty;
            }

            set
            {
                if (header == value)
                    return;

                header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Whether the tab is shown; a form rule may hide it at run time.
        /// </summary>
        [PropertyHidden]
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Whether the tab can be selected; a form rule may disable it at run time.
        /// </summary>
        [PropertyHidden]
        public bool IsEnable { get; set; } = true;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Tests the raw field, so a null, empty or whitespace header displays as "n/a".
            return string.IsNullOrWhiteSpace(header) ? "n/a" : header;
        }
    }
}
