/*
 * Holds the editable flags of one folder access right: ten standard flags and twenty custom ones.
 * Setup copies every flag from an AbstractFolderAccessRight through the property setters and then
 * clears IsDirty. While editing, each setter marks the form dirty. GetPermission then ORs the
 * flags that are true into one FolderPermission value. Each custom flag has a read-only companion
 * property that asks CustomPermissionsSetting, on every read, whether a setting exists for that
 * property name. The attribute on each flag names its companion as a string.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
	public class PermissionInfo
	{
		/// <summary>
		/// Backing fields for the standard flags. They are written only through the properties, so
		/// every change also sets IsDirty.
		/// </summary>
		private bool canAdd;
		private bool canDelete;
		private bool canView;
		private bool canEdit;
		private bool canAdministrate;
		private bool canSeeHidden;
		private bool canSeeArchived;
		private bool canViewBrowsePage;
		private bool canOpen;
		private bool canUse;

		/// <summary>
		/// customPermissionetting5 backs CustomPermission5. Every other custom field carries the
		/// same number as its property.
		/// </summary>
		private bool customPermission1, customPermission2, customPermission3, customPermission4, customPermissionetting5;
		private bool customPermission6, customPermission7, customPermission8, customPermission9, customPermission10;
		private bool customPermission11, customPermission12, customPermission13, customPermission14, customPermission15;
		private bool customPermission16, customPermission17, customPermission18, customPermission19, customPermission20;

		/// <summary>
		/// Among the standard flags, the classification numbers run 0 to 9 in the order CanUse,
		/// CanOpen, CanView, CanEdit, CanAdd, CanDelete, CanAdministrate, CanSeeHidden,
		/// CanSeeArchived, CanViewBrowsePage, so CanAdd gets 4.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 4)]
		public bool CanAdd { get { return canAdd; }
			set {
				canAdd = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 5. Assigning even the current value still sets IsDirty.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 5)]
		public bool CanDelete { get { return canDelete; }
			set {
				canDelete = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 2, after CanUse and CanOpen.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 2)]
		public bool CanView{ get { return canView; }
			set {
				canView = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 3.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 3)]
		public bool CanEdit { get { return canEdit; }
			set {
				canEdit = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 6. It maps to FolderPermission.CanAdministrate in GetPermission.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 6)]
		public bool CanAdministrate { get { return canAdministrate; }
			set {
				canAdministrate = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 7.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 7)]
		public bool CanSeeHidden { get { return canSeeHidden; }
			set {
				canSeeHidden = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 8.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 8)]
		public bool CanSeeArchived { get { return canSeeArchived; }
			set {
				canSeeArchived = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 9, the last of the standard flags.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 9)]
		public bool CanViewBrowsePage{ get { return canViewBrowsePage; }
			set {
				canViewBrowsePage = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Classification number 1.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 1)]
		public bool CanOpen{ get { return canOpen; }
			set {
				canOpen = value;
				IsDirty = true;
			}
		}
        
		/// <summary>
		/// Classification number 0, the first of the standard flags.
		/// </summary>
		[PropertyClassification(new string[] { "Permissions" }, 0)]
		public bool CanUse{ get { return canUse; }
			set {
				canUse = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Custom flag N carries the number 10 + N, so CustomPermission1 gets 11 and
		/// CustomPermission20 gets 30. The first string must match the property name, and the
		/// second attribute names the companion property, so renaming either side breaks the
		/// pairing.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission1", 11)]
		[PropertyHiddenByValue("CustomPermission1Present", true)]
		public bool CustomPermission1 { get { return customPermission1; }
			set {
				customPermission1 = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Computed on every read from CustomPermissionsSetting using the literal property name. It
		/// is not stored, so Setup and the setters never change it.
		/// </summary>
		[PropertyHidden]
		public bool CustomPermission1Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission1"); } }

		/// <summary>
		/// 10 + 2 gives 12. It is paired by name with CustomPermission2Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission2", 12)]
		[PropertyHiddenByValue("CustomPermission2Present", true)]
		public bool CustomPermission2 { get { return customPermission2; }
			set {
				customPermission2 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission2Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission2"); } }

		/// <summary>
		/// 10 + 3 gives 13. It is paired with CustomPermission3Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission3", 13)]
		[PropertyHiddenByValue("CustomPermission3Present", true)]
		public bool CustomPermission3 { get { return customPermission3; }
			set {
				customPermission3 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission3Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission3"); } }

		/// <summary>
		/// 10 + 4 gives 14. It is paired with CustomPermission4Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission4", 14)]
		[PropertyHiddenByValue("CustomPermission4Present", true)]
		public bool CustomPermission4 { get { return customPermission4; }
			set {
				customPermission4 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission4Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission4"); } }

		/// <summary>
		/// 10 + 5 gives 15. The backing field is customPermissionetting5, so a change of field
		/// names must keep this getter and setter in step.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission5", 15)]
		[PropertyHiddenByValue("CustomPermission5Present", true)]
		public bool CustomPermission5 { get { return customPermissionetting5; }
			set {
				customPermissionetting5 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission5Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission5"); } }


		/// <summary>
		/// 10 + 6 gives 16. It is paired with CustomPermission6Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission6", 16)]
		[PropertyHiddenByValue("CustomPermission6Present", true)]
		public bool CustomPermission6 { get { return customPermission6; }
			set {
				customPermission6 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission6Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission6"); } }

		/// <summary>
		/// 10 + 7 gives 17. It is paired with CustomPermission7Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission7", 17)]
		[PropertyHiddenByValue("CustomPermission7Present", true)]
		public bool CustomPermission7 { get { return customPermission7; }
			set {
				customPermission7 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission7Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission7"); } }

		/// <summary>
		/// 10 + 8 gives 18. It is paired with CustomPermission8Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission8", 18)]
		[PropertyHiddenByValue("CustomPermission8Present", true)]
		public bool CustomPermission8 { get { return customPermission8; }
			set {
				customPermission8 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission8Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission8"); } }

		/// <summary>
		/// 10 + 9 gives 19. It is paired with CustomPermission9Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission9", 19)]
		[PropertyHiddenByValue("CustomPermission9Present", true)]
		public bool CustomPermission9 { get { return customPermission9; }
			set {
				customPermission9 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission9Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission9"); } }

		/// <summary>
		/// 10 + 10 gives 20. It is paired with CustomPermission10Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission10", 20)]
		[PropertyHiddenByValue("CustomPermission10Present", true)]
		public bool CustomPermission10 { get { return customPermission10; }
			set {
				customPermission10 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission10Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission10"); } }

		/// <summary>
		/// 10 + 11 gives 21. It is paired with CustomPermission11Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission11", 21)]
		[PropertyHiddenByValue("CustomPermission11Present", true)]
		public bool CustomPermission11 { get { return customPermission11; }
			set {
				customPermission11 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission11Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission11"); } }

		/// <summary>
		/// 10 + 12 gives 22. It is paired with CustomPermission12Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission12", 22)]
		[PropertyHiddenByValue("CustomPermission12Present", true)]
		public bool CustomPermission12 { get { return customPermission12; }
			set {
				customPermission12 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission12Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission12"); } }

		/// <summary>
		/// 10 + 13 gives 23. It is paired with CustomPermission13Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission13", 23)]
		[PropertyHiddenByValue("CustomPermission13Present", true)]
		public bool CustomPermission13 { get { return customPermission13; }
			set {
				customPermission13 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission13Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission13"); } }

		/// <summary>
		/// 10 + 14 gives 24. It is paired with CustomPermission14Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission14", 24)]
		[PropertyHiddenByValue("CustomPermission14Present", true)]
		public bool CustomPermission14 { get { return customPermission14; }
			set {
				customPermission14 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission14Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission14"); } }

		/// <summary>
		/// 10 + 15 gives 25. It is paired with CustomPermission15Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission15", 25)]
		[PropertyHiddenByValue("CustomPermission15Present", true)]
		public bool CustomPermission15 { get { return customPermission15; }
			set {
				customPermission15 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission15Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission15"); } }

		/// <summary>
		/// 10 + 16 gives 26. It is paired with CustomPermission16Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission16", 26)]
		[PropertyHiddenByValue("CustomPermission16Present", true)]
		public bool CustomPermission16 { get { return customPermission16; }
			set {
				customPermission16 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission16Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission16"); } }

		/// <summary>
		/// 10 + 17 gives 27. It is paired with CustomPermission17Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission17", 27)]
		[PropertyHiddenByValue("CustomPermission17Present", true)]
		public bool CustomPermission17 { get { return customPermission17; }
			set {
				customPermission17 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission17Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission17"); } }

		/// <summary>
		/// 10 + 18 gives 28. It is paired with CustomPermission18Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission18", 28)]
		[PropertyHiddenByValue("CustomPermission18Present", true)]
		public bool CustomPermission18 { get { return customPermission18; }
			set {
				customPermission18 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission18Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission18"); } }

		/// <summary>
		/// 10 + 19 gives 29. It is paired with CustomPermission19Present.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission19", 29)]
		[PropertyHiddenByValue("CustomPermission19Present", true)]
		public bool CustomPermission19 { get { return customPermission19; }
			set {
				customPermission19 = value;
				IsDirty = true;
			}
		}

		[PropertyHidden]
		public bool CustomPermission19Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission19"); } }

		/// <summary>
		/// 10 + 20 gives 30, the highest classification number in the class. Adding a twenty-first
		/// custom flag would need a field, this property pair, a line in Setup and a line in
		/// GetPermission.
		/// </summary>
		[CustomPermissionPropertyClassification(new[] { "Permissions" }, "CustomPermission20", 30)]
		[PropertyHiddenByValue("CustomPermission20Present", true)]
		public bool CustomPermission20 { get { return customPermission20; }
			set {
				customPermission20 = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Like the other companions, it is read-only and looked up on every access.
		/// </summary>
		[PropertyHidden]
		public bool CustomPermission20Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission20"); } }


        /// <summary>
        /// Neither Setup nor GetPermission reads or writes this value, and it does not mark the
        /// form dirty.
        /// </summary>
        [PropertyHidden(false)]
		public string AccessRightsId { get; set; }

		/// <summary>
		/// Set by every property setter. Setup clears it after copying all the flags, so after
		/// Setup it is false.
		/// </summary>
		[PropertyHidden]
		public bool IsDirty { get; set; }

		/// <summary>
		/// accessRight must not be null, because the first line reads from it and would throw
		/// NullReferenceException. Every flag is overwritten, so values from an earlier Setup or
		/// from earlier edits are lost.
		/// </summary>
		public void Setup(AbstractFolderAccessRight accessRight)
		{
			
			// Each assignment goes through its setter and sets IsDirty. That is why the clear has
			// to come last.
			CanAdd            = accessRight.CanAdd;
			CanDelete         = accessRight.CanDelete;
			CanView           = accessRight.CanView;
			CanEdit           = accessRight.CanEdit;
			CanAdministrate   = accessRight.CanAdministrate;
			CanSeeHidden      = accessRight.CanSeeHidden;
			CanSeeArchived    = accessRight.CanSeeArchived;
			CanViewBrowsePage = accessRight.CanViewBrowsePage;
			CanOpen           = accessRight.CanOpen;
			CanUse            = accessRight.CanUse;

			// Custom flags are copied whether or not their companion reports a setting as present.
			CustomPermission1 = accessRight.CustomPermission1;
			CustomPermission2 = accessRight.CustomPermission2;
			CustomPermission3 = accessRight.CustomPermission3;
			CustomPermission4 = accessRight.CustomPermission4;
			// CustomPermission5 is assigned through its property, so the value lands in
			// customPermissionetting5.
			CustomPermission5 = accessRight.CustomPermission5;
			CustomPermission6 = accessRight.CustomPermission6;
			CustomPermission7 = accessRight.CustomPermission7;
			CustomPermission8 = accessRight.CustomPermission8;
			CustomPermission9 = accessRight.CustomPermission9;
			CustomPermission10 = accessRight.CustomPermission10;
			CustomPermission11 = accessRight.CustomPermission11;
			CustomPermission12 = accessRight.CustomPermission12;
			CustomPermission13 = accessRight.CustomPermission13;
			CustomPermission14 = accessRight.CustomPermission14;
			CustomPermission15 = accessRight.CustomPermission15;
			CustomPermission16 = accessRight.CustomPermission16;
			CustomPermission17 = accessRight.CustomPermission17;
			CustomPermission18 = accessRight.CustomPermission18;
			CustomPermission19 = accessRight.CustomPermission19;
			CustomPermission20 = accessRight.CustomPermission20;

			// Cleared after every assignment, so a freshly loaded form reads as clean.
			IsDirty           = false;
		}

		/// <summary>
		/// Builds the value bit by bit. For example, with only CanUse and CanView true, the result
		/// is FolderPermission.CanUse | FolderPermission.CanView.
		/// </summary>
		public FolderPermission GetPermission()
		{
			// Starting from None means a form with every flag false returns None.
			FolderPermission permissions = FolderPermission.None;

			// The checks are independent ORs, so their order does not affect the result.
			if (CanAdd            ) { permissions |= FolderPermission.CanAdd; }
			if (CanDelete         ) { permissions |= FolderPermission.CanDelete; }
			if (CanView           ) { permissions |= FolderPermission.CanView; }
			if (CanEdit           ) { permissions |= FolderPermission.CanEdit; }
			if (CanAdministrate   ) { permissions |= FolderPermission.CanAdministrate; }
			if (CanSeeHidden      ) { permissions |= FolderPermission.CanSeeHidden; }
			if (CanSeeArchived    ) { permissions |= FolderPermission.CanSeeArchived; }
			if (CanViewBrowsePage ) { permissions |= FolderPermission.CanViewBrowsePage; }
			if (CanOpen           ) { permissions |= FolderPermission.CanOpen; }
			if (CanUse            ) { permissions |= FolderPermission.CanUse; }
			// Custom flags are included by value alone. The Present companions are not consulted,
			// so a true flag counts even when its companion reports no setting.
			if (CustomPermission1 ) { permissions |= FolderPermission.CustomPermission1; }
			if (CustomPermission2 ) { permissions |= FolderPermission.CustomPermission2; }
			if (CustomPermission3 ) { permissions |= FolderPermission.CustomPermission3; }
			if (CustomPermission4 ) { permissions |= FolderPermission.CustomPermission4; }
			if (CustomPermission5) { permissions |= FolderPermission.CustomPermission5; }
			if (CustomPermission6) { permissions |= FolderPermission.CustomPermission6; }
			if (CustomPermission7) { permissions |= FolderPermission.CustomPermission7; }
			if (CustomPermission8) { permissions |= FolderPermission.CustomPermission8; }
			if (CustomPermission9) { permissions |= FolderPermission.CustomPermission9; }
			if (CustomPermission10) { permissions |= FolderPermission.CustomPermission10; }
			if (CustomPermission11) { permissions |= FolderPermission.CustomPermission11; }
			if (CustomPermission12) { permissions |= FolderPermission.CustomPermission12; }
			if (CustomPermission13) { permissions |= FolderPermission.CustomPermission13; }
			if (CustomPermission14) { permissions |= FolderPermission.CustomPermission14; }
			if (CustomPermission15) { permissions |= FolderPermission.CustomPermission15; }
			if (CustomPermission16) { permissions |= FolderPermission.CustomPermission16; }
			if (CustomPermission17) { permissions |= FolderPermission.CustomPermission17; }
			if (CustomPermission18) { permissions |= FolderPermission.CustomPermission18; }
			if (CustomPermission19) { permissions |= FolderPermission.CustomPermission19; }
			if (CustomPermission20) { permissions |= FolderPermission.CustomPermission20; }

			// IsDirty and AccessRightsId play no part in the result.
			return permissions;
		}
	}
}
