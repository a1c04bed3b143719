/*
 * Backs the designer model of a tab container whose derived classes supply the page list. Each
 * child is tracked with the index and id of the tab it sits on. During loading, BeforeRead clears
 * the child list and subscribes to ChildRead. ReadChildInfo then raises ChildRead for every child
 * it reads. ReadComplete fills in missing tab ids from the index and unsubscribes. BeforeWrite
 * copies the list back before saving. Changing Pages diffs the new array against the last snapshot
 * in tabs to drop or reindex children, while default-tab and part lookups match pages by their
 * Header text.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Generic over the page descriptor type; derived classes own the Pages array, and this base
    /// keeps children, default-tab choice and part visibility in step with it.
    /// </summary>
    public abstract class BaseTabContainer<T> : SilverContainerBase, ISilverFormDataConsumer, ISilverFormEventsProvider, ISupportParts, IBeforeRead, IReadComplete, IBeforeWrite, IFormContainerEx, ITabContainer where T : ITabPageInformation
    {
        /// <summary>
        /// When true, the default tab is taken at run time from the input value named by
        /// DefaultTabDataName instead of the designer's DefaultTab choice.
        /// </summary>
        [WritableValue]
        private bool defaultTabFromDataName = false;

        [WritableValue]
        private string defaultTabDataName;

        protected TabHeadersPlacement headersPlacement;

        private bool useFormFont;

        private LabelAttributes labelAttributes;

        private string designTimeSelectedTabId = null;
        
        private string dataName;

        private string tabButtonCssClass;

        /// <summary>
        /// Children is created here, so BeforeRead, BeforeWrite and the IFormContainerEx members
        /// can use it without null checks.
        /// </summary>
        public BaseTabContainer() : base("TabContainer", 200, 200)
        {
            Children = new List<SilverTabChildInfo>();

            labelAttributes = new LabelAttributes();
        }

        public abstract T[] Pages { get; set; }

        /// <summary>
        /// Adds two keys per tab child to the base data, e.g. prefix "c3" writes "c3_tabIndex" and
        /// "c3_tabId"; child info that is not SilverTabChildInfo is saved with base fields only.
        /// </summary>
        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);

            if (!(child is SilverTabChildInfo))
                return;

            stream.Add($"{prefix}_tabIndex", ((SilverTabChildInfo)child).TabIndex);
            stream.Add($"{prefix}_tabId", ((SilverTabChildInfo)child).TabId);
        }

        /// <summary>
        /// Subscribed only between BeforeRead and ReadComplete, so it marks whether a load into
        /// Children is in progress.
        /// </summary>
        private event Action<SilverTabChildInfo> ChildRead;

        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);

            // With no subscriber, the tab keys are not read and the child is never added to
            // Children.
            if (ChildRead == null)
                return;

            int tabIndex = stream.GetValue<int>($"{prefix}_tabIndex");
            string tabId = stream.GetValue<string>($"{prefix}_tabId");

            ChildRead(new SilverTabChildInfo(child, tabIndex, tabId));
        }

        [ClientOption]
        public override SilverContainerChildInfo[] ClientChildrenInfo
        {
            get
            {
                if (Children == null)
                    return null;

                return Children.Select(c => c.ToClientData()).ToArray();
            }
        }


        #region Designer properties


        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Default tab", "Layout")]
        [DefaultTabEditor]
        [PropertyHiddenByValue("DefaultTabFromDataName", false, false)]
        public string DefaultTab
        {
            // Only non-blank headers count. With headers "A", " ", "B" and a stored value of "C",
            // names is {"A","B"} and "A" is returned; with no pages or only blank headers the
            // result is null.
            get
            {
                // Make sure there's a tab with this name, otherwise return the first one
                string[] names = (Pages ?? Enumerable.Empty<T>()).Select(p => p.Header).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();
                if (names.Contains(defaultTab))
                    return defaultTab;

                return names.FirstOrDefault();
            }
            set
            {
                // Compares with the raw field rather than the resolved getter value, so it skips
                // only exact repeats of what was stored.
                if (defaultTab == value)
                    return;

                defaultTab = value;
                OnPropertyChanged("DefaultTab");
            }
        }

        [PropertyClassification(1, "Default Tab From Data Name", "Layout")]
        public bool DefaultTabFromDataName
        {
            get { return defaultTabFromDataName; }
            // No equality check here, so every assignment raises all three notifications.
            // DefaultTab and DefaultTabDataName are tied to this flag by their
            // PropertyHiddenByValue attributes.
            set {
                defaultTabFromDataName = value;
                OnPropertyChanged("DefaultTabFromDataName");
                OnPropertyChanged("DefaultTab");
                OnPropertyChanged("DefaultTabDataName");
            }
        }

        [PropertyClassification(2, "Default Tab Data Name", "Layout")]
        [PropertyHiddenByValue("DefaultTabFromDataName", false, true)]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public string DefaultTabDataName
        {
            get { return defaultTabDataName; }
            set
            {
                // InputData includes this name while DefaultTabFromDataName is set, so it is
                // notified as well.
                defaultTabDataName = value;
                OnPropertyChanged("DefaultTabDataName");
                OnPropertyChanged("InputData");
            }
        }

        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public string DesignTimeSelectedTabId
        {
            get { return designTimeSelectedTabId; }
            set
            {
                if (designTimeSelectedTabId == value)
                    return;

                designTimeSelectedTabId = value;
                OnPropertyChanged("DesignTimeSelectedTabId");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Headers Placement", "Layout")]
        public TabHeadersPlacement HeadersPlacement
        {
            get => headersPlacement;
            set => ChangeProperty(ref headersPlacement, value, nameof(HeadersPlacement));
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The field is passed by reference, so the helper can replace the stored instance
            // depending on useFormFont.
            get => GetLabelAttributes(useFormFont, ref labelAttributes);
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get => useFormFont;
            // Also notifies LabelAttributes, because its getter depends on useFormFont.
            set => ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(LabelAttributes));
        }


        /// <summary>
        /// This is the name of the data (input variable) passed in to the form.
        /// This is how this data will be rendered on the form.
        /// </summary>
        [WritableValue]
        [PropertyClassification(101, "Data Name", "Common Properties")]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        [ClientOption]
        public virtual string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                // InputData depends on DataName and is refreshed with it.
                ChangeProperty(ref this.dataName, value, nameof(DataName), nameof(InputData));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Tab Button Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string TabButtonCssClass
        {
            get => tabButtonCssClass;
            set
            {
                tabButtonCssClass = value;
                OnPropertyChanged("TabButtonCssClass");
            }
        }

        #region INamedUIContainer members

        /// <summary>
        /// A null dictionary changes nothing. When dataName is missing from the input,
        /// ConsumeDataReturnValue keeps its previous value.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (data != null)
            {
                if (!string.IsNullOrEmpty(dataName) && data.ContainsKey(dataName))
                {
                    ConsumeDataReturnValue = data[dataName];
                }

                // With headers "A","B": input "B" sets DefaultTab to "B"; input "Z" returns and
                // leaves DefaultTab as it was; a missing key, an empty string or a non-string
                // value falls through and sets DefaultTab to "A".
                if (DefaultTabFromDataName)
                {
                    string[] names = (Pages ?? Enumerable.Empty<T>()).Select(p => p.Header).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();
                    if (!string.IsNullOrEmpty(DefaultTabDataName) && data.ContainsKey(DefaultTabDataName))
                    {
                        string defaultTabNameFromInput = data[DefaultTabDataName] as string;
                        if (!string.IsNullOrEmpty(defaultTabNameFromInput))
                        {
                            if (names.Contains(defaultTabNameFromInput))
                            {
                                DefaultTab = defaultTabNameFromInput;
                            }

                            return;
                        }
                    }

                    DefaultTab = names.FirstOrDefault();
                }
            }
        }

        [PropertyHidden]
        public object ConsumeDataReturnValue { get; set; }
        
        /// <summary>
        /// Yields a string-typed entry for dataName when set, plus one for DefaultTabDataName when
        /// the flag is on. If neither applies, the array is empty.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> descList = new List<DataDescription>();
                if (!string.IsNullOrEmpty(dataName))
                {
                    DataDescription desc = new DataDescription(new QuameVex(typeof(string)), dataName);
                    descList.Add(desc);
                }

                if (DefaultTabFromDataName && !string.IsNullOrEmpty(DefaultTabDataName))
                {
                    DataDescription desc = new DataDescription(new QuameVex(typeof(string)), DefaultTabDataName);
                    descList.Add(desc);
                }

                return descList.ToArray();
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Each entry pairs a child component with its tab index and tab id. The list order is the
        /// child order exposed to the client and written out by BeforeWrite.
        /// </summary>
        [FormOnlyClientOption]
        public List<SilverTabChildInfo> Children { get; private set; }

        private string defaultTab = string.Empty;

        /// <summary>
        /// Snapshot of Pages taken at the last "Pages" change; OnPropertyChanged diffs against it
        /// and GetParts enumerates it.
        /// </summary>
        public List<T> tabs { get; protected set; }

        #region ITabContainer

        /// <summary>
        /// Must run before the base reads children, otherwise ReadChildInfo finds no subscriber and
        /// nothing is collected.
        /// </summary>
        public void BeforeRead()
        {
            Children.Clear();
            ChildRead += OnChildRead;
        }

        /// <summary>
        /// Null children are skipped; each collected child is pointed at this container before it
        /// is listed.
        /// </summary>
        private void OnChildRead(SilverTabChildInfo obj)
        {
            if (obj.Child == null)
                return;

            ((IFormComponent)obj.Child).Container = this;
            this.Children.Add(obj);
        }

        /// <summary>
        /// Children saved without a tab id get it from the page at their stored index, e.g.
        /// TabIndex 1 with Pages [P0, P1] takes P1.PageId. An index beyond the array leaves the id
        /// empty.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();

            if (Pages != null && Children != null)
            {
                foreach (SilverTabChildInfo child in Children)
                {
                    if (string.IsNullOrEmpty(child.TabId))
                    {
                        T page = Pages.ElementAtOrDefault(child.TabIndex);
                        if (page != null)
                        {
                            child.TabId = page.PageId;
                        }
                    }
                }
            }

            // Unsubscribing ends the load window, so later ReadChildInfo calls no longer touch
            // Children.
            ChildRead -= OnChildRead;
        }

        #region IFormContainer

        /// <summary>
        /// Children whose component is not an IFormComponent are left out of this view.
        /// </summary>
        IFormComponent[] IFormContainer.Children => Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();

        /// <summary>
        /// Pushes the current tab child list into the base ChildrenInfo so that saving sees the
        /// latest adds, removes and reorders.
        /// </summary>
        public void BeforeWrite()
        {
            SilverContainerChildInfo[] childrenInfo = Children.ToArray();
            ChildrenInfo = childrenInfo;
        }

        #endregion

        #region IFormContainerEx

        void IFormContainerEx.AddChild(IFormComponent child, FormComponentInfo componentInfo)
        {
            // The component info's PanelIndex serves as the tab index, with its TabId stored
            // alongside.
            Children.Add(new SilverTabChildInfo(child, componentInfo.PanelIndex, componentInfo.TabId));

            child.Container = this;
        }

        /// <summary>
        /// The label is inserted just before the component it labels and shares that component's
        /// tab index and id; nothing happens if the component is not found.
        /// </summary>
        void IFormContainerEx.AddLabel(string componentId, IFormComponent labelComponent, FormComponentInfo labelComponentInfo)
        {
            int index = FormContainerHelper.FindChildIndex(Children, componentId);
            if (index <= -1) return;

            SilverTabChildInfo info = Children[index];
            Children.Insert(index, new SilverTabChildInfo(labelComponent, info.TabIndex, info.TabId));
        }

        /// <summary>
        /// The component's Container is cleared even when it was not found in Children.
        /// </summary>
        void IFormContainerEx.RemoveChild(IFormComponent child)
        {
            int index = FormContainerHelper.FindChildIndex(Children, child);
            if (index > -1)
                Children.RemoveAt(index);

            child.Container = null;
        }

        void IFormContainerEx.UpdateChild(IFormComponent child, FormComponentInfo componentInfo)
        {
        }

        /// <summary>
        /// The existing info entry is reused, so the replacement keeps the old child's position,
        /// tab index and tab id.
        /// </summary>
        void IFormContainerEx.ReplaceChild(IFormComponent child, IFormComponent newChild)
        {
            int index = FormContainerHelper.FindChildIndex(Children, child);
            if (index <= -1) return;

            child.Container = null;

            SilverContainerChildInfo info = Children[index];
            info.Child = newChild as SilverFormComponentBase;

            newChild.Container = this;
            FormContainerHelper.ReplaceComponentId(child, newChild);
        }

        bool IFormContainerEx.CanPaste => true;

        /// <summary>
        /// Null components are ignored; otherwise pasting is the same as adding through AddChild.
        /// </summary>
        void IFormContainerEx.Paste(IFormComponent component, FormComponentInfo componentInfo)
        {
            if (component == null) return;

            ((IFormContainerEx)this).AddChild(component, componentInfo);
        }

        IContextProvider IFormContainerEx.OverrideContextProvider(IFormComponent child, IContextProvider original)
        {
            return original;
        }

        /// <summary>
        /// Every child gets the same interaction: drag resizing in all directions, with corners
        /// enabled.
        /// </summary>
        ElementInteractionInfo IFormContainerEx.GetChildInteractionInfo(IFormComponent child)
        {
            return new ElementInteractionInfo
            {
                ResizeDirection = ResizeDirection.All,
                UseCorners = true,
                ResizeType = ResizeType.ByDrag,
            };
        }

        #endregion

        #endregion

        #region ISilverFormEventsProvider Members

        /// <summary>
        /// Tab changes are the only form trigger this container offers.
        /// </summary>
        public FormTriggerType[] ProvidedEvents => new FormTriggerType[]
                                                   {
                                                     FormTriggerType.TabChanged
                                                   };

        #endregion

        /// <summary>
        /// Each part name is "ComponentName_Header", e.g. "Tabs1" and "My Tab" give "Tabs1_My Tab";
        /// with cleanName the whole combined string goes through
        /// StripInvalidCharactersFromLanguageName.
        /// </summary>
        public string[] GetParts(bool cleanName = false)
        {
            return tabs.Select(tab => cleanName ? 
                StringUtils.StripInvalidCharactersFromLanguageName($"{ComponentName}_{tab.Header}") : 
                $"{ComponentName}_{tab.Header}").ToArray();
        }

        public string GetPartIdByName(string componentName, bool cleanName = false)
        {
            T tab = GetPartByName(componentName, cleanName);
            
            return tab?.PageId;
        }

        /// <summary>
        /// Everything after the first underscore is taken as the page header, e.g. "Tabs1_My_Tab"
        /// gives "My_Tab". A name without an underscore gives IndexOf -1, so Substring(0) uses the
        /// whole name. With cleanName, only the page side is stripped before comparing.
        /// </summary>
        private T GetPartByName(string componentName, bool cleanName)
        {
            int index = componentName.IndexOf('_');
            string partName = componentName.Substring(index + 1);

            T page = Pages.FirstOrDefault(page => (cleanName ? StringUtils.StripInvalidCharactersFromLanguageName(page.Header) : page.Header) == partName);

            return page;
        }

        /// <summary>
        /// Reports false when the whole component is hidden or no page matches, so callers cannot
        /// tell those cases apart.
        /// </summary>
        public bool GetPartVisible(string componentName, bool cleanName = false)
        {
            if (!IsComponentVisible)
                return false;

            T tab = GetPartByName(componentName, cleanName);
            if (tab == null)
                return false;

            return tab.IsVisible;
        }

        /// <summary>
        /// Unlike the getter, an unknown part name throws instead of being ignored.
        /// </summary>
        public void SetPartVisible(string componentName, bool isVisible, bool cleanName = false)
        {
            T tab = GetPartByName(componentName, cleanName);
            if (tab == null)
                throw new Exception($"Part with name '{componentName}' not found");

            tab.IsVisible = isVisible;
        }

        /// <summary>
        /// Like GetPartVisible, this returns false when the component itself is hidden, regardless
        /// of the page's own IsEnable.
        /// </summary>
        public bool GetPartEnable(string componentName, bool cleanName = false)
        {
            if (!IsComponentVisible)
                return false;

            T tab = GetPartByName(componentName, cleanName);
            if (tab == null)
                return false;

            return tab.IsEnable;
        }

        public void SetPartEnable(string componentName, bool isEnable, bool cleanName = false)
        {
            T tab = GetPartByName(componentName, cleanName);
            if (tab == null)
                throw new Exception($"Part with name '{componentName}' not found");

            tab.IsEnable = isEnable;
        }

        #region IDesignerComponent

        /// <summary>
        /// A container with no pages is reported as a fatal issue on the Pages property.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[] { });

            if (this.Pages.Length == 0)
            {
                issues.Add(new ValidationIssue(this, "Tabs cannot be empty", null, BreakLevel.Fatal, nameof(Pages)));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// A "Pages" change is diffed against the tabs snapshot. Pages match when they share a
        /// non-blank PageId, and a changed Header counts as a modification. Removals run first,
        /// then moves update child tab indexes. The snapshot is refreshed last, so the next change
        /// compares against this state.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "Pages")
            {
                IEnumerable<T> newTabs = Pages;

                List<Difference<T>> diffs = new List<Difference<T>>(ArrayUtilities.GetDifferences((IEnumerable<T>)tabs ?? new T[0],
                    newTabs, (x, y) => !string.IsNullOrWhiteSpace(x.PageId) && x.PageId == y.PageId,
                    (x, y) => x.Header != y.Header));

                // handle removed ones
                foreach (Difference<T> diff in diffs.Where(item => item.Type == DifferenceType.Removed))
                {
                    // remove from children
                    SilverTabChildInfo child = Children.FirstOrDefault(t => t.TabId == diff.First.PageId);
                    // Removal goes through RemoveChild, so the component's Container is cleared as
                    // well as its entry.
                    if (child != null && child.Child != null)
                        ((IFormContainerEx)this).RemoveChild((IFormComponent)child.Child);
                }

                // handle moved ones
                foreach (Difference<T> diff in diffs.Where(item => item.Type == DifferenceType.Moved || item.Type == DifferenceType.MovedAndModified))
                {
                    // A moved page without a valid new position is skipped, leaving its child's
                    // index unchanged.
                    if (diff.SecondIndex <= -1)
                        continue;

                    SilverTabChildInfo child = Children.FirstOrDefault(t => t.TabId == diff.First.PageId);
                    if (child != null)
                        child.TabIndex = diff.SecondIndex;
                }

                tabs = Pages.ToList();
            }
        }

        #endregion

        #region IFormComponent

        /// <summary>
        /// An empty or null dictionary changes nothing. The DataName value is read as a header text
        /// and turned into that page's PageId, e.g. "A" on page id "p1" yields "p1". A header that
        /// matches no page yields null.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            if (dataDictionary == null || dataDictionary.Count == 0)
                return;

            if (!string.IsNullOrEmpty(this.DataName))
            {
                object data = dataDictionary[this.DataName];
                if (data != null)
                {
                    var tabName = data?.ToString();

                    var tabId = Pages.Where((p) => p.Header == tabName).Select(t => t.PageId).FirstOrDefault();

                    this.ConsumeDataReturnValue = tabId;
                }
            }

            // Unlike ConsumeData, an unmatched or empty input leaves DefaultTab unchanged instead
            // of falling back to the first header.
            if (DefaultTabFromDataName && !string.IsNullOrEmpty(DefaultTabDataName))
            {
                object f = dataDictionary[DefaultTabDataName];
                if (f != null)
                {
                    string[] names = Pages.Select(p => p.Header).Where(h => !string.IsNullOrWhiteSpace(h)).ToArray();
                    string defaultTabNameFromInput = f?.ToString();

                    if (!string.IsNullOrEmpty(defaultTabNameFromInput) && names.Contains(defaultTabNameFromInput))
                    {
                        DefaultTab = defaultTabNameFromInput;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a single pair keyed by DataName, holding ConsumeDataReturnValue or an empty
        /// string if it is null; without a DataName there are no pairs.
        /// </summary>
        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                if (!string.IsNullOrEmpty(this.DataName))
                {
                    return new[]{
                           new DataPair(this.DataName, ConsumeDataReturnValue ?? string.Empty),
                        };
                }
                else
                    return new DataPair[0];
            }
        }

        #endregion
    }
}
