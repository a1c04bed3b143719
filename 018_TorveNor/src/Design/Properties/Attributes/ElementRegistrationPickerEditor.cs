/*
 * Configures an entity picker for choosing element registrations, limited by element types, a
 * sub-element type or a behavior type. Constructors either set these limits directly or name other
 * properties of the edited object to read them from. GetEditorData reads those properties from the
 * target at call time. It then packs the limits, a default name and display flags into the
 * dictionary the editor receives. Search filters built from the same limits are added unless
 * FilterNames is already set. The folder set and the allowed actions stored here are exposed
 * through the ShowFolders and Actions overrides.
 */
using System;
using System.Collections.Generic;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Attributes
{
    public class ElementRegistrationPickerEditor : EntityPickerEditorAttribute
    {
        private Log log = new Log(typeof(ElementRegistrationPickerEditor));

        /// <summary>
        /// Passed to the search filter builder. Only the sub-element-type constructor sets it; in
        /// every other case it stays false.
        /// </summary>
        private readonly bool includeEmptySubElementType;

        /// <summary>
        /// Default folder set. MakeSharedFolderOnly replaces it with a smaller set.
        /// </summary>
        private PickerFolders showFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root | 
            PickerFolders.Parent | PickerFolders.Current | PickerFolders.Shared | PickerFolders.All;

        private PickerActions actions = PickerActions.All;

        
        /// <summary>
        /// Editor type name and MVC view name that the web constructor hands to the base class.
        /// </summary>
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.SelectElementRegistrationEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        private const string MVC_EDITOR_TYPE_NAME = "SelectElementRegistrationEditor";

        private const string DEFAULT_TITLE = "Pick Element";

        /// <summary>
        /// Keys under which GetEditorData stores each setting in the editor data dictionary.
        /// </summary>
        private const string ELEMENT_TYPES_KEY = "ElementTypes";

        private const string SUBELEMENT_TYPE_KEY = "SubElementType";

        private const string BEHAVIOR_TYPE_KEY = "BehaviorType";

        private const string DEFAULT_NAME_KEY = "DefaultName";

        private const string SHOW_EDITOR_WITH_LINKS_KEY = "ShowEditorWithLinks";

        /// <summary>
        /// When set, ElementTypes is read again from this property of the edited object each time
        /// GetEditorData runs.
        /// </summary>
        private string elementTypesPropertyName;
    
        /// <summary>
        /// When set, BehaviorTypeName is read from this property of the edited object each time
        /// GetEditorData runs.
        /// </summary>
        private string behaviorTypePropertyName;

        #region new constructors

        /// <summary>
        /// Single-type shortcuts. Each wraps the type in a one-element array and chains to the web
        /// constructor with no behavior type and no root folder.
        /// </summary>
        public ElementRegistrationPickerEditor(ElementType elementType, bool sharedFolderOnly) : this(new ElementType[] { elementType }, null, null, sharedFolderOnly, DEFAULT_TITLE, PickerActions.All)
        { }

        public ElementRegistrationPickerEditor(ElementType elementType, string title) : this(new ElementType[] { elementType }, null, null, false, title, PickerActions.All) 
        { }

        /// <summary>
        /// The chained call passes PickerActions.All, so the actions and showFolders arguments take
        /// effect only through the assignments in the body.
        /// </summary>
        public ElementRegistrationPickerEditor(ElementType[] elementTypes, 
            PickerFolders showFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root | PickerFolders.Parent | PickerFolders.Current | PickerFolders.Shared | PickerFolders.All,
            PickerActions actions = PickerActions.All
            ) : this(elementTypes, null, null, false, DEFAULT_TITLE, PickerActions.All)
        {
            this.actions = actions;
            this.showFolders = showFolders;
        }

        public ElementRegistrationPickerEditor(ElementType[] elementTypes, Type behaviorType, PickerActions actions = PickerActions.All) : this(elementTypes, null, null, false, DEFAULT_TITLE, PickerActions.All)
        {
            // A null behavior type is rejected here, while the web constructor accepts a null
            // behavior type name.
            if (behaviorType == null) throw new ArgumentNullException("behaviorType");
            BehaviorTypeName = behaviorType.FullName;
            this.actions = actions;
        }

        public ElementRegistrationPickerEditor(ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType = false, PickerActions actions = PickerActions.All) : this(elementTypes, null, null, false, DEFAULT_TITLE, PickerActions.All)
        {
            this.includeEmptySubElementType = includeEmptySubElementType;
            this.SubElementType = subElementType;
            this.actions = actions;
        }

        //Constructors for setting the contstraints from another property
        public ElementRegistrationPickerEditor(string elementTypesPropertyName, string title, bool sharedFolderOnly = false) : this((ElementType[])null, null, null, sharedFolderOnly, title, PickerActions.All)
        {
            // ElementTypes starts as null here and is filled from the named property when
            // GetEditorData runs.
            this.elementTypesPropertyName = elementTypesPropertyName;
        }

        public ElementRegistrationPickerEditor(string elementTypesPropertyName, string behaviorTypePropertyName, string title, bool sharedFolderOnly = false) : this(elementTypesPropertyName, title, sharedFolderOnly)
        {
            // Adds a second property name, from which BehaviorTypeName is read when editor data is
            // built.
            this.behaviorTypePropertyName = behaviorTypePropertyName;
        }

        #endregion

        #region other



        /// <summary>
        /// Takes the types as a params list; called with no arguments, ElementTypes becomes an
        /// empty array.
        /// </summary>
        public ElementRegistrationPickerEditor(params ElementType[] elementTypes) : this(elementTypes, null, null, false, DEFAULT_TITLE, PickerActions.All)
        {
            this.ElementTypes = elementTypes;
        }
        #endregion
        #region web constructors

        /// <param name="rootFolderId">The fully-qualified ID of the folder to limit the area of choice.</param>
        /// <param name="title">The section title that shows on the right side of the screen.</param>
        /// <param name="behaviorTypeName">Optional.  If this is provided, the two lists of choices will be combined.  All items that are allowed by <see cref="ElementRegistrationPickerEditor.ElementTypes"/> or compatible with the provided behavior type.</param>
        public ElementRegistrationPickerEditor(ElementType[] elementTypes, string behaviorTypeName, string rootFolderId, bool sharedFolderOnly = false, string title = DEFAULT_TITLE, PickerActions actions = PickerActions.All)
            : base(new string[] { "TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration" }, rootFolderId, title, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
            // Every other constructor ends up here. The base class receives the full type name of
            // ElementRegistration as the only entity type to pick.
            this.ElementTypes = elementTypes;
            // sharedFolderOnly narrows the folders to recent, favorites and shared.
            if (sharedFolderOnly)
            {
                MakeSharedFolderOnly();
            }
            this.BehaviorTypeName = behaviorTypeName;
            this.actions = actions;
        }

        private void MakeSharedFolderOnly()
        {
            showFolders = PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Shared;
        }

        #endregion


        public ElementType[] ElementTypes { get; set; }

        public string SubElementType { get; set; }

        public string BehaviorTypeName { get; set; }

        public string[] InputTypes { get; set; }

        protected override PickerFolders ShowFolders
        {
            get { return showFolders; }
        }

        public override PickerActions Actions
        {
            // The getter and setter use the same field the constructors write, so setting Actions
            // after construction replaces what the constructor chose.
            get { return actions; }
            set { actions = value; }
        }

        public string DefaultName { get; set; }

        public bool ShowEditorWithLinks { get; set; }

        private void SetCreateOptions(object target, Dictionary<string, object> data)
        {
        }
        
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member )
        { 
            // Starts from a new dictionary filled from the base editor data, so the entries added
            // below go only into this result.
            var ret = new Dictionary<string, object>(base.GetEditorData(target, member));

            // Limits taken from properties are refreshed from the target before they are written.
            // This also overwrites ElementTypes and BehaviorTypeName on the attribute, so later
            // reads see the last target's values.
            if (!String.IsNullOrEmpty(this.elementTypesPropertyName))
                ElementTypes = GetElementTypesFromProperty(target);
            if (!String.IsNullOrEmpty(this.behaviorTypePropertyName))
                BehaviorTypeName = GetBehaviorTypeFromProperty(target);

            ret[ELEMENT_TYPES_KEY] = ElementTypes;
            ret[SUBELEMENT_TYPE_KEY] = SubElementType;
            ret[BEHAVIOR_TYPE_KEY] = BehaviorTypeName;
            // FilterNames set explicitly take priority. Otherwise filters are built from the
            // element types, sub-element type, include-empty flag and behavior type.
            ret[FILTER_NAMES_KEY] = FilterNames ?? EntitySearchFiltersRegistry.BuildElementRegistrationFilters(ElementTypes, SubElementType, includeEmptySubElementType, BehaviorTypeName);
            ret[DEFAULT_NAME_KEY] = this.DefaultName;
            ret[SHOW_EDITOR_WITH_LINKS_KEY] = this.ShowEditorWithLinks;
            // Create options are considered only when Actions includes the Create flag.
            if(((PickerActions)Actions) .HasFlag(PickerActions.Create)) SetCreateOptions(target, ret);
            return ret;
        }

        private ElementType[] GetElementTypesFromProperty(object target)
        {
            ElementType[] ret = null;
            if (!string.IsNullOrWhiteSpace(elementTypesPropertyName))
            {
                // Reads the named property from the target. A value that is not an ElementType[],
                // null included, raises an exception with the message shown.
                ret = DataUtilities.GetValue(target, elementTypesPropertyName, false, false) as ElementType[];
                if (ret == null) throw new Exception("The provided property must be declared with type ElementType[]");

            }
            return ret;
        }

        private string GetBehaviorTypeFromProperty(object target)
        {
            string ret = null;
            if (!string.IsNullOrWhiteSpace(behaviorTypePropertyName))
            {
                // A value that is not a string gives null instead of an error, unlike the element
                // types lookup.
                ret = DataUtilities.GetValue(target, behaviorTypePropertyName, false, false) as string;
            }
            return ret;
        }
    }

}
