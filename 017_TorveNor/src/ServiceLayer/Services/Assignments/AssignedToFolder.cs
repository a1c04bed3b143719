/*
 * Holds the folder permissions an assignment applies to as an ORM-mapped AssignedTo entity, stored
 * as 27 boolean flags: seven standard flags and twenty numbered custom flags. Constructors and
 * property setters fill the flags. ToString turns the set flags into a readable list, and
 * GetRights turns them into an array of AssignmentFolderRights, both reading them in the same
 * fixed order. After each save or delete, the class reloads the owning Assignment by AssignmentID
 * and, when that Assignment has a folder, asks AssignmentService to rebuild the folder's
 * cross-references.
 */
using System;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Adds permission flags to the AssignedTo base, which supplies AssignmentID, the ID-taking
    /// constructor and the AfterSave/AfterDelete hooks overridden here. Each flag is a private
    /// field exposed through a public bool property of matching name.
    /// </summary>
    [ORMEntity]
    public class AssignedToFolder : AssignedTo
    {
        /// <summary>
        /// The seven standard flags map to assign_to_users_with_can_* columns and carry
        /// OldNameWasDefault = true, which the custom flags below do not. Like every bool field,
        /// they start as false until a constructor or setter changes them.
        /// </summary>
        [ORMField("assign_to_users_with_can_view", OldNameWasDefault = true)]
        private bool assignToUsersWithViewPermissions;
        [ORMField("assign_to_users_with_can_admin", OldNameWasDefault = true)]
        private bool assignToUsersWithAdministratePermissions;
        [ORMField("assign_to_users_with_can_add", OldNameWasDefault = true)]
        private bool assignToUsersWithAddPermissions;
        [ORMField("assign_to_users_with_can_del", OldNameWasDefault = true)]
        private bool assignToUsersWithDeletePermissions;
        [ORMField("assign_to_users_with_can_edit", OldNameWasDefault = true)]
        private bool assignToUsersWithEditPermissions;
        [ORMField("assign_to_users_with_can_open", OldNameWasDefault = true)]
        private bool assignToUsersWithOpenPermissions;
        [ORMField("assign_to_users_with_can_use", OldNameWasDefault = true)]
        private bool assignToUsersWithUsePermissions;

        /// <summary>
        /// Custom flags 1 to 20 map to assign_to_user_with_custpermN columns. Number N here pairs
        /// with FolderPermission.CustomPermissionN in ToString and with
        /// AssignmentFolderRights.CustomPermissionN in GetRights. Adding or renumbering one
        /// therefore means changing the field, the property, the long constructor and both methods
        /// together.
        /// </summary>
        [ORMField("assign_to_user_with_custperm1")]
        private bool assignToUsersWithCustomPermission1;
        [ORMField("assign_to_user_with_custperm2")]
        private bool assignToUsersWithCustomPermission2;
        [ORMField("assign_to_user_with_custperm3")]
        private bool assignToUsersWithCustomPermission3;
        [ORMField("assign_to_user_with_custperm4")]
        private bool assignToUsersWithCustomPermission4;
        [ORMField("assign_to_user_with_custperm5")]
        private bool assignToUsersWithCustomPermission5;
        [ORMField("assign_to_user_with_custperm6")]
        private bool assignToUsersWithCustomPermission6;
        [ORMField("assign_to_user_with_custperm7")]
        private bool assignToUsersWithCustomPermission7;
        [ORMField("assign_to_user_with_custperm8")]
        private bool assignToUsersWithCustomPermission8;
        [ORMField("assign_to_user_with_custperm9")]
        private bool assignToUsersWithCustomPermission9;
        [ORMField("assign_to_user_with_custperm10")]
        private bool assignToUsersWithCustomPermission10;
        [ORMField("assign_to_user_with_custperm11")]
        private bool assignToUsersWithCustomPermission11;
        [ORMField("assign_to_user_with_custperm12")]
        private bool assignToUsersWithCustomPermission12;
        [ORMField("assign_to_user_with_custperm13")]
        private bool assignToUsersWithCustomPermission13;
        [ORMField("assign_to_user_with_custperm14")]
        private bool assignToUsersWithCustomPermission14;
        [ORMField("assign_to_user_with_custperm15")]
        private bool assignToUsersWithCustomPermission15;
        [ORMField("assign_to_user_with_custperm16")]
        private bool assignToUsersWithCustomPermission16;
        [ORMField("assign_to_user_with_custperm17")]
        private bool assignToUsersWithCustomPermission17;
        [ORMField("assign_to_user_with_custperm18")]
        private bool assignToUsersWithCustomPermission18;
        [ORMField("assign_to_user_with_custperm19")]
        private bool assignToUsersWithCustomPermission19;
        [ORMField("assign_to_user_with_custperm20")]
        private bool assignToUsersWithCustomPermission20;

        /// <summary>
        /// Implicitly calls the base parameterless constructor and leaves all 27 flags false, so
        /// any other values must come from later property sets.
        /// </summary>
        public AssignedToFolder()
        {
            
        }
        /// <summary>
        /// Passes assigmentID to the base constructor and sets only the seven standard flags, so
        /// all twenty custom flags stay false. The long constructor below reuses this one for its
        /// first eight arguments.
        /// </summary>
        public AssignedToFolder(string assigmentID, 
            bool assignToUsersWithViewPermissions, 
            bool assignToUsersWithAdministratePermissions, 
            bool assignToUsersWithAddPermissions, 
            bool assignToUsersWithDeletePermissions, 
            bool assignToUsersWithEditPermissions, 
            bool assignToUsersWithOpenPermissions, 
            bool assignToUsersWithUsePermissions) : base(assigmentID)
        {
            // The values go through the properties, but those only write their backing fields, so
            // this has the same effect as setting the fields directly.
            this.AssignToUsersWithViewPermissions = assignToUsersWithViewPermissions;
            this.AssignToUsersWithAdministratePermissions = assignToUsersWithAdministratePermissions;
            this.AssignToUsersWithAddPermissions = assignToUsersWithAddPermissions;
            this.AssignToUsersWithDeletePermissions = assignToUsersWithDeletePermissions;
            this.AssignToUsersWithEditPermissions = assignToUsersWithEditPermissions;
            this.AssignToUsersWithOpenPermissions = assignToUsersWithOpenPermissions;
            this.AssignToUsersWithUsePermissions = assignToUsersWithUsePermissions;
        }

        /// <summary>
        /// Chains to the eight-argument constructor first, so the base ID and the standard flags
        /// are set before this body assigns custom flags 1 to 20. Every argument is a positional
        /// bool, so swapping two at a call site still compiles and silently grants the wrong
        /// permission.
        /// </summary>
        public AssignedToFolder(string assigmentID, 
            bool assignToUsersWithViewPermissions, 
            bool assignToUsersWithAdministratePermissions, 
            bool assignToUsersWithAddPermissions, 
            bool assignToUsersWithDeletePermissions, 
            bool assignToUsersWithEditPermissions, 
            bool assignToUsersWithOpenPermissions, 
            bool assignToUsersWithUsePermissions, 
            bool assignToUsersWithCustomPermission1, 
            bool assignToUsersWithCustomPermission2, 
            bool assignToUsersWithCustomPermission3, 
            bool assignToUsersWithCustomPermission4, 
            bool assignToUsersWithCustomPermission5, 
            bool assignToUsersWithCustomPermission6,
            bool assignToUsersWithCustomPermission7,
            bool assignToUsersWithCustomPermission8,
            bool assignToUsersWithCustomPermission9,
            bool assignToUsersWithCustomPermission10,
            bool assignToUsersWithCustomPermission11,
            bool assignToUsersWithCustomPermission12,
            bool assignToUsersWithCustomPermission13,
            bool assignToUsersWithCustomPermission14,
            bool assignToUsersWithCustomPermission15,
            bool assignToUsersWithCustomPermission16,
            bool assignToUsersWithCustomPermission17,
            bool assignToUsersWithCustomPermission18,
            bool assignToUsersWithCustomPermission19,
            bool assignToUsersWithCustomPermission20) : this(assigmentID, 
                assignToUsersWithViewPermissions, 
                assignToUsersWithAdministratePermissions, 
                assignToUsersWithAddPermissions, 
                assignToUsersWithDeletePermissions, 
                assignToUsersWithEditPermissions, 
                assignToUsersWithOpenPermissions, 
                assignToUsersWithUsePermissions)
        {
            // Parameter N lands on custom flag N. None of these assignments depends on another, so
            // their order here does not matter.
            this.AssignToUsersWithCustomPermission1 = assignToUsersWithCustomPermission1;
            this.AssignToUsersWithCustomPermission2 = assignToUsersWithCustomPermission2;
            this.AssignToUsersWithCustomPermission3 = assignToUsersWithCustomPermission3;
            this.AssignToUsersWithCustomPermission4 = assignToUsersWithCustomPermission4;
            this.AssignToUsersWithCustomPermission5 = assignToUsersWithCustomPermission5;
            this.AssignToUsersWithCustomPermission6 = assignToUsersWithCustomPermission6;
            this.AssignToUsersWithCustomPermission7 = assignToUsersWithCustomPermission7;
            this.AssignToUsersWithCustomPermission8 = assignToUsersWithCustomPermission8;
            this.AssignToUsersWithCustomPermission9 = assignToUsersWithCustomPermission9;
            this.AssignToUsersWithCustomPermission10 = assignToUsersWithCustomPermission10;
            this.AssignToUsersWithCustomPermission11 = assignToUsersWithCustomPermission11;
            this.AssignToUsersWithCustomPermission12 = assignToUsersWithCustomPermission12;
            this.AssignToUsersWithCustomPermission13 = assignToUsersWithCustomPermission13;
            this.AssignToUsersWithCustomPermission14 = assignToUsersWithCustomPermission14;
            this.AssignToUsersWithCustomPermission15 = assignToUsersWithCustomPermission15;
            this.AssignToUsersWithCustomPermission16 = assignToUsersWithCustomPermission16;
            this.AssignToUsersWithCustomPermission17 = assignToUsersWithCustomPermission17;
            this.AssignToUsersWithCustomPermission18 = assignToUsersWithCustomPermission18;
            this.AssignToUsersWithCustomPermission19 = assignToUsersWithCustomPermission19;
            this.AssignToUsersWithCustomPermission20 = assignToUsersWithCustomPermission20;
        }

        /// <summary>
        /// The flag properties below are plain pass-throughs, with no validation, side effect or
        /// notification in this class. ToString and GetRights read the flags through them.
        /// </summary>
        public bool AssignToUsersWithViewPermissions
        {
            get { return this.assignToUsersWithViewPermissions; }
            set { this.assignToUsersWithViewPermissions = value; }
        }

        public bool AssignToUsersWithAdministratePermissions
        {
            get { return this.assignToUsersWithAdministratePermissions; }
            set { this.assignToUsersWithAdministratePermissions = value; }
        }

        public bool AssignToUsersWithAddPermissions
        {
            get { return this.assignToUsersWithAddPermissions; }
            set { this.assignToUsersWithAddPermissions = value; }
        }

        public bool AssignToUsersWithDeletePermissions
        {
            get { return this.assignToUsersWithDeletePermissions; }
            set { this.assignToUsersWithDeletePermissions = value; }
        }
        
        public bool AssignToUsersWithEditPermissions
        {
            get { return this.assignToUsersWithEditPermissions; }
            set { this.assignToUsersWithEditPermissions = value; }
        }

        public bool AssignToUsersWithOpenPermissions
        {
            get { return this.assignToUsersWithOpenPermissions; }
            set { this.assignToUsersWithOpenPermissions = value; }
        }

        public bool AssignToUsersWithUsePermissions
        {
            get { return this.assignToUsersWithUsePermissions; }
            set { this.assignToUsersWithUsePermissions = value; }
        }

        /// <summary>
        /// Custom flag properties 1 to 20 follow the same pattern. No display text is stored for
        /// them; ToString looks it up each time it runs.
        /// </summary>
        public bool AssignToUsersWithCustomPermission1
        {
            get { return this.assignToUsersWithCustomPermission1; }
            set { this.assignToUsersWithCustomPermission1 = value; }
        }

        public bool AssignToUsersWithCustomPermission2
        {
            get { return this.assignToUsersWithCustomPermission2; }
            set { this.assignToUsersWithCustomPermission2 = value; }
        }

        public bool AssignToUsersWithCustomPermission3
        {
            get { return this.assignToUsersWithCustomPermission3; }
            set { this.assignToUsersWithCustomPermission3 = value; }
        }

        public bool AssignToUsersWithCustomPermission4
        {
            get { return this.assignToUsersWithCustomPermission4; }
            set { this.assignToUsersWithCustomPermission4 = value; }
        }

        public bool AssignToUsersWithCustomPermission5
        {
            get { return this.assignToUsersWithCustomPermission5; }
            set { this.assignToUsersWithCustomPermission5 = value; }
        }

        public bool AssignToUsersWithCustomPermission6
        {
            get { return this.assignToUsersWithCustomPermission6; }
            set { this.assignToUsersWithCustomPermission6 = value; }
        }

        public bool AssignToUsersWithCustomPermission7
        {
            get { return this.assignToUsersWithCustomPermission7; }
            set { this.assignToUsersWithCustomPermission7 = value; }
        }

        public bool AssignToUsersWithCustomPermission8
        {
            get { return this.assignToUsersWithCustomPermission8; }
            set { this.assignToUsersWithCustomPermission8 = value; }
        }

        public bool AssignToUsersWithCustomPermission9
        {
            get { return this.assignToUsersWithCustomPermission9; }
            set { this.assignToUsersWithCustomPermission9 = value; }
        }

        public bool AssignToUsersWithCustomPermission10
        {
            get { return this.assignToUsersWithCustomPermission10; }
            set { this.assignToUsersWithCustomPermission10 = value; }
        }
        public bool AssignToUsersWithCustomPermission11
        {
            get { return this.assignToUsersWithCustomPermission11; }
            set { this.assignToUsersWithCustomPermission11 = value; }
        }

        public bool AssignToUsersWithCustomPermission12
        {
            get { return this.assignToUsersWithCustomPermission12; }
            set { this.assignToUsersWithCustomPermission12 = value; }
        }
        public bool AssignToUsersWithCustomPermission13
        {
            get { return this.assignToUsersWithCustomPermission13; }
            set { this.assignToUsersWithCustomPermission13 = value; }
        }

        public bool AssignToUsersWithCustomPermission14
        {
            get { return this.assignToUsersWithCustomPermission14; }
            set { this.assignToUsersWithCustomPermission14 = value; }
        }
        public bool AssignToUsersWithCustomPermission15
        {
            get { return this.assignToUsersWithCustomPermission15; }
            set { this.assignToUsersWithCustomPermission15 = value; }
        }
        public bool AssignToUsersWithCustomPermission16
        {
            get { return this.assignToUsersWithCustomPermission16; }
            set { this.assignToUsersWithCustomPermission16 = value; }
        }
        public bool AssignToUsersWithCustomPermission17
        {
            get { return this.assignToUsersWithCustomPermission17; }
            set { this.assignToUsersWithCustomPermission17 = value; }
        }

        public bool AssignToUsersWithCustomPermission18
        {
            get { return this.assignToUsersWithCustomPermission18; }
            set { this.assignToUsersWithCustomPermission18 = value; }
        }
        public bool AssignToUsersWithCustomPermission19
        {
            get { return this.assignToUsersWithCustomPermission19; }
            set { this.assignToUsersWithCustomPermission19 = value; }
        }
        public bool AssignToUsersWithCustomPermission20
        {
            get { return this.assignToUsersWithCustomPermission20; }
            set { this.assignToUsersWithCustomPermission20 = value; }
        }

        /// <summary>
        /// Builds a one-line summary of the set flags: the standard ones first in declaration
        /// order, then custom 1 to 20. Standard names are the FolderPermission value's ToString
        /// text. Custom names come from CustomPermissionsSetting.GetSettingByPropertyName, keyed by
        /// the matching FolderPermission name, so their text depends on that lookup at call time.
        /// </summary>
        public override string ToString()
        {
            List<string> permsList = new List<string>();
            // The order of these checks sets the order of names in the output, and it matches the
            // order GetRights uses for its array.
            if (AssignToUsersWithViewPermissions)
                permsList.Add(FolderPermission.CanView.ToString());
            if (AssignToUsersWithAdministratePermissions)
                permsList.Add(FolderPermission.CanAdministrate.ToString());
            if (AssignToUsersWithAddPermissions)
                permsList.Add(FolderPermission.CanAdd.ToString());
            if (AssignToUsersWithDeletePermissions)
                permsList.Add(FolderPermission.CanDelete.ToString());
            if (AssignToUsersWithEditPermissions)
                permsList.Add(FolderPermission.CanEdit.ToString());
            if (AssignToUsersWithOpenPermissions)
                permsList.Add(FolderPermission.CanOpen.ToString());
            if (AssignToUsersWithUsePermissions)
                permsList.Add(FolderPermission.CanUse.ToString());

            // Each custom check passes the name of FolderPermission.CustomPermissionN and null to
            // the setting lookup. It then adds whatever string that lookup returns, not the
            // FolderPermission name itself.
            if (AssignToUsersWithCustomPermission1)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission1.ToString(), null));
            if (AssignToUsersWithCustomPermission2)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission2.ToString(), null));
            if (AssignToUsersWithCustomPermission3)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission3.ToString(), null));
            if (AssignToUsersWithCustomPermission4)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission4.ToString(), null));
            if (AssignToUsersWithCustomPermission5)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission5.ToString(), null));
            if (AssignToUsersWithCustomPermission6)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission6.ToString(), null));
            if (AssignToUsersWithCustomPermission7)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission7.ToString(), null));
            if (AssignToUsersWithCustomPermission8)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission8.ToString(), null));
            if (AssignToUsersWithCustomPermission9)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission9.ToString(), null));
            if (AssignToUsersWithCustomPermission10)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission10.ToString(), null));
            if (AssignToUsersWithCustomPermission11)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission11.ToString(), null));
            if (AssignToUsersWithCustomPermission12)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission12.ToString(), null));
            if (AssignToUsersWithCustomPermission13)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission13.ToString(), null));
            if (AssignToUsersWithCustomPermission14)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission14.ToString(), null));
            if (AssignToUsersWithCustomPermission15)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission15.ToString(), null));
            if (AssignToUsersWithCustomPermission16)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission16.ToString(), null));
            if (AssignToUsersWithCustomPermission17)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission17.ToString(), null));
            if (AssignToUsersWithCustomPermission18)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission18.ToString(), null));
            if (AssignToUsersWithCustomPermission19)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission19.ToString(), null));
            if (AssignToUsersWithCustomPermission20)
                permsList.Add(CustomPermissionsSetting.GetSettingByPropertyName(FolderPermission.CustomPermission20.ToString(), null));

            // Joins the entries with a comma and space after the fixed prefix. Worked case: with
            // only view and edit set, the list holds two entries and the result is the prefix, the
            // CanView text, ", ", then the CanEdit text. With no flag set the list is empty, and
            // the result is the prefix alone, ending in the colon and space.
            return $"Folder Permissions: {String.Join(", ", permsList.ToArray())}";
        }

        /// <summary>
        /// Runs after this record is deleted. It calls the base hook, reloads the owning Assignment
        /// and asks AssignmentService to rebuild cross-references for that Assignment's folder.
        /// </summary>
        public override void AfterDelete()
        {
            // The base hook runs before the fetch and rebuild, here and in AfterSave alike.
            base.AfterDelete();
            ORM<Assignment> orm = new ORM<Assignment>();
            // Loads the parent through a new ORM<Assignment>, using the AssignmentID inherited
            // from AssignedTo. AfterSave passes the same two false arguments.
            Assignment assignment = orm.Fetch(AssignmentID, false, false);
            // If no Assignment matches the ID, or it has no EntityFolderID, the rebuild is skipped
            // without any error, and the folder's cross-references are left as they were.
            if(assignment != null && assignment.EntityFolderID != null)
                AssignmentService.RebuildCrossReferencesForFolder(assignment.EntityFolderID);
        }

        /// <summary>
        /// Mirrors AfterDelete: after the base hook, the owning Assignment's folder has its
        /// cross-references rebuilt. Each save of these flags is therefore followed by a rebuild
        /// whenever the Assignment and its EntityFolderID are found.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            ORM<Assignment> orm = new ORM<Assignment>();
            Assignment assignment = orm.Fetch(AssignmentID, false, false);
            // Same guard as in AfterDelete: a missing Assignment or a null folder ID means no
            // rebuild.
            if (assignment != null && assignment.EntityFolderID != null)
                AssignmentService.RebuildCrossReferencesForFolder(assignment.EntityFolderID);
        }

        /// <summary>
        /// Returns the set flags as AssignmentFolderRights values, in the same order as ToString:
        /// View, Administrate, Add, Delete, Edit, Open, Use, then CustomPermission1 to 20. The
        /// result has at most 27 entries and no duplicates. It is an empty array, not null, when no
        /// flag is set; for example, with view and use set it is [View, Use].
        /// </summary>
        public AssignmentFolderRights[] GetRights()
        {
            List<AssignmentFolderRights> rightsList = new List<AssignmentFolderRights>();

            if (AssignToUsersWithViewPermissions)
                rightsList.Add(AssignmentFolderRights.View);
            if (AssignToUsersWithAdministratePermissions)
                rightsList.Add(AssignmentFolderRights.Administrate);
            if (AssignToUsersWithAddPermissions)
                rightsList.Add(AssignmentFolderRights.Add);
            if (AssignToUsersWithDeletePermissions)
                rightsList.Add(AssignmentFolderRights.Delete);
            if (AssignToUsersWithEditPermissions)
                rightsList.Add(AssignmentFolderRights.Edit);
            if (AssignToUsersWithOpenPermissions)
                rightsList.Add(AssignmentFolderRights.Open);
            if (AssignToUsersWithUsePermissions)
                rightsList.Add(AssignmentFolderRights.Use);

            // Unlike ToString, custom flags here map straight to enum values, with no setting
            // lookup.
            if (AssignToUsersWithCustomPermission1)
                rightsList.Add(AssignmentFolderRights.CustomPermission1);
            if (AssignToUsersWithCustomPermission2)
                rightsList.Add(AssignmentFolderRights.CustomPermission2);
            if (AssignToUsersWithCustomPermission3)
                rightsList.Add(AssignmentFolderRights.CustomPermission3);
            if (AssignToUsersWithCustomPermission4)
                rightsList.Add(AssignmentFolderRights.CustomPermission4);
            if (AssignToUsersWithCustomPermission5)
                rightsList.Add(AssignmentFolderRights.CustomPermission5);
            if (AssignToUsersWithCustomPermission6)
                rightsList.Add(AssignmentFolderRights.CustomPermission6);
            if (AssignToUsersWithCustomPermission7)
                rightsList.Add(AssignmentFolderRights.CustomPermission7);
            if (AssignToUsersWithCustomPermission8)
                rightsList.Add(AssignmentFolderRights.CustomPermission8);
            if (AssignToUsersWithCustomPermission9)
                rightsList.Add(AssignmentFolderRights.CustomPermission9);
            if (AssignToUsersWithCustomPermission10)
                rightsList.Add(AssignmentFolderRights.CustomPermission10);
            if (AssignToUsersWithCustomPermission11)
                rightsList.Add(AssignmentFolderRights.CustomPermission11);
            if (AssignToUsersWithCustomPermission12)
                rightsList.Add(AssignmentFolderRights.CustomPermission12);
            if (AssignToUsersWithCustomPermission13)
                rightsList.Add(AssignmentFolderRights.CustomPermission13);
            if (AssignToUsersWithCustomPermission14)
                rightsList.Add(AssignmentFolderRights.CustomPermission14);
            if (AssignToUsersWithCustomPermission15)
                rightsList.Add(AssignmentFolderRights.CustomPermission15);
            if (AssignToUsersWithCustomPermission16)
                rightsList.Add(AssignmentFolderRights.CustomPermission16);
            if (AssignToUsersWithCustomPermission17)
                rightsList.Add(AssignmentFolderRights.CustomPermission17);
            if (AssignToUsersWithCustomPermission18)
                rightsList.Add(AssignmentFolderRights.CustomPermission18);
            if (AssignToUsersWithCustomPermission19)
                rightsList.Add(AssignmentFolderRights.CustomPermission19);
            if (AssignToUsersWithCustomPermission20)
                rightsList.Add(AssignmentFolderRights.CustomPermission20);

            // ToArray builds a new array on each call, so callers can change it without touching
            // the entity's flags.
            return rightsList.ToArray();
        }
    }
}
