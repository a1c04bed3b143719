/*
 * Type picker for string properties, built on the entity picker. It passes the pickable-types
 * constant and the editor names to the base, and shows only the recent, favorites and all folders.
 * It adds the user-defined type folders and the isOnClient flag to the base editor data.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Associations.References;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class DecisionsTypePickerEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        const string EDITOR_TYPE_NAME = "Silverdark.Editors.DecisionsTypePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        const string MVC_EDITOR_TYPE_NAME = "DecisionsTypePickerEditor";

        bool isOnClient;

        /// <summary>
        /// A call with no arguments binds to this constructor rather than the optional-parameter
        /// one, and both paths leave isOnClient false.
        /// </summary>
        public DecisionsTypePickerEditorAttribute() : this(false) { }

        public DecisionsTypePickerEditorAttribute(bool isOnClient = false) 
            : base(Constants.ALL_PICKABLE_TYPES, null, "Pick Type", EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME, true, false, true)
        {
            this.isOnClient = isOnClient;
        }


        protected override PickerFolders ShowFolders
        {
            get { return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.All; }
        }


        public override Dictionary<string, object> GetEditorData(object target, TorveNor.Design.Properties.MemberInformation member)
        {
            // The base data is copied into a new dictionary, so adding keys here leaves the base's
            // dictionary as it was.
            Dictionary<string, object> editorData = new Dictionary<string, object>(base.GetEditorData(target, member));
            // Folders are sorted by value, and each pair becomes a DataPair with the key as Name
            // and the value as OutputValue.
            editorData["userDefinedTypeFolders"] = Constants.USER_DEFINED_TYPES_PICKER_INFO.OrderBy(p => p.Value).Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value }).ToArray();
            editorData["isOnClient"] = this.isOnClient;
            return editorData;
        }
        public System.Type[] GetForTypes()
        {
            return new System.Type[] { typeof(string) };
        }

        public override System.Type TypeOverride
        {
            get { return typeof(string); }
        }
    }
}
