/*
 * Base for flow steps that show a form, either straight in the current session or through a saved
 * assignment that reopens it later. Designer settings live in fields that Read and Save hand as a
 * whole to WritableHelper. They are exposed as properties whose setters raise change notices,
 * often for InputData or OutcomeScenarios as well. At run time Start asks the subclass for its
 * form instruction. When the assignment type makes assignments, Start first calls
 * CreateAssignment, records the assignment id on the running step and may email the assignees,
 * then pushes the instruction only if form handling asks for it. Other members map folder rights,
 * make restore points, look after private flows and find earlier form steps.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Interface;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    public abstract partial class BaseAssignmentStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer, INotRuleStep
    {
        #region Assignment Folder Rights Fields

        /// <summary>
        /// Folder rights the step grants to the accounts it assigns to. Each flag is read and
        /// written through its property. GetAssignToFolderRights turns the set of flags into
        /// AssignmentFolderRights values, and UpdateFolderRights goes the other way.
        /// </summary>
        [WritableValue]
        private bool assignToUsersWithViewPermissions;

        [WritableValue]
        private bool assignToUsersWithAdministratePermissions;

        [WritableValue]
        private bool assignToUsersWithAddPermissions;

        [WritableValue]
        private bool assignToUsersWithDeletePermissions;

        [WritableValue]
        private bool assignToUsersWithEditPermissions;

        [WritableValue]
        private bool assignToUsersWithOpenPermissions;

        [WritableValue]
        private bool assignToUsersWithUsePermissions;

        /// <summary>
        /// Twenty custom rights. A flag may stay true while its CustomPermissionNPresent check
        /// reads false; the stored value is kept and GetAssignToFolderRights leaves that right out,
        /// so when the setting comes back the earlier choice is still there.
        /// </summary>
        [WritableValue]
        private bool customPermission1;

        [WritableValue]
        private bool customPermission2;

        [WritableValue]
        private bool customPermission3;

        [WritableValue]
        private bool customPermission4;

        [WritableValue]
        private bool customPermission5;

        [WritableValue]
        private bool customPermission6;

        [WritableValue]
        private bool customPermission7;

        [WritableValue]
        private bool customPermission8;

        [WritableValue]
        private bool customPermission9;

        [WritableValue]
        private bool customPermission10;

        [WritableValue]
        private bool customPermission11;

        [WritableValue]
        private bool customPermission12;

        [WritableValue]
        private bool customPermission13;

        [WritableValue]
        private bool customPermission14;

        [WritableValue]
        private bool customPermission15;

        [WritableValue]
        private bool customPermission16;

        [WritableValue]
        private bool customPermission17;

        [WritableValue]
        private bool customPermission18;

        [WritableValue]
        private bool customPermission19;

        [WritableValue]
        private bool customPermission20;

        #endregion

        #region AssignToUsersWithViewPermissions

        /// <summary>
        /// The setter raises its change notice under a string literal rather than nameof, so the
        /// literal must match the property name exactly or listeners bound to the property will not
        /// hear the change.
        /// </summary>
        [PropertyHidden]
        public bool AssignToUsersWithViewPermissions
        {
            get
            {
                return assignToUsersWithViewPermissions;
            }
            set
            {
                assignToUsersWithViewPermissions = value;
                this.OnPropertyChanged("AssignToUsersWithViewPermissions");
            }
        }

        #endregion

        #region AssignToUsersWithAdministratePermissions

        /// <summary>
        /// GetAssignToFolderRights puts Administrate second, after View, while
        /// GetAllPresentedFolderRights lists Add before Administrate and View; callers comparing
        /// the two arrays should not rely on position.
        /// </summary>
        [PropertyHidden]
        public bool AssignToUsersWithAdministratePermissions
        {
            get
            {
                return assignToUsersWithAdministratePermissions;
            }
            set
            {
                assignToUsersWithAdministratePermissions = value;
                this.OnPropertyChanged("AssignToUsersWithAdministratePermissions");
            }
        }

        #endregion

        #region AssignToUsersWithAddPermissions

        /// <summary>
        /// Maps to AssignmentFolderRights.Add in both directions: UpdateFolderRights sets it from
        /// that value, and GetAssignToFolderRights adds that value when it is true.
        /// </summary>
        [PropertyHidden]
        public bool AssignToUsersWithAddPermissions
        {
            get
            {
                return assignToUsersWithAddPermissions;
            }
            set
            {
                assignToUsersWithAddPermissions = value;
                this.OnPropertyChanged("AssignToUsersWithAddPermissions");
            }
        }

        #endregion

        #region AssignToUsersWithDeletePermissions

        [PropertyHidden]
        public bool AssignToUsersWithDeletePermissions
        {
            get
            {
                return assignToUsersWithDeletePermissions;
            }
            set
            {
                assignToUsersWithDeletePermissions = value;
                this.OnPropertyChanged("AssignToUsersWithDeletePermissions");
            }
        }

        #endregion

        #region AssignToUsersWithEditPermissions

        [PropertyHidden]
        public bool AssignToUsersWithEditPermissions
        {
            get
            {
                return assignToUsersWithEditPermissions;
            }
            set
            {
                assignToUsersWithEditPermissions = value;
                this.OnPropertyChanged("AssignToUsersWithEditPermissions");
            }
        }

        #endregion

        #region AssignToUsersWithOpenPermissions

        /// <summary>
        /// The seven standard rights, this one included, are added by GetAssignToFolderRights on
        /// their flag alone, with no presence check such as the custom rights have.
        /// </summary>
        [PropertyHidden]
        public bool AssignToUsersWithOpenPermissions
        {
            get
            {
                return assignToUsersWithOpenPermissions;
            }
            set
            {
                assignToUsersWithOpenPermissions = value;
                this.OnPropertyChanged("AssignToUsersWithOpenPermissions");
            }
        }

        #endregion

        #region AssignToUsersWithUsePermissions

        [PropertyHidden]
        public bool AssignToUsersWithUsePermissions
        {
            get
            {
                return assignToUsersWithUsePermissions;
            }
            set
            {
                assignToUsersWithUsePermissions = value;
                this.OnPropertyChanged("AssignToUsersWithUsePermissions");
            }
        }

        #endregion

        #region AssignToUsersWithCustomPermission1

        /// <summary>
        /// Each custom right pairs a stored flag with a computed Present check; setting the flag
        /// does not consult whether the right is present, so a designer value can be kept for a
        /// right that is switched off.
        /// </summary>
        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission1
        {
            get
            {
                return customPermission1;
            }
            set
            {
                customPermission1 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission1");
            }
        }

        /// <summary>
        /// Computed on every read from CustomPermissionsSetting by the key "CustomPermission1", so
        /// it follows that setting at once and is neither stored nor written with the step. Both
        /// mapping methods below read it each time they run.
        /// </summary>
        [PropertyHidden]
        public bool CustomPermission1Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission1"); } }

        #endregion

        #region AssignToUsersWithCustomPermission2

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission2
        {
            get
            {
                return customPermission2;
            }
            set
            {
                customPermission2 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission2");
            }
        }

        /// <summary>
        /// Same lookup with the key "CustomPermission2"; the key text has to agree with the number
        /// in the property name, since nothing compares the two.
        /// </summary>
        [PropertyHidden]
        public bool CustomPermission2Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission2"); } }

        #endregion

        #region AssignToUsersWithCustomPermission3

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission3
        {
            get
            {
                return customPermission3;
            }
            set
            {
                customPermission3 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission3");
            }
        }

        [PropertyHidden]
        public bool CustomPermission3Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission3"); } }

        #endregion

        #region AssignToUsersWithCustomPermission4

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission4
        {
            get
            {
                return customPermission4;
            }
            set
            {
                customPermission4 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission4");
            }
        }

        [PropertyHidden]
        public bool CustomPermission4Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission4"); } }

        #endregion

        #region AssignToUsersWithCustomPermission5

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission5
        {
            get
            {
                return customPermission5;
            }
            set
            {
                customPermission5 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission5");
            }
        }

        [PropertyHidden]
        public bool CustomPermission5Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission5"); } }

        #endregion

        #region AssignToUsersWithCustomPermission6

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission6
        {
            get
            {
                return customPermission6;
            }
            set
            {
                customPermission6 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission6");
            }
        }

        [PropertyHidden]
        public bool CustomPermission6Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission6"); } }

        #endregion

        #region AssignToUsersWithCustomPermission7

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission7
        {
            get
            {
                return customPermission7;
            }
            set
            {
                customPermission7 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission7");
            }
        }

        [PropertyHidden]
        public bool CustomPermission7Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission7"); } }

        #endregion

        #region AssignToUsersWithCustomPermission8

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission8
        {
            get
            {
                return customPermission8;
            }
            set
            {
                customPermission8 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission8");
            }
        }

        [PropertyHidden]
        public bool CustomPermission8Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission8"); } }

        #endregion

        #region AssignToUsersWithCustomPermission9

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission9
        {
            get
            {
                return customPermission9;
            }
            set
            {
                customPermission9 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission9");
            }
        }

        [PropertyHidden]
        public bool CustomPermission9Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission9"); } }

        #endregion

        #region AssignToUsersWithCustomPermission10

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission10
        {
            get
            {
                return customPermission10;
            }
            set
            {
                customPermission10 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission10");
            }
        }

        /// <summary>
        /// For the tenth right the key is "CustomPermission10"; a key of "CustomPermission1" here
        /// would make two properties report the same setting.
        /// </summary>
        [PropertyHidden]
        public bool CustomPermission10Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission10"); } }

        #endregion

        #region AssignToUsersWithCustomPermission11

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission11
        {
            get
            {
                return customPermission11;
            }
            set
            {
                customPermission11 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission11");
            }
        }

        [PropertyHidden]
        public bool CustomPermission11Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission11"); } }

        #endregion

        #region AssignToUsersWithCustomPermission12

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission12
        {
            get
            {
                return customPermission12;
            }
            set
            {
                customPermission12 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission12");
            }
        }

        [PropertyHidden]
        public bool CustomPermission12Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission12"); } }

        #endregion

        #region AssignToUsersWithCustomPermission13

        [PropertyHidden]
        public bool AssignToUsersWithCustomPermission13
        {
            get
            {
                return customPermission13;
            }
            set
            {
                customPermission13 = value;
                this.OnPropertyChanged("AssignToUsersWithCustomPermission13");
            }
        }

        [PropertyHidden]
        public bool CustomPermission13Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission13"); } }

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
        public bool CustomPermission14Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission14"); } }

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
        public bool CustomPermission15Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission15"); } }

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
        public bool CustomPermission16Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission16"); } }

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
        public bool CustomPermission17Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission17"); } }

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
        public bool CustomPermission18Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission18"); } }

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
        public bool CustomPermission19Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission19"); } }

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

        /// <summary>
        /// The last of the twenty; the mapping methods below go up to
        /// AssignmentFolderRights.CustomPermission20 and no further, so a twenty-first right would
        /// need a field, a flag property, a Present property and a line in each mapping method.
        /// </summary>
        [PropertyHidden]
        public bool CustomPermission20Present { get { return CustomPermissionsSetting.GetSettingPresentByPropertyName("CustomPermission20"); } }
        #endregion

        #region AssignmentFolderResolver

        /// <summary>
        /// Sets every rights flag from an array of rights, the reverse of GetAssignToFolderRights.
        /// Flags are set whether or not a custom right is present, and a right listed twice just
        /// gives true once. Example: [View, CustomPermission2] leaves
        /// AssignToUsersWithViewPermissions and AssignToUsersWithCustomPermission2 true and the
        /// other twenty-five false; each of the twenty-seven setters raises its own change notice.
        /// </summary>
        private void UpdateFolderRights(AssignmentFolderRights[] folderRights)
        {
            // Swapping null for an empty array keeps the Contains calls below from throwing on a
            // null source; a null input thus clears all twenty-seven flags.
            folderRights = folderRights ?? new AssignmentFolderRights[0];
            this.AssignToUsersWithViewPermissions = folderRights.Contains(AssignmentFolderRights.View);
            this.AssignToUsersWithAdministratePermissions = folderRights.Contains(AssignmentFolderRights.Administrate);
            this.AssignToUsersWithAddPermissions = folderRights.Contains(AssignmentFolderRights.Add);
            this.AssignToUsersWithDeletePermissions = folderRights.Contains(AssignmentFolderRights.Delete);
            this.AssignToUsersWithEditPermissions = folderRights.Contains(AssignmentFolderRights.Edit);
            this.AssignToUsersWithOpenPermissions = folderRights.Contains(AssignmentFolderRights.Open);
            this.AssignToUsersWithUsePermissions = folderRights.Contains(AssignmentFolderRights.Use);
            // Custom rights are written from the array even when their setting is absent;
            // GetAssignToFolderRights filters them out later, so reading back may give a shorter
            // array than was passed in.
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
        /// Builds the rights to grant from the flags, in a fixed order: the seven standard rights,
        /// then custom rights 1 to 20. A custom right is added only when its Present check and its
        /// flag are both true. Example: View and CustomPermission3 on, with custom right 3 not
        /// present, gives [View]; with it present, [View, CustomPermission3]. No flags set gives an
        /// empty array, never null.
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

            // Present is checked first, so its setting lookup runs on each call even when the flag
            // is off; swapping the two operands would skip the lookup for unset flags without
            // changing the result.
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

            // Each right appears at most once, since each flag is tested once.
            return folderRightsEnumList.ToArray();
        }

        /// <summary>
        /// Lists every right the designer can offer, with the flags playing no part. The seven
        /// standard rights are always there, in the order Add, Administrate, View, Delete, Edit,
        /// Open, Use, then each custom right whose setting is present. Example: with only custom
        /// rights 1 and 4 present the array has nine entries.
        /// </summary>
        public AssignmentFolderRights[] GetAllPresentedFolderRights()
        {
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

            // Unlike GetAssignToFolderRights, presence alone decides here, so a present right is
            // listed even when its flag is false.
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
        /// Kept as a plain flag whose visibility the attribute ties to ReuseAssignment; Start and
        /// CreateAssignment do not read it.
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
        /// A flag for the reuse case; HandleAssignmentViaEmail does not consult it and sends
        /// whenever it is called with EmailHandling other than None.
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
        /// The attribute ties this property's visibility to ShowAssignments; the getter applies the
        /// same rule to the value itself.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Assignment Reuse" }, "Reuse Assignment", 0)]
        [PropertyHiddenByValue("ShowAssignments", true, false)]
        public FormAssignmentReuse ReuseAssignment
        {
            get
            {
                // Reads as No whenever the type makes no assignment, yet the stored value is left
                // as it was, so switching to a type that makes assignments brings the earlier
                // choice back. Example: a stored value other than No with type InSession reads No;
                // with type Assigned it reads the stored value.
                if (!this.ShowAssignments)
                    return FormAssignmentReuse.No;

                return this.reuseAssignment;
            }
            set
            {
                this.reuseAssignment = value;
                this.OnPropertyChanged("ReuseAssignment");
            }
        }
            #region Assignment Inputs

        /// <summary>
        /// Names of the step's inputs. Those used here are the keys CreateAssignment and Start look
        /// up in StepStartData, so changing a string changes which mapped value is found.
        /// </summary>
        public const string INPUT_ASSIGNMENT_NAME = "Assignment Name";
        public const string INPUT_ASSIGNMENT_ACTION_NAME = "Assignment Action Name";
        public const string INPUT_ASSIGNMENT_DESCRIPTION = "Assignment Description";
        public const string INPUT_ASSIGNMENT_TYPE = "Assignment Type";
        /// <summary>
        /// The names are matched as whole strings, spaces and case included; "Assignment Reference
        /// Id" and "Assignment Id" are different keys.
        /// </summary>
        public const string INPUT_ASSIGNMENT_REFERENCE_ID = "Assignment Reference Id";
        public const string INPUT_ASSIGNMENTS_ACCOUNTS_AND_GROUPS = "Assign To Accounts Or Groups";
        public const string INPUT_ASSIGNMENTS_EXCLUDE = "Exclude Accounts Or Groups";
        public const string INPUT_ASSIGNMENTS_ROLE = "Assignment Role";
        public const string INPUT_FORM_ASSIGNMENT_PRIORITY = "Assignment Priority";
        public const string INPUT_FORM_ASSIGNMENT_START_DATE = "Assignment Start Date";
        public const string INPUT_FORM_ASSIGNMENT_LATE_DATE = "Assignment Late Date";
        public const string INPUT_FORM_ASSIGNMENT_WARN_DATE = "Assignment Warn Date";
        /// <summary>
        /// Holds the escalate date that CreateAssignment reads when SpecifyEscalateDate is on; the
        /// constant's name is used as it is spelled.
        /// </summary>
        public const string INPUT_FORM_ASSIGNMENT_ESCLATE_DATE = "Assignment Escalate Date";
        public const string INPUT_FORM_ASSIGNMENT_EXPIRES_ON = "Assignment Expires On";
        /// <summary>
        /// Read by CreateAssignment only when FolderType is FromFlow; any other folder type ignores
        /// a value given under this name.
        /// </summary>
        public const string INPUT_FOLDER_ID = "Folder Id";
        public const string INPUT_MAKE_AUTO_SAVE_DELAY = "Auto Save Delay";
        public const string INPUT_EXPIRE_AUTO_SAVE_DELAY = "Auto Save Expire Delay";
        public const string EXTENSION_INPUT_NAME = "Assignment Extension Data";
        /// <summary>
        /// Read by Start when AssignedFormHandling is Dynamic; only a boolean true under this name
        /// shows the form at once.
        /// </summary>
        public const string ALWAYS_SHOW_NAME = "Always Show Form";

        /// <summary>
        /// The input of the start flow that is filled from the URL; it is never offered as an
        /// input of this step.
        /// </summary>
        protected const string UrlParameterDataName = "URL Parameter";

        #endregion

        #region Assignment Setup Fields

        /// <summary>
        /// InSession by default, so a new step shows its form directly and ShowAssignments is false
        /// until the type is changed.
        /// </summary>
        [WritableValue]
        private FormAssignmentType formAssignmentType = FormAssignmentType.InSession;

        /// <summary>
        /// No by default; the ReuseAssignment getter can hide this value while the type makes no
        /// assignment.
        /// </summary>
        [WritableValue]
        private FormAssignmentReuse reuseAssignment = FormAssignmentReuse.No;

        /// <summary>
        /// Backing fields for the two reuse flags above; they are stored with the step but have no
        /// effect in Start.
        /// </summary>
        [WritableValue]
        private bool resendEmail;

        [WritableValue]
        private bool rerunStartupFlow;

        /// <summary>
        /// Account ids. CreateAssignment treats null as empty and links each id with
        /// UserIdentifierType.AccountID, one service call per id, in array order.
        /// </summary>
        [WritableValue]
        private string[] assignToUser;

        /// <summary>
        /// Group ids, linked one by one with GroupIdentifierType.GroupID; duplicates are passed to
        /// the service as given.
        /// </summary>
        [WritableValue]
        private string[] assignToGroup;

        /// <summary>
        /// Roles picked in the designer; CreateAssignment leaves role linking to
        /// MakeAssignmentToRole, which receives only the assignment id.
        /// </summary>
        [WritableValue]
        private string[] assignToRoles;

        /// <summary>
        /// NotSpecified by default; only FromFlow makes CreateAssignment set the folder from the
        /// Folder Id input.
        /// </summary>
        [WritableValue]
        private AssignmentFolderType folderType = AssignmentFolderType.NotSpecified;

        /// <summary>
        /// Id of a flow registration. It is copied to AssignmentStartFlowId of each assignment and
        /// exported with the step, but RemovedFromFlow does not delete it.
        /// </summary>
        [WritableValue]
        private string startFlowToRunId;

        /// <summary>
        /// Restore point settings; CreateRestorePointAssignment takes its expiry and expire type as
        /// arguments instead of reading these fields.
        /// </summary>
        [WritableValue]
        private bool makeRestorePoint;

        [WritableValue]
        private bool expireRestorePoint;

        /// <summary>
        /// Each Specify flag decides whether CreateAssignment reads the matching date input. When a
        /// flag is off, that date is left unset, except the start date, which then takes the
        /// current time.
        /// </summary>
        [WritableValue]
        private bool specifyStartDate;

        [WritableValue]
        private bool specifyLateDate;

        [WritableValue]
        private bool specifyWarnDate;

        [WritableValue]
        private bool specifyEscalateDate;

        [WritableValue]
        private bool specifyExpirationDate;

        /// <summary>
        /// Suggest by default. In Start, any value other than Always, or Dynamic with the
        /// always-show input true, leaves the form unshown once the assignment is made.
        /// </summary>
        [WritableValue]
        private ShowAssignedForms assignedFormHandling = ShowAssignedForms.Suggest;

        [WritableValue]
        private bool saveFormResultOnAssignment;

        /// <summary>
        /// Paths with outcome names; GetEmailHandlingOutcomes merges these with emailResponsePaths,
        /// and either may be null.
        /// </summary>
        [WritableValue]
        private NonFormResponsePath[] extraResponsePaths;

        [WritableValue]
        private NonFormResponsePath[] emailResponsePaths;

        /// <summary>
        /// None by default, which keeps AssignedAndHandledViaEmail false and makes
        /// HandleAssignmentViaEmail return at once.
        /// </summary>
        [WritableValue]
        private EmailHandlingEnum emailHandling = EmailHandlingEnum.None;

        [WritableValue]
        private bool sendMergeEmail;

        [WritableValue]
        private string emailTemplateId;

        /// <summary>
        /// This flag and the flow id below are the pair EnsureProcessEmailFlow passes on: the flag
        /// says whether the private flow is in use.
        /// </summary>
        [WritableValue]
        private bool processEmailResponses;

        [WritableValue]
        private string processEmailResponseFlow;

        [WritableValue]
        private bool _sendDoNotMatchEmailOnProcessInvalid;

        /// <summary>
        /// autoComplete and autoCompleteFlowId drive EnsureAutoCompleteFlow in the same way;
        /// autoCompleteTimeFromData, read through AutoCompleteTimeFromData, makes CreateAssignment
        /// take the auto-complete time from the step data.
        /// </summary>
        [WritableValue]
        private bool autoComplete;

        [WritableValue]
        private bool autoCompleteTimeFromData;

        [WritableValue]
        private DefaultCustomFormStepOutcome[] autoCompleteData;

        [WritableValue]
        private string autoCompleteFlowId;

        #endregion

        #region Assignment Setup

        /// <summary>
        /// Changing the type changes ShowAssignments and the set of inputs, so the setter raises
        /// notices for both after its own. It also changes what ReuseAssignment reads.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Assignment Type", 0)]
        public virtual FormAssignmentType FormAssignmentType
        {
            get
            {
                return this.formAssignmentType;
            }
            set
            {
                this.formAssignmentType = value;
                this.OnPropertyChanged(nameof(FormAssignmentType));
                this.OnPropertyChanged(nameof(ShowAssignments));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// True when running the step makes an assignment, that is for every type but the ones
        /// that show the form in the current session only.
        /// </summary>
        [PropertyHidden]
        public bool ShowAssignments
        {
            get
            {
                // Example: Assigned gives true, while InSession, Anonymous and Core give false.
                // Any other enum value counts as making an assignment.
                return this.FormAssignmentType != FormAssignmentType.InSession
                    && this.FormAssignmentType != FormAssignmentType.Anonymous
                    && this.FormAssignmentType != FormAssignmentType.Core;
            }
        }

        /// <summary>
        /// Accounts linked to each assignment after Save; the list is read when the step runs, not
        /// when it is set.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Assign To Accounts", 1)]
        [PropertyHiddenByValue(nameof(ShowAssignments), true, false)]
        public string[] AssignToUser
        {
            get
            {
                return this.assignToUser;
            }
            set
            {
                this.assignToUser = value;
                this.OnPropertyChanged(nameof(AssignToUser));
            }
        }

        /// <summary>
        /// Groups linked after the accounts; both lists may be set together and each gets its own
        /// service call.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Assign To Groups", 2)]
        [PropertyHiddenByValue(nameof(ShowAssignments), true, false)]
        public string[] AssignToGroup
        {
            get
            {
                return this.assignToGroup;
            }
            set
            {
                this.assignToGroup = value;
                this.OnPropertyChanged(nameof(AssignToGroup));
            }
        }

        [PropertyClassification(new string[] { "Assignment Setup" }, "Assign To Roles", 3)]
        [PropertyHiddenByValue(nameof(ShowAssignments), true, false)]
        public string[] AssignToRoles
        {
            get
            {
                return this.assignToRoles;
            }
            set
            {
                this.assignToRoles = value;
                this.OnPropertyChanged(nameof(AssignToRoles));
            }
        }

        /// <summary>
        /// Also raises InputData, since the inputs the step offers may change with the folder
        /// choice.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Folder", 4)]
        [PropertyHiddenByValue(nameof(ShowAssignments), true, false)]
        public AssignmentFolderType FolderType
        {
            get
            {
                return this.folderType;
            }
            set
            {
                this.folderType = value;
                this.OnPropertyChanged(nameof(FolderType));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Its visibility is tied to the Assigned type; Start reads it only when the type makes
        /// assignments, so for in-session types it has no effect.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Show Assigned Forms", 5)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public ShowAssignedForms AssignedFormHandling
        {
            get
            {
                return this.assignedFormHandling;
            }
            set
            {
                this.assignedFormHandling = value;
                this.OnPropertyChanged(nameof(AssignedFormHandling));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Stored and notified only; Start and CreateAssignment do not read it.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Save Form Result On Assignment", 6)]
        [PropertyHiddenByValue(nameof(ShowAssignments), true, false)]
        public bool SaveFormResultOnAssignment
        {
            get
            {
                return this.saveFormResultOnAssignment;
            }
            set
            {
                this.saveFormResultOnAssignment = value;
                this.OnPropertyChanged(nameof(SaveFormResultOnAssignment));
            }
        }

        /// <summary>
        /// The picker offers flow registrations only. A change re-raises InputData, and the id ends
        /// up in AssignmentStartFlowId of each new assignment.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "On Step Run" }, "Start Flow", 7)]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(FormAssignmentHandlerFlowBehavior), PickerActions.All)]
        public string StartFlowToRunId
        {
            get
            {
                return this.startFlowToRunId;
            }
            set
            {
                this.startFlowToRunId = value;
                this.OnPropertyChanged(nameof(StartFlowToRunId));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Raises InputData as well, since restore point settings may change the inputs.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Restore Point" }, "Make Restore Point", 8)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Anonymous, false)]
        public bool MakeRestorePoint
        {
            get
            {
                return this.makeRestorePoint;
            }
            set
            {
                this.makeRestorePoint = value;
                this.OnPropertyChanged(nameof(MakeRestorePoint));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Its visibility depends on MakeRestorePoint being true, so it is set only alongside that
        /// flag.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Restore Point" }, "Expire Restore Point", 9)]
        [BooleanPropertyHidden(nameof(MakeRestorePoint), false)]
        public bool ExpireRestorePoint
        {
            get
            {
                return this.expireRestorePoint;
            }
            set
            {
                this.expireRestorePoint = value;
                this.OnPropertyChanged(nameof(ExpireRestorePoint));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// When on, CreateAssignment reads Assignment Start Date; a value that is not a DateTime,
        /// or is absent, falls back to the current time.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Dates" }, "Specify Start Date", 10)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public bool SpecifyStartDate
        {
            get
            {
                return this.specifyStartDate;
            }
            set
            {
                this.specifyStartDate = value;
                this.OnPropertyChanged(nameof(SpecifyStartDate));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// When on, the warn date comes from Assignment Warn Date, and a value that is not a
        /// DateTime gives null, not a default.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Dates" }, "Specify Warn Date", 11)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public bool SpecifyWarnDate
        {
            get
            {
                return this.specifyWarnDate;
            }
            set
            {
                this.specifyWarnDate = value;
                this.OnPropertyChanged(nameof(SpecifyWarnDate));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Same pattern for the late date: off leaves LateDate unset, on copies the input or null.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Dates" }, "Specify Late Date", 12)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public bool SpecifyLateDate
        {
            get
            {
                return this.specifyLateDate;
            }
            set
            {
                this.specifyLateDate = value;
                this.OnPropertyChanged(nameof(SpecifyLateDate));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Same pattern for the escalate date, read under INPUT_FORM_ASSIGNMENT_ESCLATE_DATE.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Dates" }, "Specify Escalate Date", 13)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public bool SpecifyEscalateDate
        {
            get
            {
                return this.specifyEscalateDate;
            }
            set
            {
                this.specifyEscalateDate = value;
                this.OnPropertyChanged(nameof(SpecifyEscalateDate));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Same pattern for the expiration date; when on with no usable input, the assignment has
        /// no expiry.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Dates" }, "Specify Expiration Date", 14)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public bool SpecifyExpirationDate
        {
            get
            {
                return this.specifyExpirationDate;
            }
            set
            {
                this.specifyExpirationDate = value;
                this.OnPropertyChanged(nameof(SpecifyExpirationDate));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Raises OutcomeScenarios as well, since these paths add outcomes next to the form's own.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup", "Response Paths" }, "Extra Response Paths", 15)]
        [PropertyHiddenByValue(nameof(ShowAssignments), true, false)]
        public NonFormResponsePath[] ExtraResponsePaths
        {
            get
            {
                return this.extraResponsePaths;
            }
            set
            {
                this.extraResponsePaths = value;
                this.OnPropertyChanged(nameof(ExtraResponsePaths));
                this.OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        /// <summary>
        /// Backing store for Outcomes; may hold null, which the getter hides.
        /// </summary>
        [WritableValue]
        private DefaultCustomFormStepOutcome[] outcomes;

        /// <summary>
        /// The outcomes defined on the step itself; never null.
        /// </summary>
        [PropertyHidden]
        public virtual DefaultCustomFormStepOutcome[] Outcomes
        {
            get
            {
                // A null store gives a new empty array on each read, so writing into the returned
                // array stores nothing; assign the property to change outcomes.
                return this.outcomes ?? new DefaultCustomFormStepOutcome[0];
            }
            set
            {
                this.outcomes = value;
                // Outcome changes alter the scenarios too, hence the second notice.
                this.OnPropertyChanged(nameof(Outcomes));
                this.OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        #endregion

        #region Email

        /// <summary>
        /// Raises AssignedAndHandledViaEmail and InputData, both of which read this value.
        /// </summary>
        [PropertyClassification(new[] { "Email" }, "Email Handling", 0)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public EmailHandlingEnum EmailHandling
        {
            get
            {
                return this.emailHandling;
            }
            set
            {
                this.emailHandling = value;
                this.OnPropertyChanged(nameof(EmailHandling));
                this.OnPropertyChanged(nameof(AssignedAndHandledViaEmail));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// True when the step makes an assignment and the assignees are told of it by email.
        /// </summary>
        [PropertyHidden]
        public bool AssignedAndHandledViaEmail
        {
            get
            {
                // Example: Assigned with any handling other than None is true; InSession with
                // email handling set is false, so Start sends no email for in-session forms.
                return this.FormAssignmentType == FormAssignmentType.Assigned && this.EmailHandling != EmailHandlingEnum.None;
            }
        }

        /// <summary>
        /// Backed by emailFrom; HandleAssignmentViaEmail does not read it.
        /// </summary>
        [PropertyClassification(new[] { "Email" }, "Email From", 1)]
        [BooleanPropertyHidden(nameof(AssignedAndHandledViaEmail), false)]
        public string EmailFrom
        {
            get
            {
                return this.emailFrom;
            }
            set
            {
                this.emailFrom = value;
                this.OnPropertyChanged(nameof(EmailFrom));
            }
        }

        /// <summary>
        /// Also not read by HandleAssignmentViaEmail, which takes its subject and body from the
        /// step data or the assignment.
        /// </summary>
        [PropertyClassification(new[] { "Email" }, "Email Template", 2)]
        [BooleanPropertyHidden(nameof(AssignedAndHandledViaEmail), false)]
        public string EmailTemplateId
        {
            get
            {
                return this.emailTemplateId;
            }
            set
            {
                this.emailTemplateId = value;
                this.OnPropertyChanged(nameof(EmailTemplateId));
            }
        }

        /// <summary>
        /// A flag for email replies that match no outcome; it is stored and notified only here.
        /// </summary>
        [PropertyClassification(new[] { "Email", "Email Response Handling" }, "Send Email When Response Does Not Match", 3)]
        [BooleanPropertyHidden(nameof(AssignedAndHandledViaEmail), false)]
        public bool SendMergeEmail
        {
            get
            {
                return this.sendMergeEmail;
            }
            set
            {
                this.sendMergeEmail = value;
                this.OnPropertyChanged(nameof(SendMergeEmail));
            }
        }

        /// <summary>
        /// Also raises ProcessEmailResponseFlow, whose value or visibility follows this flag.
        /// </summary>
        [PropertyClassification(new[] { "Email", "Email Response Handling" }, "Process Email Responses", 4)]
        [BooleanPropertyHidden(nameof(AssignedAndHandledViaEmail), false)]
        public bool ProcessEmailResponses
        {
            get
            {
                return this.processEmailResponses;
            }
            set
            {
                this.processEmailResponses = value;
                this.OnPropertyChanged(nameof(ProcessEmailResponses));
                this.OnPropertyChanged(nameof(ProcessEmailResponseFlow));
            }
        }

        /// <summary>
        /// Its visibility needs ProcessEmailResponses; the setter raises OutcomeScenarios because
        /// these paths add outcomes.
        /// </summary>
        [PropertyClassification(new[] { "Email", "Email Response Handling" }, "Email Response Paths", 5)]
        [BooleanPropertyHidden(nameof(ProcessEmailResponses), false)]
        public NonFormResponsePath[] EmailResponsePaths
        {
            get
            {
                return this.emailResponsePaths;
            }
            set
            {
                this.emailResponsePaths = value;
                this.OnPropertyChanged(nameof(EmailResponsePaths));
                this.OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        /// <summary>
        /// The inputs the email notice needs: the subject and the message of the email.
        /// </summary>
        protected virtual DataDescription[] GetEmailHandlingInputData()
        {
            // Virtual so a subclass can change the list; both entries are string inputs named by
            // the constants below, which HandleAssignmentViaEmail reads back.
            return new DataDescription[]
            {
                new DataDescription(new QuameVex(typeof(string)), INPUT_EMAIL_SUBJECT, false, true, false),
                new DataDescription(new QuameVex(typeof(string)), INPUT_EMAIL_MESSAGE, false, true, false),
            };
        }

        /// <summary>
        /// Keys shared by GetEmailHandlingInputData and HandleAssignmentViaEmail; the two must use
        /// the same string for a subject or message to reach the email.
        /// </summary>
        public const string INPUT_EMAIL_SUBJECT = "Email Subject";
        public const string INPUT_EMAIL_MESSAGE = "Email Message";

        /// <summary>
        /// The outcome names a reply by email can choose: every extra response path and every
        /// email response path that names an outcome, each once.
        /// </summary>
        public string[] GetEmailHandlingOutcomes()
        {
            // Null lists count as empty, and paths with a null or empty OutcomeName are dropped.
            // Example: extra paths named "Approve" and "" plus email paths named "Approve" and
            // "Reject" give ["Approve", "Reject"].
            return (this.ExtraResponsePaths ?? new NonFormResponsePath[0])
                .Concat(this.EmailResponsePaths ?? new NonFormResponsePath[0])
                .Where(p => !string.IsNullOrEmpty(p.OutcomeName))
                .Select(p => p.OutcomeName)
                .Distinct()
                .ToArray();
        }

        public static OutcomeScenarioData BuildOutcomeScenarioForEmailResponsePath(NonFormResponsePath path)
        {
            // An email reply carries no data, so the scenario has only the outcome name and an
            // empty data list.
            return new OutcomeScenarioData(path.OutcomeName, new DataDescription[0]);
        }

        #endregion

        #region Private Flows

        /// <summary>
        /// A flow name not yet used in the folder: the given name, else the name with the first
        /// free number after it, e.g. "Step Auto Complete Flow 2".
        /// </summary>
        protected static string GetFlowName(string folderId, string name)
        {
            // Trace: for "Flow" with "Flow" taken, number goes to 2 and the candidate is "Flow 2";
            // if that is taken too, "Flow 3". The first suffix tried is 2, never 1.
            string candidate = name;
            int number = 1;
            // Each pass asks orm for registrations with this folder id and candidate name; any
            // match means the name is taken. The loop ends only on a free name, one query per try.
            while (orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId),
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, candidate)
            }).Length > 0)
            {
                number++;
                candidate = name + " " + number;
            }
            return candidate;
        }

        /// <summary>
        /// Keeps the private email processing flow in the folder of this flow; with
        /// removeWhenOff, the private flow is deleted once email responses are not processed.
        /// </summary>
        protected void EnsureProcessEmailFlow(bool removeWhenOff)
        {
            // Passes the email flow id and the process flag; with removeWhenOff false, turning the
            // flag off keeps the flow.
            this.EnsurePrivateFlow(this.processEmailResponseFlow, this.processEmailResponses, removeWhenOff);
        }

        protected void EnsureAutoCompleteFlow(bool removeWhenOff)
        {
            // Same handling for the auto-complete flow, keyed by autoComplete.
            this.EnsurePrivateFlow(this.autoCompleteFlowId, this.autoComplete, removeWhenOff);
        }

        /// <summary>
        /// Shared rule for private flows. It does nothing without an id, an owning flow or a stored
        /// registration. When not in use, it deletes the flow only if removeWhenOff is set. When in
        /// use, it moves the registration into the owning flow's folder.
        /// </summary>
        private void EnsurePrivateFlow(string flowId, bool inUse, bool removeWhenOff)
        {
            // Without an owning flow there is no folder to compare, so a step not yet placed in a
            // flow leaves its private flows alone, deletion included.
            if (string.IsNullOrEmpty(flowId) || this.Flow == null)
                return;

            ElementRegistration registration = orm.Fetch(flowId);
            if (registration == null)
                return;

            // The in-use check comes after the fetch, so deletion only runs for an id that still
            // has a registration.
            if (!inUse)
            {
                if (removeWhenOff)
                    orm.Delete(flowId);
                return;
            }

            // Example: registration in folder A while this flow sits in folder B; the registration
            // is set to B and stored. Same folder means no write.
            if (registration.EntityFolderID != this.Flow.FolderId)
            {
                registration.EntityFolderID = this.Flow.FolderId;
                orm.Store(registration);
            }
        }

        /// <summary>
        /// The input data of the flow with the given id. With excludeAssignmentInputs, an input
        /// of type Assignment is left out, since the step fills that one itself.
        /// </summary>
        public static DataDescription[] GetDataDescriptionsByFlowId(string flowId, bool excludeAssignmentInputs)
        {
            // Returns null when there is no id or no such flow, and an empty array when the flow
            // has no inputs; callers here coalesce null to empty.
            if (string.IsNullOrEmpty(flowId))
                return null;

            Flow flow = FlowEngine.GetFlow(flowId);
            if (flow == null)
                return null;

            DataDescription[] inputs = flow.InputData ?? new DataDescription[0];
            if (excludeAssignmentInputs)
                inputs = inputs.Where(d => !IsAssignmentTypePresentFunc(d)).ToArray();
            return inputs;
        }

        #endregion

        #region Assignment Creation

        /// <summary>
        /// Full type name, resolved on demand by GetExtensionType.
        /// </summary>
        [WritableValue]
        private string extensionDataTypeName;

        /// <summary>
        /// The full name of the type of the extension data kept with each assignment this step
        /// makes; when set, the step takes that data as an input.
        /// </summary>
        [PropertyClassification(new string[] { "Assignment Setup" }, "Extension Data Type", 16)]
        [PropertyHiddenByValue(nameof(FormAssignmentType), FormAssignmentType.Assigned, false)]
        public string ExtensionDataTypeName
        {
            get
            {
                return this.extensionDataTypeName;
            }
            set
            {
                // Raises InputData since a type name adds or drops the extension input.
                this.extensionDataTypeName = value;
                this.OnPropertyChanged(nameof(ExtensionDataTypeName));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        protected Type GetExtensionType()
        {
            // Null or empty name gives null; otherwise TypeUtilities looks the type up by full
            // name each call, with the second argument passed as true.
            if (string.IsNullOrEmpty(this.extensionDataTypeName))
                return null;
            return TypeUtilities.FindTypeByFullName(this.extensionDataTypeName, true);
        }

        /// <summary>
        /// Makes (but does not save) an assignment that reopens the form of the given instruction
        /// at this step. It expires after expiresIn, if given, and then does what autoExpireType says.
        /// </summary>
        public Assignment CreateRestorePointAssignment(FlowExecutionStateInstruction instruction, TimeSpan? expiresIn, AutoExpireType autoExpireType)
        {
            // Only instructions that carry a step tracking id can be reopened, so others fail here
            // with a LoggedException before anything is built.
            IFormInstructionWithStepTrackingId withStepTrackingId = instruction as IFormInstructionWithStepTrackingId;
            if (withStepTrackingId == null)
                throw new LoggedException("Instruction must be one with step tracking id");

            // An instruction that already runs the flow with the form is used as it is; any other
            // is wrapped in a new one.
            RunFlowWithFormInstruction runFlow = instruction as RunFlowWithFormInstruction;
            if (runFlow == null)
            {
                // The form id is taken when the instruction is an in-session form and left null
                // otherwise; CopyProperties then copies the remaining values across.
                runFlow = new RunFlowWithFormInstruction(instruction.FlowTrackingId, withStepTrackingId.StepTrackingId, (instruction as BaseFormInSessionInstruction)?.FormID);
                DataUtilities.CopyProperties(instruction, runFlow, false, false, new Dictionary<string, string>());
            }

            // One reading of the clock serves both start and expiry, so the gap between them
            // equals expiresIn exactly.
            DateTime now = DateUtilities.Now();
            Assignment assignment = new Assignment();
            // The name is "Restore Point: " plus the step name, or just the prefix when there is
            // no step.
            assignment.EntityName = "Restore Point: " + (this.FlowStep?.Name ?? string.Empty);
            assignment.Handler = new FormAssignmentHandler(runFlow, null);
            assignment.FlowId = this.Flow?.Id;
            assignment.StepId = this.FlowStep?.Id;
            assignment.FlowTrackingId = instruction.FlowTrackingId;
            assignment.StepTrackingId = withStepTrackingId.StepTrackingId;
            assignment.StartDate = now;
            assignment.IsCurrent = true;
            // Example: now 10:00 with expiresIn two hours gives 12:00; a null expiresIn leaves no
            // expiration date.
            if (expiresIn.HasValue)
            {
                assignment.ExpirationDate = now.Add(expiresIn.Value);
            }
            // A single escalation handler carries the flow and step tracking ids and
            // autoExpireType.
            assignment.EscalationHandlers = new IAssignmentEscalationHandler[]
            {
                new RestorePointAssignmentEscalationHandler(instruction.FlowTrackingId, withStepTrackingId.StepTrackingId, autoExpireType)
            };
            // Returned unsaved; storing it is up to the caller.
            return assignment;
        }

        /// <summary>
        /// Sends the assignment email to every account that holds the assignment, with the subject
        /// and message from the step data, else the assignment name and notes.
        /// </summary>
        public void HandleAssignmentViaEmail(Assignment assignment, StepStartData data)
        {
            // Returns with nothing sent when there is no assignment or email handling is None.
            if (assignment == null || this.EmailHandling == EmailHandlingEnum.None)
                return;

            // The subject comes from the step data if the key is there and holds a string,
            // otherwise from the assignment name; the body falls back in the same way to the
            // notes.
            string subject = (data != null && data.Data.ContainsKey(INPUT_EMAIL_SUBJECT) ? data[INPUT_EMAIL_SUBJECT] as string : null) ?? assignment.EntityName;
            string body = (data != null && data.Data.ContainsKey(INPUT_EMAIL_MESSAGE) ? data[INPUT_EMAIL_MESSAGE] as string : null) ?? assignment.Notes;

            // Accounts are asked for under a SystemUserContext, not the current user's; a null
            // result counts as no accounts.
            foreach (var account in AssignmentService.Instance.GetAccountsWithAssignment(new SystemUserContext(), assignment.AssignmentId) ?? new TorveNor.ServiceLayer.Services.Accounts.Account[0])
            {
                // Accounts without an address are skipped rather than failing the loop, so one bad
                // account does not stop the rest.
                if (string.IsNullOrEmpty(account?.EmailAddress))
                    continue;
                // One email per account, each with the same subject and body.
                this.SendSuggestionEmail(account.EmailAddress, subject, body, null);
            }
        }

        /// <summary>
        /// The data the given flow takes, read from the flow data: each input of the flow that the
        /// data holds, and the assignment for an input of type Assignment.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetDataToMergeSuggestionEmail(Assignment assignment, FlowStateData data, string flowId)
        {
            // Keeps the input order of the flow; an input the data lacks is left out rather than
            // given a null.
            List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>();
            foreach (DataDescription description in GetDataDescriptionsByFlowId(flowId, false) ?? new DataDescription[0])
            {
                // An Assignment-type input always gets the assignment, even when the data also
                // holds a value under that name.
                if (IsAssignmentTypePresentFunc(description))
                {
                    result.Add(new KeyValuePair<string, object>(description.Name, assignment));
                }
                else if (data != null && data.ContainsKey(description.Name))
                {
                    result.Add(new KeyValuePair<string, object>(description.Name, data[description.Name]));
                }
            }
            return result;
        }

        #endregion

        #region Previous Step

        public PreviousStepToRun FindPreviousFormStep(string flowTrackingId, string stepTrackingId)
        {
            // Overload with no earlier position, so the search starts just before the given step.
            return this.FindPreviousFormStep(flowTrackingId, stepTrackingId, null, null);
        }

        /// <summary>
        /// Walks back through the steps run in the flow, from the step before prevStepTrackingId
        /// (or stepTrackingId), and returns the last one that is an assignment step.
        /// </summary>
        public PreviousStepToRun FindPreviousFormStep(string flowTrackingId, string stepTrackingId, string prevFlowTrackingId, string prevStepTrackingId)
        {
            // The earlier ids, when given, replace the current ones as the starting point; the top
            // tracking data is still looked up by flowTrackingId.
            string searchFlowTrackingId = prevFlowTrackingId ?? flowTrackingId;
            string searchStepTrackingId = prevStepTrackingId ?? stepTrackingId;

            AbstractFlowTrackingData trackingData = FlowEngine.GetTopFlowTrackingData(flowTrackingId)?.GetFlowTrackingData(searchFlowTrackingId);
            if (trackingData == null)
                return null;

            // Steps are ordered by StepSequenceId so that walking back follows the order in which
            // they ran.
            RunningStepData[] stepsRun = trackingData.StepRunData.OrderBy(s => s.StepSequenceId).ToArray();
            int index = Array.FindIndex(stepsRun, s => s.StepTrackingId == searchStepTrackingId);
            // When the start step is not found, the search begins from the last step run, so every
            // step is a candidate.
            if (index < 0)
                index = stepsRun.Length;

            // Example: five steps with the start at index 3 checks indexes 2, 1 and 0; the start
            // step itself is never returned.
            for (int i = index - 1; i >= 0; i--)
            {
                FlowStep step = stepsRun[i].GetFlowStep();
                // The first match walking back wins, so the result is the nearest earlier
                // assignment step; null is returned when none ran.
                if (step != null && step.WrappedStep is BaseAssignmentStep)
                {
                    return new PreviousStepToRun
                    {
                        FlowTrackingId = searchFlowTrackingId,
                        StepTrackingId = stepsRun[i].StepTrackingId,
                        Step = step
                    };
                }
            }
            return null;
        }

        #endregion

        #region Interface Members

        /// <summary>
        /// Builds the instruction that shows this step's form.
        /// </summary>
        protected abstract FlowExecutionStateInstruction CreateStepInstruction(StepStartData data);

        /// <summary>
        /// Shows the form in the current session; when the step makes assignments, the
        /// assignment is made first, and the form is shown now only when the form handling asks
        /// for it (Always, or Dynamic with the always-show input set).
        /// </summary>
        public virtual void Start(StepStartData data)
        {
            // Tracking data given with the start data is used first; otherwise it is looked up
            // through the engine by flow tracking id.
            AbstractFlowTrackingData trackingData = data.TrackingData ?? FlowEngine.GetEngine(data.FlowTrackingID, true).GetTrackingDataForFlowID(data.FlowTrackingID);
            // The step's run data may be missing; the null-conditional calls below then skip
            // recording the assignment id.
            RunningStepData stepData = trackingData.GetFlowStepRunData(data.StepTrackingID, false);
            // The subclass builds the instruction before any assignment, since CreateAssignment
            // copies its form values.
            FlowExecutionStateInstruction instruction = this.CreateStepInstruction(data);

            BaseFormInSessionInstruction formInstruction = instruction as BaseFormInSessionInstruction;
            // Only in-session form instructions can be wrapped in an assignment; any other
            // instruction is pushed directly even when the type makes assignments.
            if (this.ShowAssignments && formInstruction != null)
            {
                Assignment assignment = this.CreateAssignment(formInstruction, data);

                // The custom data already on the step is kept and only its assignment id is set,
                // so other values stored there survive.
                FormWrapperStepData customData = stepData?.GetStepCustomData<FormWrapperStepData>() ?? new FormWrapperStepData();
                customData.AssignmentId = assignment.AssignmentId;
                stepData?.SetStepCustomData(customData);

                // The email goes after the assignment is saved, since HandleAssignmentViaEmail
                // looks up the accounts that hold it.
                if (this.AssignedAndHandledViaEmail)
                {
                    this.HandleAssignmentViaEmail(assignment, data);
                }

                // Example: Always shows now; Dynamic with Always Show Form true shows now;
                // Suggest, or Dynamic with the input false or absent, returns here without pushing
                // the instruction.
                bool showNow = this.AssignedFormHandling == ShowAssignedForms.Always
                    || (this.AssignedFormHandling == ShowAssignedForms.Dynamic && data[ALWAYS_SHOW_NAME] as bool? == true);
                if (!showNow)
                    return;
            }

            trackingData.PushInstruction(instruction, false);
            // A custom form instruction is recorded on the running step the same way a form
            // instruction records itself when pushed.
            (instruction as CustomFormInstruction)?.InstructionPushed(trackingData);
        }

        /// <summary>
        /// Makes and saves the assignment that reopens the given form, from the step's settings
        /// and inputs, and gives it to the chosen accounts, groups and roles.
        /// </summary>
        protected Assignment CreateAssignment(BaseFormInSessionInstruction formInstruction, StepStartData data)
        {
            // A new run instruction carries the form and the step tracking id from the start data;
            // the form instruction's values are then copied onto it.
            RunFlowWithFormInstruction runFlow = new RunFlowWithFormInstruction(formInstruction.FlowTrackingId, data.StepTrackingID, formInstruction.FormID);
            DataUtilities.CopyProperties(formInstruction, runFlow, false, false, new Dictionary<string, string>());
            // Flow and step ids are set after the copy so that the copy cannot overwrite them.
            runFlow.FlowId = this.Flow?.Id;
            runFlow.StepId = this.FlowStep?.Id;

            DateTime now = DateUtilities.Now();
            Assignment assignment = new Assignment();
            // An input that is not a string counts as absent, so the step name is used instead.
            assignment.EntityName = data[INPUT_ASSIGNMENT_NAME] as string ?? this.FlowStep?.Name;
            // The action name may be null when the input is absent.
            assignment.Handler = new FormAssignmentHandler(runFlow, data[INPUT_ASSIGNMENT_ACTION_NAME] as string);
            assignment.Notes = data[INPUT_ASSIGNMENT_DESCRIPTION] as string;
            assignment.AssignmentType = data[INPUT_ASSIGNMENT_TYPE] as string;
            assignment.Priority = data[INPUT_FORM_ASSIGNMENT_PRIORITY] as string;
            assignment.FlowId = this.Flow?.Id;
            assignment.StepId = this.FlowStep?.Id;
            assignment.FlowTrackingId = data.FlowTrackingID;
            assignment.StepTrackingId = data.StepTrackingID;
            assignment.AssignmentStartFlowId = this.StartFlowToRunId;
            // The conditional binds last: with SpecifyStartDate on, the input is used if it is a
            // DateTime, else now; with it off, always now.
            assignment.StartDate = this.SpecifyStartDate ? data[INPUT_FORM_ASSIGNMENT_START_DATE] as DateTime? ?? now : now;
            if (this.SpecifyWarnDate)
                assignment.WarnDate = data[INPUT_FORM_ASSIGNMENT_WARN_DATE] as DateTime?;
            if (this.SpecifyLateDate)
                assignment.LateDate = data[INPUT_FORM_ASSIGNMENT_LATE_DATE] as DateTime?;
            if (this.SpecifyEscalateDate)
                assignment.EscalateDate = data[INPUT_FORM_ASSIGNMENT_ESCLATE_DATE] as DateTime?;
            if (this.SpecifyExpirationDate)
                assignment.ExpirationDate = data[INPUT_FORM_ASSIGNMENT_EXPIRES_ON] as DateTime?;
            // The folder is set only for FromFlow with a non-empty string input; otherwise
            // EntityFolderID is left as the new assignment has it.
            if (this.FolderType == AssignmentFolderType.FromFlow && data[INPUT_FOLDER_ID] is string folderId && !string.IsNullOrEmpty(folderId))
                assignment.EntityFolderID = folderId;
            // The assignment is marked current when it is made.
            assignment.IsCurrent = true;
            // The form handler runs the step's start flow and auto-complete checks, and resumes
            // the flow by its timeout path once the assignment expires.
            assignment.EscalationHandlers = new IAssignmentEscalationHandler[]
            {
                new FormAssignmentEscalationHandler(data.FlowTrackingID, data.StepTrackingID, this.AutoCompleteTimeFromData ? data[AUTO_COMPLETE_TIMESPAN] as int? : null) { unitTestId = UnitTestController.Context?.Id }
            };

            // Saving and linking use the current user's context, unlike the email lookup, which
            // uses a system context.
            AbstractUserContext context = UserContextHolder.GetCurrent();
            // Save runs before the account, group and role links, so that each link refers to a
            // stored assignment.
            AssignmentService.Instance.Save(context, assignment);

            // Null lists count as empty; each id is linked with its own call.
            foreach (string accountId in this.AssignToUser ?? new string[0])
            {
                AssignmentService.Instance.AddAssignmentForUser(context, assignment.AssignmentId, accountId, UserIdentifierType.AccountID);
            }
            foreach (string groupId in this.AssignToGroup ?? new string[0])
            {
                AssignmentService.Instance.AddAssignmentForGroup(context, assignment.AssignmentId, groupId, GroupIdentifierType.GroupID);
            }
            // Roles are linked last; the assignment returned is the object that was saved.
            this.MakeAssignmentToRole(assignment.AssignmentId);
            return assignment;
        }

        // Start data is kept for every run of this step: OnComplete reads it back.
        public virtual bool KeepData(Flow f, FlowStep s, StepStartData data)
        {
            return true;
        }

        /// <summary>
        /// Always true for this base step; subclasses may override.
        /// </summary>
        public virtual bool CanRemember()
        {
            return true;
        }

        public virtual void Read(ReadStream stream)
        {
            // Reads the whole object through WritableHelper; Save writes it the same way, so the
            // two must see the same fields.
            WritableHelper.ReadObject(this, stream);
        }

        public virtual void Save(WriteStream stream)
        {
            WritableHelper.WriteObject(this, stream);
        }

        /// <summary>
        /// The data a merge text of this step can use: the inputs of the step.
        /// </summary>
        public virtual DataDescription[] GetMergeData()
        {
            // Merge data is just the step's inputs; a subclass changing InputData changes this
            // too.
            return this.InputData;
        }

        public virtual void CheckBeforeImport()
        {
        }

        public virtual void ImportEntityCompleted()
        {
        }

        public virtual void MappingAdded(IInputMapping mapping)
        {
            // A mapping change may alter the offered inputs, so listeners are told to reread
            // InputData.
            this.OnPropertyChanged(nameof(InputData));
        }

        public virtual void MappingRemoved(IInputMapping mapping)
        {
            this.OnPropertyChanged(nameof(InputData));
        }

        /// <summary>
        /// The private flows of this step (start, auto complete and email processing) go with it
        /// when it is exported.
        /// </summary>
        public virtual IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Collects the registrations of the start, auto-complete and email processing flows;
            // ids that are empty or have no registration are skipped.
            List<IORMEntity> exports = new List<IORMEntity>();
            foreach (string flowId in new[] { this.startFlowToRunId, this.autoCompleteFlowId, this.processEmailResponseFlow })
            {
                if (string.IsNullOrEmpty(flowId))
                    continue;
                ElementRegistration registration = orm.Fetch(flowId);
                if (registration != null)
                    exports.Add(registration);
            }
            return exports.ToArray();
        }

        public virtual void AddedToFlow()
        {
        }

        /// <summary>
        /// The private flows belong to this step only, so they go when it is removed.
        /// </summary>
        public virtual void RemovedFromFlow()
        {
            // Passing false for in use and true for removeWhenOff deletes both flows if their
            // registrations exist and the step still has a flow; the start flow is not touched.
            this.EnsurePrivateFlow(this.autoCompleteFlowId, false, true);
            this.EnsurePrivateFlow(this.processEmailResponseFlow, false, true);
        }

        #endregion
    }
}
