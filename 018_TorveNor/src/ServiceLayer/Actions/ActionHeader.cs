using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using WelnoNo.Security;
using TorveNor.SL;
using System.Security.Cryptography;
using TorveNor.ContextHandlers;
using TorveNor.Design.ConfigurationStorage.Converters;

namespace TorveNor.ServiceLayer.Actions {
    /// <summary>
    /// Action Header acts like a pointer to an action.
    /// </summary>
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class ActionHeader {
		/// <summary>
		/// Resolves the known types at runtime from this type's full name, so subclasses registered
		/// there can be deserialized wherever an ActionHeader is expected.
		/// </summary>
		public static Type[] GetKnownTypes()
		{
			return DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(ActionHeader).FullName);
		}

		[DataMember]
        [PropertyHidden]
        public string Id { get; set; }
        [PropertyHidden]
        [DataMember]
        public string Tp { get; set; } // type or universal named (with "|||" type separator)
        [PropertyHidden]
        [DataMember]
        public string Nm { get; set; } // name
        [PropertyHidden]
        [DataMember]
        public string Ca { get; set; } // category
        [PropertyHidden]
        [DataMember]
        public string SCa { get; set; } // sub category
        [PropertyHidden]
        [DataMember]
        public int Or { get; set; } // order            
        [PropertyHidden]
        [DataMember]
        public string Fv { get; set; } // favorite
        [PropertyHidden]
        [DataMember]
        public bool Tr { get; set; } // the name is a resource string
        [PropertyHidden]
        [DataMember]
        public bool Pa { get; set; } // show in portal actions section
        [PropertyHidden]
        [DataMember]
        public string HT { get; set; } // horizontal alignment
        /// <summary>
        /// Flags:
        /// 0. Is Grid Default Action
        /// 1. Allow Single Actions
        /// 2. Display Type (1 = Primary, 2 = Secondary)
        /// 3. Is View Element Preview Action
        /// 4. IsGetTitleDescriptionAndFileAction
        /// 5. IsGetFileAction
        /// 6. IsAddRootFolderWithBehavior
        /// 7. IsAddSubFolderWithBehavior
        /// 8. IsCreateElementAction
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string Flg { get; set; }        

		/// <summary>
		/// Readable aliases over the short serialized members. They carry no DataMember, so only
		/// the short names are serialized.
		/// </summary>
		public string ActionUniqueName { get { return Id; } set { Id = value; } }
		public string Name { get { return Nm; } set { Nm = value; } }
		public string Category {  get { return Ca; } set  { Ca = value; } }
		public string SubCategory { get { return SCa; } set  { SCa = value; } }
		public int Order { get { return Or; } set  { Or = value; } }
		public string FavoriteName { get { return Fv; } set  { Fv = value; } }
		public bool Translate { get { return Tr; } set  { Tr = value; } }
		public bool PortalActionSection { get { return Pa; } set  { Pa = value; } }
		public ActionDisplayType DisplayType { 
			get {
				ActionDisplayType ret = ActionDisplayType.Primary;	
				// A null Flg or one shorter than three characters means Primary. Otherwise '1' at
				// position 2 means Primary, '2' means Secondary and any other character means
				// None. For example, "012" gives Secondary.
				if(this.Flg != null && this.Flg.Length > 2)
				{
					char flag =  this.Flg[2];
					ret = flag == '1' ? ActionDisplayType.Primary : flag == '2' ? ActionDisplayType.Secondary : ActionDisplayType.None;
				}
				return ret;
			}
		}

		/// <summary>
		/// Each flag is true only when its position holds '1'. A null, empty or too-short Flg reads
		/// as false.
		/// </summary>
		public bool IsDefaultGridAction { get { return !string.IsNullOrEmpty(Flg) && Flg[0]=='1'; } }

		public bool AllowSingleActions { get { return Flg != null  && Flg.Length > 1 && Flg[1]=='1'; }  }

		public bool IsViewElementPreviewAction { get { return (Flg != null && Flg.Length > 3 && Flg[3] == '1'); } }

		public bool IsGetTitleDescriptionAndFileAction { get { return (Flg != null && Flg.Length > 4 && Flg[4] == '1'); } }

		public bool IsGetFileAction { get { return (Flg != null && Flg.Length > 5 && Flg[5] == '1'); } }

		public bool IsAddRootFolderWithBehavior { get { return (Flg != null && Flg.Length > 6 && Flg[6] == '1'); } }

		public bool IsAddSubFolderWithBehavior { get { return (Flg != null && Flg.Length > 7 && Flg[7] == '1'); } }

		public bool IsCreateElementAction { get { return (Flg != null && Flg.Length > 8 && Flg[8] == '1'); } }

        public bool IsFavorite
        {
            // Any non-null name counts as a favorite, including an empty string.
            get { return this.FavoriteName != null; }            
        }       

		/// <summary>
		/// This ID is a reference to the action owner, for example, if the action is an action
		/// for a Flow Step, this ID is the reference to its owner's ID.
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public string BuildActionReferenceId(string typeName)
		{
			return BuildActionReferenceId(typeName, this);
		}
		public static string BuildActionReferenceId(string peTypeName, ActionHeader action)
		{
			// A null Category or SubCategory is written as "none". For example, Name "Approve",
			// Category null, SubCategory "Docs" and type "Flow" give "Approve:none:Docs:Flow".
			return String.Format("{0}:{1}:{2}:{3}", action.Name, action.Category ?? "none", action.SubCategory ?? "none", peTypeName);
		}
	}
}
