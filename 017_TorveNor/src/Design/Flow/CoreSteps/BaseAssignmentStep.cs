using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    public abstract partial class BaseAssignmentStep : BaseFlowAwareStep, IAsyncStep, INotRuleStep
    {
        #region AssignToUsersWithCustomPermission13

        /// <summary>
        /// Hidden from the property grid and set through UpdateFolderRights. It only takes effect
        /// when CustomPermission13Present is true. The same pattern repeats for permissions 14 to
        /// 20 below.
        /// </summary>
        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission13
        {
            get
            {
                return customPermission13;
            }
            set
            {
                // The notification fires on every set, even when the value does not change.
                customPermission13 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission13");
            }
        }

        /// <summary>
        /// Whether the setting behind custom permission 13 exists. This is looked up on each read
        /// and not cached. GetAssignToFolderRights and GetAllPresentedFolderRights use it to skip
        /// this permission when it is absent.
        /// </summary>
        [PropertyHidden]
        public bool CustomPermission13Present { get { return this.GetSettingPresentByProperty("CustomPermission13"); } }

        #endregion

        #region AssignToUsersWithCustomPermission14

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission14
        {
            get
            {
                return customPermission14;
            }
            set
            {
                customPermission14 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission14");
            }
        }

        [PropertyHidden]
        public bool CustomPermission14Present { get { return this.GetSettingPresentByProperty("CustomPermission14"); } }

        #endregion

        #region AssignToUsersWithCustomPermission15

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission15
        {
            get
            {
                return customPermission15;
            }
            set
            {
                customPermission15 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission15");
            }
        }

        [PropertyHidden]
        public bool CustomPermission15Present { get { return this.GetSettingPresentByProperty("CustomPermission15"); } }

        #endregion

        #region AssignToUsersWithCustomPermission16

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission16
        {
            get
            {
                return customPermission16;
            }
            set
            {
                customPermission16 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission16");
            }
        }

        [PropertyHidden]
        public bool CustomPermission16Present { get { return this.GetSettingPresentByProperty("CustomPermission16"); } }

        #endregion

        #region AssignToUsersWithCustomPermission17

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission17
        {
            get
            {
                return customPermission17;
            }
            set
            {
                customPermission17 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission17");
            }
        }

        [PropertyHidden]
        public bool CustomPermission17Present { get { return this.GetSettingPresentByProperty("CustomPermission17"); } }

        #endregion

        #region AssignToUsersWithCustomPermission18

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission18
        {
            get
            {
                return customPermission18;
            }
            set
            {
                customPermission18 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission18");
            }
        }

        [PropertyHidden]
        public bool CustomPermission18Present { get { return this.GetSettingPresentByProperty("CustomPermission18"); } }

        #endregion

        #region AssignToUsersWithCustomPermission19

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission19
        {
            get
            {
                return customPermission19;
            }
            set
            {
                customPermission19 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission19");
            }
        }

        [PropertyHidden]
        public bool CustomPermission19Present { get { return this.GetSettingPresentByProperty("CustomPermission19"); } }

        #endregion

        #region AssignToUsersWithCustomPermission20

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission20
        {
            get
            {
                return customPermission20;
            }
            set
            {
                customPermission20 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission20");
            }
        }

        [PropertyHidden]
        public bool CustomPermission20Present { get { return this.GetSettingPresentByProperty("CustomPermission20"); } }
        #endregion

        #region AssignmentFolderResolver

        /// <summary>
        /// Rewrites every permission flag from the given list: a right that is absent turns its
        /// flag off, so this replaces the current selection rather than merging into it. Null is
        /// treated as an empty list, which clears all twenty-seven flags. Duplicates in the list
        /// have no extra effect. Each assignment raises its own property-changed notification, one
        /// per flag, even when the value is unchanged.
        /// </summary>
        private void UpdateFolderRights(AssignmentFolderRights[] folderRights)
        {
            folderRights = folderRights ?? new AssignmentFolderRights[0];
            this.AssignToUsersWithViewPermissions = folderRights.Contains(AssignmentFolderRights.View);
            this.AssignToUsersWithAdministratePermissions = folderRights.Contains(AssignmentFolderRights.Administrate);
            this.AssignToUsersWithAddPermissions = folderRights.Contains(AssignmentFolderRights.Add);
            this.AssignToUsersWithDeletePermissions = folderRights.Contains(AssignmentFolderRights.Delete);
            this.AssignToUsersWithEditPermissions = folderRights.Contains(AssignmentFolderRights.Edit);
            this.AssignToUsersWithOpenPermissions = folderRights.Contains(AssignmentFolderRights.Open);
            this.AssignToUsersWithUsePermissions = folderRights.Contains(AssignmentFolderRights.Use);
            // Custom flags are set here whether or not their setting is present. Presence is only
            // applied when reading back through GetAssignToFolderRights, so a stored true for a
            // missing custom permission stays in the flag.
            this.AssignToUsersWithCustomPermission1 = folderRights.Contains(AssignmentFolderRights.CustomPermission1);
            this.AssignToUsersWithCustomPermission2 = folderRights.Contains(AssignmentFolderRights.CustomPermission2);
            this.AssignToUsersWithCustomPermission3 = folderRights.Contains(AssignmentFolderRights.CustomPermission3);
            this.AssignToUsersWithCustomPermission4 = folderRights.Contains(AssignmentFolderRights.CustomPermission4);
            this.AssignToUsersWithCustomPermission5 = folderRights.Contains(AssignmentFolderRights.CustomPermission5);
            this.AssignToUsersWithCustomPermission6 = folderRights.Contains(AssignmentFolderRights.CustomPermission6);
            this.AssignToUsersWithCustomPermission7 = folderRights.Contains(AssignmentFolderRights.CustomPermission7);
            this.AssignToUsersWithCustomPermission8 = folderRights.Contains(AssignmentFolderRights.CustomPermission8);
            this.AssignToUsersWithCustomPermission9 = folderRights.Contains(AssignmentFolderRights.CustomPermission9);
            this.AssignToUsersWithCustomPermission10 = folderRights.Contains(AssignmentFolderRights.CustomPermission10);
            this.AssignToUsersWithCustomPermission11 = folderRights.Contains(AssignmentFolderRights.CustomPermission11);
            this.AssignToUsersWithCustomPermission12 = folderRights.Contains(AssignmentFolderRights.CustomPermission12);
            this.AssignToUsersWithCustomPermission13 = folderRights.Contains(AssignmentFolderRights.CustomPermission13);
            this.AssignToUsersWithCustomPermission14 = folderRights.Contains(AssignmentFolderRights.CustomPermission14);
            this.AssignToUsersWithCustomPermission15 = folderRights.Contains(AssignmentFolderRights.CustomPermission15);
            this.AssignToUsersWithCustomPermission16 = folderRights.Contains(AssignmentFolderRights.CustomPermission16);
            this.AssignToUsersWithCustomPermission17 = folderRights.Contains(AssignmentFolderRights.CustomPermission17);
            this.AssignToUsersWithCustomPermission18 = folderRights.Contains(AssignmentFolderRights.CustomPermission18);
            this.AssignToUsersWithCustomPermission19 = folderRights.Contains(AssignmentFolderRights.CustomPermission19);
            this.AssignToUsersWithCustomPermission20 = folderRights.Contains(AssignmentFolderRights.CustomPermission20);
        }

        /// <summary>
        /// Builds the rights that decide who receives the assignment. The seven built-in rights
        /// count whenever their flag is set, but a custom right counts only when its setting is
        /// present. Example: with View and CustomPermission3 set, but CustomPermission3 not
        /// present, the result is just [View]. With no flags set the result is an empty array, not
        /// null.
        /// </summary>
        public AssignmentFolderRights[] GetAssignToFolderRights()
        {
            List<AssignmentFolderRights> folderRightsEnumList = new List<AssignmentFolderRights>();

            if (this.AssignToUsersWithViewPermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.View);

            if (this.AssignToUsersWithAdministratePermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.Administrate);

            if (this.AssignToUsersWithAddPermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.Add);

            if (this.AssignToUsersWithDeletePermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.Delete);

            if (this.AssignToUsersWithEditPermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.Edit);

            if (this.AssignToUsersWithOpenPermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.Open);

            if (this.AssignToUsersWithUsePermissions)
                folderRightsEnumList.Add(AssignmentFolderRights.Use);

            // The presence check comes first, so a flag left true for a custom permission that is
            // no longer present is never sent on. Dropping this check would hand out an assignment
            // on a permission that is not offered.
            if (this.CustomPermission1Present && this.AssignToUsersWithCustomPermission1)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission1);

            if (this.CustomPermission2Present && this.AssignToUsersWithCustomPermission2)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission2);

            if (this.CustomPermission3Present && this.AssignToUsersWithCustomPermission3)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission3);

            if (this.CustomPermission4Present && this.AssignToUsersWithCustomPermission4)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission4);

            if (this.CustomPermission5Present && this.AssignToUsersWithCustomPermission5)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission5);

            if (this.CustomPermission6Present && this.AssignToUsersWithCustomPermission6)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission6);

            if (this.CustomPermission7Present && this.AssignToUsersWithCustomPermission7)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission7);

            if (this.CustomPermission8Present && this.AssignToUsersWithCustomPermission8)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission8);

            if (this.CustomPermission9Present && this.AssignToUsersWithCustomPermission9)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission9);

            if (this.CustomPermission10Present && this.AssignToUsersWithCustomPermission10)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission10);

            if (this.CustomPermission11Present && this.AssignToUsersWithCustomPermission11)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission11);

            if (this.CustomPermission12Present && this.AssignToUsersWithCustomPermission12)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission12);

            if (this.CustomPermission13Present && this.AssignToUsersWithCustomPermission13)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission13);

            if (this.CustomPermission14Present && this.AssignToUsersWithCustomPermission14)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission14);

            if (this.CustomPermission15Present && this.AssignToUsersWithCustomPermission15)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission15);

            if (this.CustomPermission16Present && this.AssignToUsersWithCustomPermission16)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission16);

            if (this.CustomPermission17Present && this.AssignToUsersWithCustomPermission17)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission17);

            if (this.CustomPermission18Present && this.AssignToUsersWithCustomPermission18)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission18);

            if (this.CustomPermission19Present && this.AssignToUsersWithCustomPermission19)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission19);

            if (this.CustomPermission20Present && this.AssignToUsersWithCustomPermission20)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission20);

            // The order follows the checks above: View, Administrate, Add, Delete, Edit, Open,
            // Use, then custom 1 to 20. This differs from the order in
            // GetAllPresentedFolderRights, so compare the two as sets, not by position.
            return folderRightsEnumList.ToArray();
        }

        /// <summary>
        /// Lists every right offered for selection: always the seven built-in ones, plus each
        /// custom permission whose setting is present. With no custom permission present the result
        /// has seven entries, and with all present it has twenty-seven. The result does not depend
        /// on which flags are selected.
        /// </summary>
        public AssignmentFolderRights[] GetAllPresentedFolderRights()
        {
            // Note that Add comes before Administrate and View here, while GetAssignToFolderRights
            // starts with View.
            List<AssignmentFolderRights> folderRightsEnumList = new List<AssignmentFolderRights>()
            {
                AssignmentFolderRights.Add,
                AssignmentFolderRights.Administrate,
                AssignmentFolderRights.View,
                AssignmentFolderRights.Delete,
                AssignmentFolderRights.Edit,
                AssignmentFolderRights.Open,
                AssignmentFolderRights.Use,
            };

            if (this.CustomPermission1Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission1);

            if (this.CustomPermission2Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission2);

            if (this.CustomPermission3Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission3);

            if (this.CustomPermission4Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission4);

            if (this.CustomPermission5Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission5);

            if (this.CustomPermission6Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission6);

            if (this.CustomPermission7Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission7);

            if (this.CustomPermission8Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission8);

            if (this.CustomPermission9Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission9);

            if (this.CustomPermission10Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission10);

            if (this.CustomPermission11Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission11);

            if (this.CustomPermission12Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission12);

            if (this.CustomPermission13Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission13);

            if (this.CustomPermission14Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission14);

            if (this.CustomPermission15Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission15);

            if (this.CustomPermission16Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission16);

            if (this.CustomPermission17Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission17);

            if (this.CustomPermission18Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission18);

            if (this.CustomPermission19Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission19);

            if (this.CustomPermission20Present)
                folderRightsEnumList.Add(AssignmentFolderRights.CustomPermission20);

            return folderRightsEnumList.ToArray();
        }

        #endregion

        /// <summary>
        /// Shown only while ReuseAssignment differs from No. The getter reads the field directly,
        /// so a value set while reuse is No survives until reuse is turned back on.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Assignment Reuse" }, "Rerun Startup Flow", 1)]
        [PropertyHiddenByValue("ReuseAssignment", FormAssignmentReuse.No, true)]
        public bool RerunStartupFlow
        {
            get
            {
                return this.rerunStartupFlow;
            }
            set
            {
                this.rerunStartupFlow = value;
                this.OnPropertyChanged("RerunStartupFlow");
            }
        }

        /// <summary>
        /// Hidden the same way as RerunStartupFlow when ReuseAssignment is No. The stored value is
        /// not cleared when it is hidden, so callers that act on it should also check
        /// ReuseAssignment.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Assignment Reuse" }, "Resend Email", 1)]
        [PropertyHiddenByValue("ReuseAssignment", FormAssignmentReuse.No, true)]
        public bool ResendEmail
        {
            get
            {
                return this.resendEmail;
            }
            set
            {
                this.resendEmail = value;
                this.OnPropertyChanged("ResendEmail");
            }
        }

        /// <summary>
        /// Order 0 places this first in the Assignment Reuse group, ahead of the two order-1
        /// options that depend on it.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Assignment Reuse" }, "Reuse Assignment", 0)]
        [PropertyHiddenByValue("ShowAssignments", true, false)]
        public FormAssignmentReuse ReuseAssignment
        {
            get
            {
                // While ShowAssignments is false this reports No whatever was stored, and the
                // stored choice reappears once ShowAssignments is true again. Because the two
                // options above key off this property, they are hidden too.
                if (!this.ShowAssignments)
                    return FormAssignmentReuse.No;

                return this.reuseAssignment;
            }
            set
            {
                // The raw value is stored even when ShowAssignments is false, so setting a value
                // and reading it back can give No.
                this.reuseAssignment = value;
                this.OnPropertyChanged("ReuseAssignment");
            }
        }
    }
}
