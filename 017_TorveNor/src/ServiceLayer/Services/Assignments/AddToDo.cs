/*
 * Collects what the Add To Do action needs: the target folder, a required name, an optional
 * description, and the assignee. The assignee is given as an AssigneTo choice plus an account id,
 * a group, a role, or a set of folder-right flags. Group and role dropdowns are filled from the
 * hidden AllGroupIds and AllRoleTypeIds, which read the entity caches each time they are read. The
 * PropertyClassification order numbers run from 0 to 32 across all three categories, so a new
 * field has to take a free number or shift those after it.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// The form of the Add To Do action of a folder: a to do named Name, given to an account, a
    /// group, a role, or the holders of the ticked folder rights (AssigneTo says which).
    /// </summary>
    [ValidationRules]
    public class AddToDo
    {
        /// <summary>
        /// Leaves InFolderId null, so whoever builds the form this way must set it before use.
        /// </summary>
        public AddToDo()
        {
        }

        /// <summary>
        /// The usual way in: the action passes the folder it was started from.
        /// </summary>
        public AddToDo(string inFolderId)
        {
            this.InFolderId = inFolderId;
        }

        /// <summary>
        /// The folder the to do is added to.
        /// </summary>
        [PropertyHidden]
        public string InFolderId { get; set; }

        /// <summary>
        /// The plain backing fields carry no logic; the attributes on the properties decide how
        /// each is edited and validated.
        /// </summary>
        private string name;

        /// <summary>
        /// EmptyStringRule rejects an empty name; no other field here has a rule.
        /// </summary>
        [EmptyStringRule]
        [PropertyClassification(0, "Name", "To Do")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string description;

        [PropertyClassification(1, "Description", "To Do")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Stored as given; nothing in this class checks that the field matching this choice is
        /// filled.
        /// </summary>
        private AssigneTo assigneTo;

        [PropertyClassification(2, "Assign To", "To Do")]
        public AssigneTo AssigneTo
        {
            get { return assigneTo; }
            set { assigneTo = value; }
        }

        private string account;

        /// <summary>
        /// Free text, not a dropdown, so an account id that does not exist is not caught here.
        /// </summary>
        [PropertyClassification(3, "Account Id", "Assign To")]
        public string Account
        {
            get { return account; }
            set { account = value; }
        }

        private string group;

        /// <summary>
        /// Bound to AllGroupIds by a string literal, so renaming that property would silently empty
        /// this dropdown.
        /// </summary>
        [SelectStringEditor("AllGroupIds", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(4, "Group", "Assign To")]
        public string Group
        {
            get { return group; }
            set { group = value; }
        }

        private string role;

        /// <summary>
        /// Bound to AllRoleTypeIds by a string literal in the same way as Group.
        /// </summary>
        [SelectStringEditor("AllRoleTypeIds", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(5, "Role", "Assign To")]
        public string Role
        {
            get { return role; }
            set { role = value; }
        }

        /// <summary>
        /// All folder-right flags default to false, so a fresh form ticks none of them.
        /// </summary>
        private bool canUse;

        /// <summary>
        /// The seven standard rights take orders 6 to 12 in the "Folder Rights" category, after the
        /// assignee fields.
        /// </summary>
        [PropertyClassification(6, "Can Use", "Folder Rights")]
        public bool CanUse
        {
            get { return canUse; }
            set { canUse = value; }
        }

        private bool canOpen;

        [PropertyClassification(7, "Can Open", "Folder Rights")]
        public bool CanOpen
        {
            get { return canOpen; }
            set { canOpen = value; }
        }

        private bool canView;

        [PropertyClassification(8, "Can View", "Folder Rights")]
        public bool CanView
        {
            get { return canView; }
            set { canView = value; }
        }

        private bool canEdit;

        [PropertyClassification(9, "Can Edit", "Folder Rights")]
        public bool CanEdit
        {
            get { return canEdit; }
            set { canEdit = value; }
        }

        private bool canAdd;

        [PropertyClassification(10, "Can Add", "Folder Rights")]
        public bool CanAdd
        {
            get { return canAdd; }
            set { canAdd = value; }
        }

        private bool canDelete;

        [PropertyClassification(11, "Can Delete", "Folder Rights")]
        public bool CanDelete
        {
            get { return canDelete; }
            set { canDelete = value; }
        }

        private bool canAdmin;

        /// <summary>
        /// Labelled "Can Administrate" though the property is CanAdmin; the label is what the
        /// editor shows.
        /// </summary>
        [PropertyClassification(12, "Can Administrate", "Folder Rights")]
        public bool CanAdmin
        {
            get { return canAdmin; }
            set { canAdmin = value; }
        }

        /// <summary>
        /// Custom permission n sits at order n + 12: for example 1 at 13, and 20 at 32, the last
        /// field of the form.
        /// </summary>
        private bool assignToUsersWithCustomPermission1;

        [PropertyClassification(13, "Custom Permission 1", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission1
        {
            get { return assignToUsersWithCustomPermission1; }
            set { assignToUsersWithCustomPermission1 = value; }
        }

        private bool assignToUsersWithCustomPermission2;

        [PropertyClassification(14, "Custom Permission 2", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission2
        {
            get { return assignToUsersWithCustomPermission2; }
            set { assignToUsersWithCustomPermission2 = value; }
        }

        private bool assignToUsersWithCustomPermission3;

        [PropertyClassification(15, "Custom Permission 3", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission3
        {
            get { return assignToUsersWithCustomPermission3; }
            set { assignToUsersWithCustomPermission3 = value; }
        }

        private bool assignToUsersWithCustomPermission4;

        [PropertyClassification(16, "Custom Permission 4", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission4
        {
            get { return assignToUsersWithCustomPermission4; }
            set { assignToUsersWithCustomPermission4 = value; }
        }

        private bool assignToUsersWithCustomPermission5;

        [PropertyClassification(17, "Custom Permission 5", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission5
        {
            get { return assignToUsersWithCustomPermission5; }
            set { assignToUsersWithCustomPermission5 = value; }
        }

        private bool assignToUsersWithCustomPermission6;

        /// <summary>
        /// Order 18 = 6 + 12, keeping the rule that the label number plus twelve gives the order.
        /// </summary>
        [PropertyClassification(18, "Custom Permission 6", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission6
        {
            get { return assignToUsersWithCustomPermission6; }
            set { assignToUsersWithCustomPermission6 = value; }
        }

        private bool assignToUsersWithCustomPermission7;

        [PropertyClassification(19, "Custom Permission 7", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission7
        {
            get { return assignToUsersWithCustomPermission7; }
            set { assignToUsersWithCustomPermission7 = value; }
        }

        private bool assignToUsersWithCustomPermission8;

        [PropertyClassification(20, "Custom Permission 8", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission8
        {
            get { return assignToUsersWithCustomPermission8; }
            set { assignToUsersWithCustomPermission8 = value; }
        }

        private bool assignToUsersWithCustomPermission9;

        [PropertyClassification(21, "Custom Permission 9", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission9
        {
            get { return assignToUsersWithCustomPermission9; }
            set { assignToUsersWithCustomPermission9 = value; }
        }

        private bool assignToUsersWithCustomPermission10;

        [PropertyClassification(22, "Custom Permission 10", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission10
        {
            get { return assignToUsersWithCustomPermission10; }
            set { assignToUsersWithCustomPermission10 = value; }
        }

        private bool assignToUsersWithCustomPermission11;

        [PropertyClassification(23, "Custom Permission 11", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission11
        {
            get { return assignToUsersWithCustomPermission11; }
            set { assignToUsersWithCustomPermission11 = value; }
        }

        private bool assignToUsersWithCustomPermission12;

        /// <summary>
        /// Order 24 = 12 + 12.
        /// </summary>
        [PropertyClassification(24, "Custom Permission 12", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission12
        {
            get { return assignToUsersWithCustomPermission12; }
            set { assignToUsersWithCustomPermission12 = value; }
        }

        private bool assignToUsersWithCustomPermission13;

        [PropertyClassification(25, "Custom Permission 13", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission13
        {
            get { return assignToUsersWithCustomPermission13; }
            set { assignToUsersWithCustomPermission13 = value; }
        }

        private bool assignToUsersWithCustomPermission14;

        [PropertyClassification(26, "Custom Permission 14", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission14
        {
            get { return assignToUsersWithCustomPermission14; }
            set { assignToUsersWithCustomPermission14 = value; }
        }

        private bool assignToUsersWithCustomPermission15;

        [PropertyClassification(27, "Custom Permission 15", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission15
        {
            get { return assignToUsersWithCustomPermission15; }
            set { assignToUsersWithCustomPermission15 = value; }
        }

        private bool assignToUsersWithCustomPermission16;

        [PropertyClassification(28, "Custom Permission 16", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission16
        {
            get { return assignToUsersWithCustomPermission16; }
            set { assignToUsersWithCustomPermission16 = value; }
        }

        private bool assignToUsersWithCustomPermission17;

        [PropertyClassification(29, "Custom Permission 17", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission17
        {
            get { return assignToUsersWithCustomPermission17; }
            set { assignToUsersWithCustomPermission17 = value; }
        }

        private bool assignToUsersWithCustomPermission18;

        [PropertyClassification(30, "Custom Permission 18", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission18
        {
            get { return assignToUsersWithCustomPermission18; }
            set { assignToUsersWithCustomPermission18 = value; }
        }

        private bool assignToUsersWithCustomPermission19;

        [PropertyClassification(31, "Custom Permission 19", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission19
        {
            get { return assignToUsersWithCustomPermission19; }
            set { assignToUsersWithCustomPermission19 = value; }
        }

        private bool assignToUsersWithCustomPermission20;

        /// <summary>
        /// The last ordered field; anything added after it should take 33 or higher.
        /// </summary>
        [PropertyClassification(32, "Custom Permission 20", "Folder Rights")]
        public bool AssignToUsersWithCustomPermission20
        {
            get { return assignToUsersWithCustomPermission20; }
            set { assignToUsersWithCustomPermission20 = value; }
        }

        /// <summary>
        /// Hidden so it is not shown as a field; it is read again from the group cache on every
        /// access, so new groups appear without rebuilding the form.
        /// </summary>
        [PropertyHidden]
        public string[] AllGroupIds
        {
            get { return EntityCache<Group>.GetCache().AllEntities.Select(g => g.GroupId).ToArray(); }
        }

        [PropertyHidden]
        public string[] AllRoleTypeIds
        {
            // Lists every role type id in the cache, read fresh on each access.
            get { return EntityCache<AssignmentRoleType>.GetCache().AllEntities.Select(r => r.AssignmentRoleTypeId).ToArray(); }
        }
    }
}
